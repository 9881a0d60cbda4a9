/*
 * On the error page, shows the text of the newest exception record, taken by descending recId, but
 * only while a debugger is attached to the process.
 */
using System;
using System.Diagnostics;
using framework_library;
using framework_business;

public partial class Error : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Debugger.IsAttached)
        {
            foreach (oExceptions ex in xData.GetTypedByCriteriaSpecific("recId", typeof(oExceptions), "", "", "recId DESC", "pal_"))
            {
                lblException.Text = ex.Exception;
                break;
            }
        }
    }
}
