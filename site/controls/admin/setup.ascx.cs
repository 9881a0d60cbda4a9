/*
 * Lets a permitted user view and edit the stored setup row, split into company details, email
 * subjects and licence sections. Page_Load fills the form once per first request through
 * ReloadControl, which sets panel visibility through IsShown and copies every stored value into
 * the controls. btnSave_Click re-reads the stored row, overwrites only the sections currently
 * shown, then updates or inserts it through xData. After saving it calls ReloadControl again and
 * then reports the outcome. ActivePanel lives in ViewState, so the sections saved on postback are
 * the same ones that were shown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// Shows and saves the site's setup row (pal_Setup). ActivePanel picks the part shown, by the view
/// names of the setup menu: "mycompanydetails", "emailtemplates" or "licenseinformation"; any other
/// name shows every part. Only users that handler.ValidatePermission admits see or change it.
/// </summary>
public partial class controls_admin_setup : System.Web.UI.UserControl, IControlBase
{
    /// <summary>
    /// App-relative upload folder; btnSave_Click maps it with Server.MapPath and stores only the
    /// bare file name in setup.logoUploaded.
    /// </summary>
    private const string logoPath = "~/upload/image/";
    /// <summary>
    /// IsShown compares these against the lower-cased ActivePanel, so they must stay lower case to
    /// ever match.
    /// </summary>
    private const string viewCompanyDetails = "mycompanydetails";
    private const string viewEmailTemplates = "emailtemplates";
    private const string viewLicenseInformation = "licenseinformation";

    protected Label lblResult;
    protected Panel pnlSetup;
    protected Panel pnlCompanyDetails;
    protected TextBox txtCustomer;
    protected TextBox txtTradingAs;
    protected TextBox txtCommunicationEmail;
    protected TextBox txtSendingEmailName;
    protected TextBox txtSecurePath;
    protected TextBox txtTheme;
    protected Label lblLogo;
    protected FileUpload fuLogo;
    protected CheckBox chkIsWebsite;
    protected CheckBox chkVatRegistered;
    protected TextBox txtVatRate;
    protected TextBox txtSaleQTEPrefix;
    protected TextBox txtSaleQTENumLength;
    protected TextBox txtSaleQTENextNum;
    protected TextBox txtSaleINVPrefix;
    protected TextBox txtSaleINVNumLength;
    protected TextBox txtSaleINVNextNum;
    protected TextBox txtSaleCRNPrefix;
    protected TextBox txtSaleCRNNumLength;
    protected TextBox txtSaleCRNNextNum;
    protected TextBox txtSaleRCTPrefix;
    protected TextBox txtSaleRCTNumLength;
    protected TextBox txtSaleRCTNextNum;
    protected Panel pnlEmailTemplates;
    protected TextBox txtEmailSubjectQuote;
    protected TextBox txtEmailSubjectInvoice;
    protected TextBox txtEmailSubjectReceipt;
    protected TextBox txtEmailSubjectCreditNote;
    protected TextBox txtEmailSubjectStatement;
    protected Panel pnlLicenseInformation;
    protected Label lblCode;
    protected TextBox txtLicenceKey;

    /// <summary>
    /// Set by ReloadControl so Page_Load skips a second load when a host calls ReloadControl
    /// earlier in the request; as a plain field it starts false on every request.
    /// </summary>
    private bool isLoaded;

    /// <summary>The part of the setup shown (a view name of the setup menu).</summary>
    public string ActivePanel
    {
        // A null value is stored as empty, and IsShown treats empty as showing every section.
        get { return ViewState["ActivePanel"] as string ?? string.Empty; }
        set { ViewState["ActivePanel"] = value ?? string.Empty; }
    }

    private bool IsShown(string view)
    {
        // Lower-casing makes the match case-insensitive: "EmailTemplates" becomes "emailtemplates"
        // and shows only the email panel, while "" or "other" returns true for every view.
        string active = ActivePanel.ToLower();
        if (active != viewCompanyDetails && active != viewEmailTemplates && active != viewLicenseInformation)
            return true;
        return active == view;
    }

    private void ShowResult(string text)
    {
        // Visible is set here because ReloadControl hides the label on each load, so callers must
        // call this after any reload.
        lblResult.Text = text;
        lblResult.Visible = true;
    }

    /// <summary>Shows the active part of the setup with the values stored now.</summary>
    public void ReloadControl()
    {
        try
        {
            // Set before the permission check, so even a refused load stops Page_Load from loading
            // again.
            isLoaded = true;
            lblResult.Visible = false;

            if (!handler.ValidatePermission(Page.AppRelativeVirtualPath))
            {
                pnlSetup.Visible = false;
                ShowResult("You have no access to the setup.");
                return;
            }
            pnlSetup.Visible = true;

            pnlCompanyDetails.Visible = IsShown(viewCompanyDetails);
            pnlEmailTemplates.Visible = IsShown(viewEmailTemplates);
            pnlLicenseInformation.Visible = IsShown(viewLicenseInformation);

            // Every field is filled whatever panels are visible, so hidden sections still carry
            // their stored values.
            oSetup setup = handler.ReturnSetup(false);

            txtCustomer.Text = setup.customer;
            txtTradingAs.Text = setup.tradingAs;
            txtCommunicationEmail.Text = setup.communicationEmail;
            txtSendingEmailName.Text = setup.sendingEmailName;
            txtSecurePath.Text = setup.securePath;
            txtTheme.Text = setup.theme;
            lblLogo.Text = setup.logoUploaded;
            chkIsWebsite.Checked = setup.isWebsite;
            chkVatRegistered.Checked = setup.vatRegistered;
            // The invariant "0.####" format drops trailing zeros and keeps at most four decimals,
            // e.g. 15.00 shows "15" and 15.125 shows "15.125". btnSave_Click parses with the same
            // culture, so the value reads back unchanged.
            txtVatRate.Text = setup.vatRate.ToString("0.####", CultureInfo.InvariantCulture);
            txtSaleQTEPrefix.Text = setup.saleQTEPrefix;
            txtSaleQTENumLength.Text = setup.saleQTENumLength.ToString();
            txtSaleQTENextNum.Text = setup.saleQTENextNum.ToString();
            txtSaleINVPrefix.Text = setup.saleINVPrefix;
            txtSaleINVNumLength.Text = setup.saleINVNumLength.ToString();
            txtSaleINVNextNum.Text = setup.saleINVNextNum.ToString();
            txtSaleCRNPrefix.Text = setup.saleCRNPrefix;
            txtSaleCRNNumLength.Text = setup.saleCRNNumLength.ToString();
            txtSaleCRNNextNum.Text = setup.saleCRNNextNum.ToString();
            txtSaleRCTPrefix.Text = setup.saleRCTPrefix;
            txtSaleRCTNumLength.Text = setup.saleRCTNumLength.ToString();
            txtSaleRCTNextNum.Text = setup.saleRCTNextNum.ToString();

            txtEmailSubjectQuote.Text = setup.emailSubjectQuote;
            txtEmailSubjectInvoice.Text = setup.emailSubjectInvoice;
            txtEmailSubjectReceipt.Text = setup.emailSubjectReceipt;
            txtEmailSubjectCreditNote.Text = setup.emailSubjectCreditNote;
            txtEmailSubjectStatement.Text = setup.emailSubjectStatement;

            lblCode.Text = setup.code;
            txtLicenceKey.Text = setup.licenceKey;
        }
        catch (Exception ex)
        {
            // Logs the failure with the method name and session user. Passing false to Redirect
            // sends the user to the error page without ending the response through an abort.
            exception.HandleException("setup:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Loads only on the first request; on postback the controls keep the user's edits from
        // ViewState and form data, so the click handler reads what was typed.
        if (!IsPostBack && !isLoaded)
            ReloadControl();
    }

    private static bool ReadInt(TextBox box, out int value)
    {
        // Accepts only non-negative whole numbers after trimming: " 5 " gives 5, while "-1", "5.0"
        // and "" fail.
        return int.TryParse(box.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) && value >= 0;
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            // Checked again because a postback reaches the handler without ReloadControl running
            // first.
            if (!handler.ValidatePermission(Page.AppRelativeVirtualPath))
            {
                pnlSetup.Visible = false;
                ShowResult("You have no access to the setup.");
                return;
            }

            // Starting from the stored row means sections not shown keep their stored values,
            // since only visible sections are overwritten below.
            oSetup setup = handler.ReturnSetup(false);

            if (IsShown(viewCompanyDetails))
            {
                decimal vatRate;
                int qteLength, invLength, crnLength, rctLength, qteNext, invNext, crnNext, rctNext;
                // All numbers are validated before the logo is written or any field changes, so a
                // bad entry returns with nothing saved.
                if (!decimal.TryParse(txtVatRate.Text.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out vatRate) || vatRate < 0)
                {
                    ShowResult("Enter the VAT rate as a number, e.g. 15.");
                    return;
                }
                // The first failing box stops the check and shows a single message; the out values
                // are used only when every read succeeded.
                if (!ReadInt(txtSaleQTENumLength, out qteLength) || !ReadInt(txtSaleINVNumLength, out invLength)
                    || !ReadInt(txtSaleCRNNumLength, out crnLength) || !ReadInt(txtSaleRCTNumLength, out rctLength))
                {
                    ShowResult("Enter the number of digits as whole numbers.");
                    return;
                }
                if (!ReadInt(txtSaleQTENextNum, out qteNext) || !ReadInt(txtSaleINVNextNum, out invNext)
                    || !ReadInt(txtSaleCRNNextNum, out crnNext) || !ReadInt(txtSaleRCTNextNum, out rctNext))
                {
                    ShowResult("Enter the next numbers as whole numbers.");
                    return;
                }

                if (fuLogo.HasFile)
                {
                    // GetFileName keeps only the name part of the client-sent path, and
                    // lower-casing the extension lets ".PNG" pass the check.
                    string fileName = Path.GetFileName(fuLogo.FileName);
                    string extension = Path.GetExtension(fileName).ToLower();
                    if (extension != ".png" && extension != ".jpg" && extension != ".jpeg" && extension != ".gif")
                    {
                        ShowResult("The logo must be a .png, .jpg or .gif picture.");
                        return;
                    }
                    string folder = Server.MapPath(logoPath);
                    utils.validateFolder(folder);
                    fuLogo.SaveAs(Path.Combine(folder, fileName));
                    // Set only when a new file arrives; without an upload the stored logo name is
                    // kept.
                    setup.logoUploaded = fileName;
                }

                setup.customer = txtCustomer.Text.Trim();
                setup.tradingAs = txtTradingAs.Text.Trim();
                setup.communicationEmail = txtCommunicationEmail.Text.Trim();
                setup.sendingEmailName = txtSendingEmailName.Text.Trim();
                setup.securePath = txtSecurePath.Text.Trim();
                setup.theme = txtTheme.Text.Trim();
                setup.isWebsite = chkIsWebsite.Checked;
                setup.vatRegistered = chkVatRegistered.Checked;
                setup.vatRate = vatRate;
                setup.saleQTEPrefix = txtSaleQTEPrefix.Text.Trim();
                setup.saleQTENumLength = qteLength;
                setup.saleQTENextNum = qteNext;
                setup.saleINVPrefix = txtSaleINVPrefix.Text.Trim();
                setup.saleINVNumLength = invLength;
                setup.saleINVNextNum = invNext;
                setup.saleCRNPrefix = txtSaleCRNPrefix.Text.Trim();
                setup.saleCRNNumLength = crnLength;
                setup.saleCRNNextNum = crnNext;
                setup.saleRCTPrefix = txtSaleRCTPrefix.Text.Trim();
                setup.saleRCTNumLength = rctLength;
                setup.saleRCTNextNum = rctNext;
            }

            if (IsShown(viewEmailTemplates))
            {
                setup.emailSubjectQuote = txtEmailSubjectQuote.Text.Trim();
                setup.emailSubjectInvoice = txtEmailSubjectInvoice.Text.Trim();
                setup.emailSubjectReceipt = txtEmailSubjectReceipt.Text.Trim();
                setup.emailSubjectCreditNote = txtEmailSubjectCreditNote.Text.Trim();
                setup.emailSubjectStatement = txtEmailSubjectStatement.Text.Trim();
            }

            if (IsShown(viewLicenseInformation))
                setup.licenceKey = txtLicenceKey.Text.Trim();

            bool saved;
            // A positive recId updates the existing row by key. Otherwise the row is inserted as
            // active, and a returned id of zero or less counts as a failed save.
            if (setup.recId > 0)
                saved = xData.UpdateTyped("recId", setup.recId.ToString(), typeof(oSetup), setup, "pal_", false);
            else
            {
                setup.isActive = true;
                setup.recId = xData.SaveTyped("recId", typeof(oSetup), setup, "pal_", false);
                saved = setup.recId > 0;
            }

            // Reloading shows the values as now stored. The result is shown afterwards because
            // ReloadControl hides the label.
            ReloadControl();
            ShowResult(saved ? "The setup was saved." : "The setup could not be saved.");
        }
        catch (Exception ex)
        {
            // Same handling as in ReloadControl: log with the session user, then redirect to the
            // error page.
            exception.HandleException("setup:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
