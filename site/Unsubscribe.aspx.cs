/*
 * Load handler is empty, so this code-behind adds no check or setup of its own.
 */
using System;

public partial class Unsubscribe : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
