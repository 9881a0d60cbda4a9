/*
 * Load handler is empty, so this code-behind runs no session or permission check.
 */
using System;

public partial class Admin_FAQ : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
