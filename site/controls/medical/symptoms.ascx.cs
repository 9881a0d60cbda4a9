/*
 * Manages medical symptom records in a user control that switches between a repeater list and an
 * edit form. The form holds a symptom-type drop-down, the symptom text and an active flag.
 * Page_Load fills the list on the first request, the new, edit and cancel handlers move between
 * the panels through TogglePanels, and save and delete rebind the list after a successful data
 * call. The record under edit is kept in Session["Symptom"] with its id in Session["SymptomId"],
 * and btnSave_Click checks that entry to choose between update and create. Each event handler logs
 * exceptions and redirects to the error page.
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

public class controls_medical_symptoms : System.Web.UI.UserControl
{
    protected LinkButton btnNewSymptom;
    protected AjaxControlToolkit.UpdatePanelAnimationExtender UpdatePanelAnimationExtender1;
    protected Repeater rptSymptom;
    protected Panel pnlSymptomList;
    protected ValidationSummary ValidationSummary6;
    protected Label lblResult;
    protected Panel pnlResult;
    protected DropDownList ddSymptomType;
    protected HtmlInputText txtSymptom;
    protected RequiredFieldValidator RequiredFieldValidator2;
    protected CheckBox chkActive;
    protected Button btnSave;
    protected Button btnCancel;
    protected Panel pnlSymptomPage;
    protected UpdatePanel upSymptom;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Postbacks restore the repeater rows from view state; handlers that change data call
            // BindSymptomData themselves.
            if (!Page.IsPostBack)
                BindSymptomData();
        }
        catch (Exception ex)
        {
            exception.HandleException("Symptom:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Symptom"]);
            Response.Redirect("/error", false);
        }
    }
    #region "Methods"
    private void BindSymptomData()
    {
        try
        {
            // Fetches symptom records with empty criteria values and binds them to the repeater.
            ArrayList aSymptom = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalSymptom), "", "", "", "pal_", false);
            rptSymptom.DataSource = aSymptom;
            rptSymptom.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("Symptom:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Symptom"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Rebinds the type drop-down from the stored symptom types on every call before selecting a
    /// value, so a type added since the last view is offered.
    /// </summary>
    private void PopulatePageFormValues(ref oMedicalSymptom _Symptom)
    {
        try
        {
            ArrayList aSymptomType = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalSymptomType), "", "", "", "pal_", false);

            ddSymptomType.DataSource = aSymptomType;
            ddSymptomType.DataTextField = "symptomType";
            ddSymptomType.DataValueField = "recId";
            ddSymptomType.DataBind();
            // The first type is the fallback selection. If the symptom's type id, say 7, matches
            // no item value, the guard skips SelectedValue, which avoids the exception a missing
            // value raises. The first item then stays selected, and SavePageFormValues writes that
            // type back.
            ddSymptomType.SelectedIndex = 0;
            if (ddSymptomType.Items.FindByValue(_Symptom.symptomType.ToString()) != null)
                ddSymptomType.SelectedValue = _Symptom.symptomType.ToString();

            txtSymptom.Value = _Symptom.symptom;
            chkActive.Checked = _Symptom.isActive;
        }
        catch (Exception ex)
        {
            exception.HandleException("Symptom:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Convert.ToInt32 throws when the drop-down has no selection, because SelectedValue is then an
    /// empty string. The catch logs the error and starts a redirect, which btnSave_Click checks for
    /// before writing.
    /// </summary>
    private void SavePageFormValues(ref oMedicalSymptom _Symptom)
    {
        try
        {
            _Symptom.symptomType = Convert.ToInt32(ddSymptomType.SelectedValue);
            _Symptom.symptom = txtSymptom.Value;
            _Symptom.isActive = chkActive.Checked;
        }
        catch (Exception ex)
        {
            exception.HandleException("Symptom:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Shows exactly one of the list and form panels for the two known names, and any other name
    /// leaves both unchanged. The result panel is hidden every time so an earlier message does not
    /// carry over.
    /// </summary>
    private void TogglePanels(string panelName)
    {
        switch (panelName)
        {
            case ("pnlSymptomPage"):
                pnlSymptomPage.Visible = true;
                pnlSymptomList.Visible = false;
                break;
            case ("pnlSymptomList"):
                pnlSymptomPage.Visible = false;
                pnlSymptomList.Visible = true;
                break;

        }
        pnlResult.Visible = false;
    }
    #endregion
    #region "Controls"
    protected void btnNewSymptom_Click(object sender, EventArgs e)
    {
        try
        {
            TogglePanels("pnlSymptomPage");
            // Id 0 and a cleared 'Symptom' entry send the next save down the create branch;
            // populating from a new object also rebinds the type list.
            Session["SymptomId"] = 0;
            utils.disposeSession("Symptom");
            oMedicalSymptom _Symptom = new oMedicalSymptom();
            PopulatePageFormValues(ref _Symptom);
        }
        catch (Exception ex)
        {
            exception.HandleException("Symptom:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Symptom"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// A non-numeric CommandArgument throws into the catch, and ids of 0 or less are ignored. Only
    /// the first record found is used; with no match, the form keeps its earlier values but still
    /// opens.
    /// </summary>
    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        oMedicalSymptom _Symptom = new oMedicalSymptom();
        ArrayList aSymptom = new ArrayList();
        try
        {
            if (sender.GetType() == typeof(System.Web.UI.WebControls.LinkButton))
            {
                Int32 SymptomId = Int32.Parse(((LinkButton)sender).CommandArgument);
                if (SymptomId > 0)
                {
                    Session["SymptomId"] = SymptomId;
                    aSymptom = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalSymptom), "recId", SymptomId.ToString(), "", "pal_", false);
                    foreach (oMedicalSymptom oSymptom in aSymptom)
                    {
                        _Symptom = oSymptom;
                        PopulatePageFormValues(ref _Symptom);
                        Session["Symptom"] = _Symptom;
                        break;
                    }
                    TogglePanels("pnlSymptomPage");
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Symptom:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Symptom"]);
            Response.Redirect("/error", false);
        }
    }
    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(System.Web.UI.WebControls.LinkButton))
            {
                Int32 SymptomId = Int32.Parse(((LinkButton)sender).CommandArgument);
                // Only a true result from DeleteTyped rebinds the list and shows the message.
                if (xData.DeleteTyped("recId", SymptomId.ToString(), typeof(oMedicalSymptom), "pal_", false))
                {
                    BindSymptomData();
                    pnlResult.Visible = true;
                    lblResult.Text = "the selected Symptom was deleted successfully.";
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Symptom:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Symptom"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Clears the edit state like the new button does and rebinds the list before showing it.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            Session["SymptomId"] = 0;
            utils.disposeSession("Symptom");
            BindSymptomData();
            TogglePanels("pnlSymptomList");
        }
        catch (Exception ex)
        {
            exception.HandleException("Symptom:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Symptom"]);
            Response.Redirect("/error", false);
        }
    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        oMedicalSymptom _Symptom = new oMedicalSymptom();
        try
        {
            // Whether utils.verifySession accepts the 'Symptom' entry decides between updating the
            // loaded record and creating a new one.
            if (utils.verifySession("Symptom"))
            {
                _Symptom = (oMedicalSymptom)Session["Symptom"];
                SavePageFormValues(ref _Symptom);
                // Response.Redirect with false does not end the request, so
                // IsRequestBeingRedirected is the only sign that SavePageFormValues failed.
                // Returning here keeps a partly filled record from being written.
                if (Response.IsRequestBeingRedirected)
                    return;
                if (xData.UpdateTyped("recId", _Symptom.recId.ToString(), typeof(oMedicalSymptom), _Symptom, "pal_", false))
                {
                    Session["SymptomId"] = _Symptom.recId;
                    Session["Symptom"] = _Symptom;
                    BindSymptomData();
                    pnlResult.Visible = true;
                    lblResult.Text = "your changes were updated successfully.";
                }
            }
            else
            {
                // Creation is refused when a stored symptom already has the same symptom text.
                if (!xData.VerifyExists("recId", typeof(oMedicalSymptom), "symptom", txtSymptom.Value, "", "pal_", false))
                {
                    SavePageFormValues(ref _Symptom);
                    if (Response.IsRequestBeingRedirected)
                        return;
                    // The return value of SaveTyped becomes recId, and only a value above 0 is
                    // reported as created. Storing the record in session makes a later save on the
                    // same form an update.
                    _Symptom.recId = xData.SaveTyped("recId", typeof(oMedicalSymptom), _Symptom, "pal_", false);
                    if (_Symptom.recId > 0)
                    {
                        Session["SymptomId"] = _Symptom.recId;
                        Session["Symptom"] = _Symptom;
                        BindSymptomData();
                        pnlResult.Visible = true;
                        lblResult.Text = "your Symptom was created successfully.";
                    }
                }
                else
                {
                    pnlResult.Visible = true;
                    lblResult.Text = "An Symptom with this code already exists on the system";
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Symptom:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Symptom"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
