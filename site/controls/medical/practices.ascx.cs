/*
 * Manages medical practice records in one user control that switches between a repeater list and
 * an edit form. Page_Load fills the list on the first request. The new, edit and cancel handlers
 * move between the two panels through TogglePanels, and save and delete rebind the list after a
 * successful data call. The record under edit is kept in Session["Practice"], with its id in
 * Session["PracticeId"]. lnkEdit_Click puts the loaded record there, the new and cancel buttons
 * hand that entry to utils.disposeSession, and btnSave_Click checks it to choose between update
 * and create. Each event handler wraps its work in a try block that logs the exception and
 * redirects to the error page.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_library;
using framework_business;

/// <summary>
/// For either of the two names TogglePanels knows, it leaves exactly one of pnlPracticeList and
/// pnlPracticePage visible, while pnlResult carries outcome text through lblResult.
/// </summary>
public class controls_medical_practices : System.Web.UI.UserControl
{
    protected LinkButton btnNewPractice;
    protected AjaxControlToolkit.UpdatePanelAnimationExtender UpdatePanelAnimationExtender1;
    protected Repeater rptPractices;
    protected Panel pnlPracticeList;
    protected ValidationSummary ValidationSummary6;
    protected Label lblResult;
    protected Panel pnlResult;
    protected HtmlInputText txtName;
    protected RequiredFieldValidator RequiredFieldValidator2;
    protected HtmlInputText txtDescription;
    protected HtmlInputText txtQualifications;
    protected HtmlInputText txtTel;
    protected HtmlInputText txtFax;
    protected HtmlInputText txtMobile;
    protected HtmlInputText txtEmail;
    protected RequiredFieldValidator RequiredFieldValidator3;
    protected RegularExpressionValidator RegularExpressionValidator1;
    protected HtmlInputText txtPracNo;
    protected HtmlInputText txtHPCSANo;
    protected HtmlInputText txtIncNumber;
    protected HtmlInputText txtPostal1;
    protected HtmlInputText txtPostal2;
    protected HtmlInputText txtPostal3;
    protected HtmlInputText txtPostalCode;
    protected HtmlInputText txtBank;
    protected HtmlInputText txtBranch;
    protected HtmlInputText txtBranchCode;
    protected HtmlInputText txtAccountNo;
    protected HtmlInputText txtAccountType;
    protected Button btnSave;
    protected Button btnCancel;
    protected Panel pnlPracticePage;
    protected UpdatePanel upAdministratators;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Binding only on the first request lets postbacks restore the repeater rows from view
            // state; handlers that change data call BindPracticeData themselves.
            if (!Page.IsPostBack)
                BindPracticeData();
        }
        catch (Exception ex)
        {
            exception.HandleException("Practices:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["practice"]);
            // Passing false to Response.Redirect does not end the request, so any code after a
            // failing call would keep running; here nothing follows the catch.
            Response.Redirect("/error", false);
        }
    }
    #region "Methods"
    /// <summary>
    /// Fetches practice records with empty criteria values and binds them to the repeater; 'name'
    /// is passed where the symptom list passes an empty string.
    /// </summary>
    private void BindPracticeData()
    {
        try
        {
            ArrayList aPractice = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPractice), "", "", "name", "pal_", false);
            rptPractices.DataSource = aPractice;
            rptPractices.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("Practices:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["practice"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Copies each stored field into its form input; it is called with a fresh object for a new
    /// practice and with the loaded record for an edit. SavePageFormValues mirrors it, and the two
    /// field lists must stay in step so that a value shown in the form is the value written back.
    /// </summary>
    private void PopulatePageFormValues(ref oMedicalPractice _Practice)
    {
        try
        {
            txtName.Value = _Practice.name;
            txtDescription.Value = _Practice.description;
            txtQualifications.Value = _Practice.qualifications;
            txtTel.Value = _Practice.tel;
            txtFax.Value = _Practice.fax;
            txtMobile.Value = _Practice.mobile;
            txtEmail.Value = _Practice.email;
            txtPracNo.Value = _Practice.practiceNo;
            txtHPCSANo.Value = _Practice.HPCSANo;
            txtPostal1.Value = _Practice.postal1;
            txtPostal2.Value = _Practice.postal2;
            txtPostal3.Value = _Practice.postal3;
            txtPostalCode.Value = _Practice.postalCode;
            txtBank.Value = _Practice.bank;
            txtBranch.Value = _Practice.branch;
            txtBranchCode.Value = _Practice.branchCode;
            txtAccountNo.Value = _Practice.accountNo;
            txtAccountType.Value = _Practice.accountType;
            txtIncNumber.Value = _Practice.incNum;
        }
        catch (Exception ex)
        {
            exception.HandleException("Practices:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Writes every input back onto the passed object in place; on the update path that object is
    /// the one read from Session["Practice"].
    /// </summary>
    private void SavePageFormValues(ref oMedicalPractice _Practice)
    {
        try
        {
            _Practice.name = txtName.Value;
            _Practice.description = txtDescription.Value;
            _Practice.qualifications = txtQualifications.Value;
            _Practice.tel = txtTel.Value;
            _Practice.fax = txtFax.Value;
            _Practice.mobile = txtMobile.Value;
            _Practice.email = txtEmail.Value;
            _Practice.practiceNo = txtPracNo.Value;
            _Practice.HPCSANo = txtHPCSANo.Value;
            _Practice.postal1 = txtPostal1.Value;
            _Practice.postal2 = txtPostal2.Value;
            _Practice.postal3 = txtPostal3.Value;
            _Practice.postalCode = txtPostalCode.Value;
            _Practice.bank = txtBank.Value;
            _Practice.branch = txtBranch.Value;
            _Practice.branchCode = txtBranchCode.Value;
            _Practice.accountNo = txtAccountNo.Value;
            _Practice.accountType = txtAccountType.Value;
            _Practice.incNum = txtIncNumber.Value;
        }
        catch (Exception ex)
        {
            exception.HandleException("Practices:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Shows exactly one of the list and form panels for the two known names; any other name leaves
    /// both as they are. The result panel is hidden in every case, so a message from an earlier
    /// action does not carry over into the next view.
    /// </summary>
    private void TogglePanels(string panelName)
    {
        switch (panelName)
        {
            case ("pnlPracticePage"):
                pnlPracticePage.Visible = true;
                pnlPracticeList.Visible = false;
                break;
            case ("pnlPracticeList"):
                pnlPracticePage.Visible = false;
                pnlPracticeList.Visible = true;
                break;

        }
        pnlResult.Visible = false;
    }
    #endregion
    #region "Controls"
    protected void btnNewPractice_Click(object sender, EventArgs e)
    {
        try
        {
            TogglePanels("pnlPracticePage");
            // Id 0 and a cleared 'Practice' entry mark the form as a new record, which sends
            // btnSave_Click down its create branch.
            Session["PracticeId"] = 0;
            utils.disposeSession("Practice");
            oMedicalPractice _Practice = new oMedicalPractice();
            // A fresh object fills the inputs with its default values, which clears whatever the
            // last edit left in the form.
            PopulatePageFormValues(ref _Practice);
        }
        catch (Exception ex)
        {
            exception.HandleException("Practices:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["practice"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Loads the practice whose id is in the clicked link's CommandArgument, fills the form, keeps
    /// the record in session for btnSave_Click and switches to the form panel.
    /// </summary>
    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        oMedicalPractice _Practice = new oMedicalPractice();
        ArrayList aPractice = new ArrayList();
        try
        {
            if (sender.GetType() == typeof(System.Web.UI.WebControls.LinkButton))
            {
                // A non-numeric argument makes Int32.Parse throw, which ends in the catch block;
                // an id of 0 or less is ignored and the view stays on the list.
                Int32 practiceId = Int32.Parse(((LinkButton)sender).CommandArgument);
                if (practiceId > 0)
                {
                    Session["PracticeId"] = practiceId;
                    aPractice = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPractice), "recId", practiceId.ToString(), "", "pal_", false);
                    // Only the first matching record is used. If none matches, the form keeps its
                    // earlier values, the session entry is left untouched, and the form panel
                    // still opens.
                    foreach (oMedicalPractice oPractice in aPractice)
                    {
                        _Practice = oPractice;
                        PopulatePageFormValues(ref _Practice);
                        Session["Practice"] = _Practice;
                        break;
                    }
                    TogglePanels("pnlPracticePage");
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Practices:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["practice"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Deletes the record named by the clicked link's CommandArgument. The list is rebound and a
    /// confirmation shown only when the delete reports success; on false nothing on screen changes.
    /// </summary>
    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(System.Web.UI.WebControls.LinkButton))
            {
                Int32 practiceId = Int32.Parse(((LinkButton)sender).CommandArgument);
                if (xData.DeleteTyped("recId", practiceId.ToString(), typeof(oMedicalPractice), "pal_", false))
                {
                    BindPracticeData();
                    pnlResult.Visible = true;
                    lblResult.Text = "the selected Practice was deleted successfully.";
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Practices:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["practice"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Clears the edit state the same way the new button does, then rebinds so the list reflects
    /// any save made while the form was open.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            Session["PracticeId"] = 0;
            utils.disposeSession("Practice");
            BindPracticeData();
            TogglePanels("pnlPracticeList");
        }
        catch (Exception ex)
        {
            exception.HandleException("Practices:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["practice"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Validators must pass before anything is read. Whether utils.verifySession accepts the
    /// 'Practice' entry decides between updating the record loaded by lnkEdit_Click and creating a
    /// new one.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        oMedicalPractice _Practice = new oMedicalPractice();
        if (!Page.IsValid) return;
        try
        {
            if (utils.verifySession("Practice"))
            {
                _Practice = (oMedicalPractice)Session["Practice"];
                SavePageFormValues(ref _Practice);
                // The update is keyed on the stored record's recId, not on Session["PracticeId"];
                // the list is rebound and the message shown only when UpdateTyped returns true.
                if (xData.UpdateTyped("recId", _Practice.recId.ToString(), typeof(oMedicalPractice), _Practice, "pal_", false))
                {
                    Session["PracticeId"] = _Practice.recId;
                    Session["Practice"] = _Practice;
                    BindPracticeData();
                    pnlResult.Visible = true;
                    lblResult.Text = "your changes were updated successfully.";
                }
            }
            else
            {
                // A new practice is refused when a stored practice already has the typed email.
                // For example, entering an email already used on another record shows the message
                // below and saves nothing.
                if (!xData.VerifyExists("recId", typeof(oMedicalPractice), "email", txtEmail.Value, "", "pal_", false))
                {
                    SavePageFormValues(ref _Practice);
                    // The return value of SaveTyped becomes the new recId, and only a value above
                    // 0 counts as success.
                    _Practice.recId = xData.SaveTyped("recId", typeof(oMedicalPractice), _Practice, "pal_", false);
                    if (_Practice.recId > 0)
                    {
                        Session["PracticeId"] = _Practice.recId;
                        // Keeping the created record in session lets a later save on the same form
                        // update it instead of trying to create a second record, which the email
                        // check would now block.
                        Session["Practice"] = _Practice;
                        BindPracticeData();
                        pnlResult.Visible = true;
                        lblResult.Text = "your Practice was created successfully.";
                    }
                }
                else
                {
                    pnlResult.Visible = true;
                    lblResult.Text = "An Practice with this email already exists on the system";
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Practices:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["practice"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
