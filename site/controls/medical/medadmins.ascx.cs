/*
 * Lets a user list, add and edit medical administrator records in an ASP.NET user control,
 * switching between a repeater list panel and a single-record form panel. Records are read and
 * written through xData with oMedicalAdministrator as the row type. PopulatePageFormValues fills
 * the form from a record, and SavePageFormValues copies the form back. Session carries the record
 * being edited between postbacks: lnkEdit_Click stores it under MedicalAdmin,
 * btnNewMedicalAdmin_Click and btnCancel_Click clear it, and btnSave_Click updates when it is
 * present and creates a record otherwise. Every event handler logs failures through the framework
 * exception helper and redirects to the error page.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_business;

public partial class controls_medical_medadmins : System.Web.UI.UserControl {
    /// <summary>
    /// Reloads the full list; the empty field and value arguments add no filter, whereas
    /// lnkEdit_Click passes recId and its value. Save and cancel call this again so the list
    /// reflects their changes.
    /// </summary>
    private void BindMedicalAdmins() {
        try {
            ArrayList myType = new ArrayList();
            myType = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalAdministrator), "", "", "medSchemeName", "pal_", false);
            this.rptMedicalAdmins.DataSource = myType;
            this.rptMedicalAdmins.DataBind();
        } catch (Exception ex) {
            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Procedure"]);
            // Passing false to Redirect does not end the response, so page processing continues
            // after the redirect is queued.
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills the form from a record. Both dates are shown as a two-digit day, a two-digit month and
    /// a four-digit year separated by slashes, which is the text SavePageFormValues later parses
    /// back with formatStringToDate.
    /// </summary>
    private void PopulatePageFormValues(ref oMedicalAdministrator _MedicalAdmin) {
        try {
            txtMedicalSchemeName.Value = _MedicalAdmin.medSchemeName;
            txtAdministratorName.Value = _MedicalAdmin.administratorName;
            txtDSCode.Value = _MedicalAdmin.msDestinationCode;
            txtQEDICode.Value = _MedicalAdmin.msQEDICode;
            chkMSVAllowed.Checked = _MedicalAdmin.msMSVAllowed;
            chkReversalAllowed.Checked = _MedicalAdmin.msReversalAllowed;
            txtDateUpdated.Value = _MedicalAdmin.dateUpdated.ToString("dd/MM/yyyy");
            txtEndDate.Value = _MedicalAdmin.msEndDate.ToString("dd/MM/yyyy");
        } catch (Exception ex) {
            framework_library.exception.HandleException("MedicalAdmins:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Overwrites every field of the passed record from the form, so the object btnSave_Click holds
    /// is changed directly before it is written.
    /// </summary>
    private void SavePageFormValues(ref oMedicalAdministrator _MedicalAdmin) {
        try {
            _MedicalAdmin.medSchemeName = txtMedicalSchemeName.Value;
            _MedicalAdmin.administratorName = txtAdministratorName.Value;
            _MedicalAdmin.msDestinationCode = txtDSCode.Value;
            _MedicalAdmin.msQEDICode = txtQEDICode.Value;
            _MedicalAdmin.msMSVAllowed = chkMSVAllowed.Checked;
            _MedicalAdmin.msReversalAllowed = chkReversalAllowed.Checked;
            _MedicalAdmin.dateUpdated = framework_library.utils.formatStringToDate(txtDateUpdated.Value);
            _MedicalAdmin.msEndDate = framework_library.utils.formatStringToDate(txtEndDate.Value);
        } catch (Exception ex) {
            framework_library.exception.HandleException("MedicalAdmins:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
            // The rethrow reaches btnSave_Click's catch, so no update or insert runs with a partly
            // filled record.
            throw;
        }
    }

    /// <summary>
    /// Shows one main panel by name and leaves both panels untouched for any other name. The result
    /// message is hidden on every call so it does not linger into the next view.
    /// </summary>
    private void TogglePanels(string panelName) {
        switch (panelName) {
            case "pnlMedicalAdminPage":
                this.pnlMedicalAdminPage.Visible = true;
                this.pnlMedicalAdminList.Visible = false;
                break;
            case "pnlMedicalAdminList":
                this.pnlMedicalAdminPage.Visible = false;
                this.pnlMedicalAdminList.Visible = true;
                break;
        }
        this.pnlResult.Visible = false;
    }

    protected void Page_Load(object sender, EventArgs e) {
        try {
            // Binding happens only on the first request; handlers that change data rebind the list
            // themselves.
            if (!Page.IsPostBack) {
                BindMedicalAdmins();
            }
        } catch (Exception ex) {
            framework_library.exception.HandleException("MedicalAdmins:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["practice"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnNewMedicalAdmin_Click(object sender, EventArgs e) {
        try {
            this.TogglePanels("pnlMedicalAdminPage");
            // Clearing the id and the MedicalAdmin session entry sends the next save down the
            // create branch. Filling the form from a fresh object blanks any values left by an
            // earlier edit.
            Session["MedicalAdminId"] = 0;
            framework_library.utils.disposeSession("MedicalAdmin");
            oMedicalAdministrator tempMedicalAdmin = new oMedicalAdministrator();
            PopulatePageFormValues(ref tempMedicalAdmin);
        } catch (Exception ex) {

            framework_library.exception.HandleException("MedicalAdmins:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["practice"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// CommandArgument carries the recId. Non-numeric text throws into the catch, and ids of zero
    /// or less do nothing.
    /// </summary>
    protected void lnkEdit_Click(object sender, EventArgs e) {
        ArrayList myType = new ArrayList();
        oMedicalAdministrator tempMedicalAdmin = new oMedicalAdministrator();
        try {
            if (sender.GetType() == typeof(LinkButton)) {
                int recId = int.Parse(((LinkButton)sender).CommandArgument);
                if (recId > 0) {
                    Session["MedicalAdminId"] = recId;
                    myType = xData.GetTypedByCriteriaSpecific("recId",
                    typeof(oMedicalAdministrator), "recId", recId.ToString(), "", "pal_", false);
                    // Only the first match is used. With no match the form keeps its old values
                    // and nothing is stored, though MedicalAdminId is already set and the form is
                    // still shown.
                    foreach (oMedicalAdministrator oMedicalAdministrator in myType) {
                        tempMedicalAdmin = oMedicalAdministrator;
                        PopulatePageFormValues(ref tempMedicalAdmin);
                        Session["MedicalAdmin"] = tempMedicalAdmin;
                        break;
                    }
                    TogglePanels("pnlMedicalAdminPage");
                }
            }
        } catch (Exception ex) {
            framework_library.exception.HandleException("MedicalAdmins:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["practice"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e) {
        try {
            Session["MedicalAdminId"] = 0;
            framework_library.utils.disposeSession("MedicalAdmin");
            this.BindMedicalAdmins();
            this.TogglePanels("pnlMedicalAdminList");
        } catch (Exception ex) {
            framework_library.exception.HandleException("MedicalAdmins:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["practice"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSave_Click(object sender, EventArgs e) {
        oMedicalAdministrator theMedicalAdmin = new oMedicalAdministrator();
        try {
            // A stored MedicalAdmin, from lnkEdit_Click or from a create earlier on this form,
            // makes this an update by recId. Saving twice after a create therefore does not insert
            // twice.
            if (framework_library.utils.verifySession("MedicalAdmin")) {
                theMedicalAdmin = (oMedicalAdministrator)Session["MedicalAdmin"];
                SavePageFormValues(ref theMedicalAdmin);
                if (xData.UpdateTyped("recId", theMedicalAdmin.recId.ToString(), typeof(oMedicalAdministrator), theMedicalAdmin, "pal_", false)) {
                    Session["MedicalAdminId"] = theMedicalAdmin.recId;
                    Session["MedicalAdmin"] = theMedicalAdmin;
                    this.BindMedicalAdmins();
                    pnlResult.Visible = true;
                    lblResult.Text = "your changes were updated successfully.";
                }
            } else {
                // A new record is refused when one with the same medSchemeName already exists.
                if (xData.VerifyExists("recId", typeof(oMedicalAdministrator), "medSchemeName", txtMedicalSchemeName.Value, "", "pal_", false) == false) {
                    SavePageFormValues(ref theMedicalAdmin);
                    // SaveTyped returns the new recId. Zero or below leaves the session and form
                    // as they were, with no message.
                    theMedicalAdmin.recId = xData.SaveTyped("recId", typeof(oMedicalAdministrator), theMedicalAdmin, "pal_", false);
                    if (theMedicalAdmin.recId > 0) {
                        Session["MedicalAdminId"] = theMedicalAdmin.recId;
                        Session["MedicalAdmin"] = theMedicalAdmin;
                        this.BindMedicalAdmins();
                        pnlResult.Visible = true;
                        lblResult.Text = "your MedicalAdmin was created successfully.";
                    }
                } else {
                    pnlResult.Visible = true;
                    lblResult.Text = "An Medical Admin with this code already exists on the system";
                }
            }
        } catch (Exception ex) {
            framework_library.exception.HandleException("MedicalAdmins:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["practice"]);
            Response.Redirect("/error", false);
        }
    }
}
