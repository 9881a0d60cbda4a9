/*
 * Maintains medical procedure codes and their per-plan tariff rates in an ASP.NET user control,
 * with a repeater list panel and a single-procedure form panel. PopulatePageFormValues fills the
 * form from an oMedicalProcedure, and SavePageFormValues copies it back. The code type dropdown
 * decides which of the consumable and modifier panels and fields apply. The procedure being edited
 * travels between postbacks in Session under Procedure, and its presence makes btnSave_Click
 * update instead of insert. Rates are separate oTariffRate rows matched by plan code and procedure
 * code. For that reason, creating a procedure seeds a zero rate for each plan, removing one
 * deletes its rates first, and the code box is locked once rates exist.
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

public partial class controls_medical_procedures : System.Web.UI.UserControl {
    /// <summary>
    /// Loads every procedure for the repeater; the empty field and value arguments add no filter,
    /// whereas the edit and remove handlers pass recId and its value.
    /// </summary>
    private void BindProcedureData() {
        try {
            ArrayList myType = new ArrayList();
            myType = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalProcedure), "", "", "code", "pal_", false);
            this.rptProcedures.DataSource = myType;
            this.rptProcedures.DataBind();
        } catch (Exception ex) {
            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Procedure"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills the plan dropdown with one entry per oTariffPlan, showing the name and posting the
    /// code. That code is the plan value used by populateRateFromTariff and btnApplyRate_Click.
    /// </summary>
    private void BindTariffs() {
        try {
            ArrayList myType = new ArrayList();
            myType = xData.GetTypedByCriteriaSpecific("recId", typeof(oTariffPlan), "", "", "name", "pal_", false);
            this.ddTariffPlans.DataSource = myType;
            this.ddTariffPlans.DataValueField = "code";
            this.ddTariffPlans.DataTextField = "name";
            this.ddTariffPlans.DataBind();
        } catch (Exception ex) {
            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Procedure"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Copies a procedure into the form. Only code type 2 shows its stored modifier, formatted by
    /// returnFormattedDecimal; every other type shows 0.
    /// </summary>
    private void PopulatePageFormValues(ref oMedicalProcedure _Procedure) {
        try {
            this.txtCode.Value = _Procedure.code;
            this.txtDescription.Value = _Procedure.description;
            this.ddCodeTypes.SelectedValue = _Procedure.codeType.ToString();
            this.txtComments.Value = _Procedure.comments;
            this.txtNAPPI.Value = _Procedure.nappi;
            this.txtNAPPISuffix.Value = _Procedure.nappiSuffix;
            this.txtICD1.Value = _Procedure.icd1;
            this.txtICD2.Value = _Procedure.icd2;
            this.txtICD3.Value = _Procedure.icd3;
            this.txtICD4.Value = _Procedure.icd4;
            this.chkClaimActive.Checked = _Procedure.claimActive;
            this.chkNonSurgical.Checked = _Procedure.nonSurgical;
            this.chkAdditionalDescription.Checked = _Procedure.additionalDescription;
            if (_Procedure.codeType == 2)
                this.txtModifier.Value = framework_library.utils.returnFormattedDecimal(Convert.ToString(_Procedure.modifier), false);
            else
                this.txtModifier.Value = "0";
            // For type 1 the consumable dropdown is set only when a code is stored, so an empty
            // code leaves the current selection. For other types the record's own consumableCode
            // is cleared, which changes the object lnkEdit_Click then keeps in Session.
            if (_Procedure.codeType == 1) {
                if (_Procedure.consumableCode != string.Empty) {
                    this.ddConsumableCode.SelectedValue = _Procedure.consumableCode;
                }
            } else
                _Procedure.consumableCode = string.Empty;
        } catch (Exception ex) {
            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Copies the form back into the procedure. A failure here is logged and not rethrown, so
    /// btnSave_Click continues with the fields assigned so far.
    /// </summary>
    private void SavePageFormValues(ref oMedicalProcedure _Procedure) {
        try {
            _Procedure.code = this.txtCode.Value;
            _Procedure.description = this.txtDescription.Value;
            _Procedure.codeType = int.Parse(this.ddCodeTypes.SelectedValue);
            _Procedure.comments = this.txtComments.Value;
            _Procedure.nappi = this.txtNAPPI.Value;
            _Procedure.nappiSuffix = this.txtNAPPISuffix.Value;
            _Procedure.stockType = int.Parse(this.ddCodeTypes.SelectedValue);
            _Procedure.icd1 = this.txtICD1.Value;
            _Procedure.icd2 = this.txtICD2.Value;
            _Procedure.icd3 = this.txtICD3.Value;
            _Procedure.icd4 = this.txtICD4.Value;
            _Procedure.claimActive = this.chkClaimActive.Checked;
            _Procedure.nonSurgical = this.chkNonSurgical.Checked;
            _Procedure.additionalDescription = this.chkAdditionalDescription.Checked;
            // A checked additional description gets a fixed tilde-separated option list; an
            // unchecked one stores an empty string.
            if (_Procedure.additionalDescription)
                _Procedure.additionalDescriptionOptions = "Subscapularis~Supraspinatus~Infraspinatus~Teres minor";
            else
                _Procedure.additionalDescriptionOptions = "";
            // TryParse yields 0 when the text is not a number, so an entry such as abc stores a
            // modifier of 0. Types other than 2 also store 0.
            if (_Procedure.codeType == 2) {
                decimal number = new decimal(0);
                decimal.TryParse(this.txtModifier.Value, out number);
                _Procedure.modifier = number;
            } else
                _Procedure.modifier = new decimal(0);
            // Only type 1 keeps a consumable code, matching the consumable panel that
            // SetCodeTypeDisplay shows for that type.
            if (_Procedure.codeType == 1)
                _Procedure.consumableCode = this.ddConsumableCode.SelectedValue;
            else
                _Procedure.consumableCode = string.Empty;
        } catch (Exception ex) {
            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Shows the form or the list panel by name and leaves both untouched for any other name. The
    /// result message is hidden on every call.
    /// </summary>
    private void TogglePanels(string panelName) {
        switch (panelName) {
            case "pnlProcedurePage":
                this.pnlProcedurePage.Visible = true;
                this.pnlProcedureList.Visible = false;
                break;
            case "pnlProcedureList":
                this.pnlProcedurePage.Visible = false;
                this.pnlProcedureList.Visible = true;
                break;
        }
        this.pnlResult.Visible = false;
    }

    /// <summary>
    /// Shows the stored rate for the selected plan and the code in the form. Nothing is fetched
    /// unless both a plan value and a code are present.
    /// </summary>
    private void populateRateFromTariff() {
        try {
            if (ddTariffPlans.SelectedValue != null && ddTariffPlans.SelectedValue != "" && txtCode.Value != string.Empty) {
                // The value string joins plan and code with a comma, in the same order as the
                // field names; plan A and code 100 give A,100.
                ArrayList myRates = xData.GetTypedByCriteriaSpecific("recId", typeof(oTariffRate),
                "planCode,procedureCode", ddTariffPlans.SelectedValue + "," + txtCode.Value, "", "pal_", false);
                // The first match wins. When no rate row exists, the rate box keeps whatever it
                // showed before.
                foreach (oTariffRate rate in myRates) {
                    this.txtRate.Value = framework_library.utils.returnFormattedDecimal(Convert.ToString(rate.rate), false);
                    break;
                }
            }
        } catch (Exception ex) {
            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Shows the panel for the selected code type: 1 shows the consumable panel, 2 shows the
    /// modifier panel, and 0 shows neither. Any other value leaves both panels as they are.
    /// </summary>
    private void SetCodeTypeDisplay() {
        try {
            switch (ddCodeTypes.SelectedValue) {
                case "0":
                    pnlConsumable.Visible = false;
                    pnlModifier.Visible = false;
                    break;
                case "1":
                    this.pnlConsumable.Visible = true;
                    this.pnlModifier.Visible = false;
                    break;
                case "2":
                    this.pnlConsumable.Visible = false;
                    this.pnlModifier.Visible = true;
                    break;
            }
        } catch (Exception ex) {
            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    protected void Page_Load(object sender, EventArgs e) {
        try {
            // Both lists are bound only on the first request; handlers that change procedures call
            // BindProcedureData again.
            if (!Page.IsPostBack) {
                this.BindProcedureData();
                BindTariffs();
            }
        } catch (Exception ex) {
            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Procedure"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnNewProcedure_Click(object sender, EventArgs e) {
        try {
            // Clearing the Procedure session entry sends the next save down the create branch. A
            // fresh object blanks the form. The code box is reopened because only saved procedures
            // lock it, and the rates panel is hidden because a new procedure has no rate rows yet.
            this.TogglePanels("pnlProcedurePage");
            Session["ProcedureId"] = 0;
            framework_library.utils.disposeSession("Procedure");
            oMedicalProcedure tempProcedure = new oMedicalProcedure();
            PopulatePageFormValues(ref tempProcedure);
            this.txtCode.Disabled = false;
            this.pnlRates.Visible = false;
        } catch (Exception ex) {

            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Procedure"]);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkEdit_Click(object sender, EventArgs e) {
        ArrayList myType = new ArrayList();
        oMedicalProcedure tempProcedure = new oMedicalProcedure();
        try {
            // CommandArgument carries the recId. Non-numeric text throws into the catch, and ids
            // of zero or less are ignored.
            if (sender.GetType() == typeof(LinkButton)) {
                int recId = int.Parse(((LinkButton)sender).CommandArgument);
                if (recId > 0) {
                    Session["ProcedureId"] = recId;
                    myType = xData.GetTypedByCriteriaSpecific("recId",
                    typeof(oMedicalProcedure), "recId", recId.ToString(), "", "pal_", false);
                    // Only the first match is loaded. The rate lookup runs after the form is
                    // filled because it reads the code box, and SetCodeTypeDisplay runs after the
                    // code type dropdown has been set from the record.
                    foreach (oMedicalProcedure oMedicalProcedure in myType) {
                        tempProcedure = oMedicalProcedure;
                        PopulatePageFormValues(ref tempProcedure);
                        this.populateRateFromTariff();
                        this.SetCodeTypeDisplay();
                        // The code is locked while editing because tariff rate rows are stored
                        // against it.
                        this.txtCode.Disabled = true;
                        this.pnlRates.Visible = true;
                        Session["Procedure"] = tempProcedure;
                        break;
                    }
                    TogglePanels("pnlProcedurePage");
                }
            }
        } catch (Exception ex) {

            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Procedure"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Deletes a procedure after deleting the rate rows that carry its code. The procedure row is
    /// removed only when the rate deletion reports success, and the list is rebound only when both
    /// deletions succeed.
    /// </summary>
    protected void lnkRemove_Click(object sender, EventArgs e) {
        try {
            if (sender.GetType() == typeof(LinkButton)) {
                int recId = int.Parse(((LinkButton)sender).CommandArgument);
                ArrayList myType = xData.GetTypedByCriteriaSpecific("recId",
                typeof(oMedicalProcedure), "recId", recId.ToString(), "", "pal_", false);
                foreach (oMedicalProcedure oMedicalProcedure in myType) {
                    if (xData.DeleteTyped("procedureCode", oMedicalProcedure.code, typeof(oTariffRate), "pal_", false)) { //removes the rates linked to the procedure
                        if (xData.DeleteTyped("recId", recId.ToString(), typeof(oMedicalProcedure), "pal_", false)) {
                            this.BindProcedureData();
                            this.pnlResult.Visible = true;
                            this.lblResult.Text = "the selected Procedure was deleted successfully.";
                        }
                    }
                }
            }
        } catch (Exception ex) {
            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Procedure"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Drops the edited record so a later save creates a new one, then rebinds the list and returns
    /// to it.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e) {
        try {
            Session["ProcedureId"] = 0;
            framework_library.utils.disposeSession("Procedure");
            this.BindProcedureData();
            this.TogglePanels("pnlProcedureList");
        } catch (Exception ex) {
            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Procedure"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSave_Click(object sender, EventArgs e) {
        oMedicalProcedure theProcedure = new oMedicalProcedure();
        try {
            // A stored Procedure, from lnkEdit_Click or from a create earlier on this form, makes
            // this an update by recId.
            if (framework_library.utils.verifySession("Procedure")) {
                theProcedure = (oMedicalProcedure)Session["Procedure"];
                SavePageFormValues(ref theProcedure);
                if (xData.UpdateTyped("recId", theProcedure.recId.ToString(), typeof(oMedicalProcedure), theProcedure, "pal_", false)) {
                    Session["ProcedureId"] = theProcedure.recId;
                    Session["Procedure"] = theProcedure;
                    this.BindProcedureData();
                    pnlResult.Visible = true;
                    lblResult.Text = "your changes were updated successfully.";
                }
            } else {
                // Duplicates are detected by code, the same value the rate rows are matched on.
                if (xData.VerifyExists("recId", typeof(oMedicalProcedure), "code", this.txtCode.Value, "", "pal_", false) == false) {
                    SavePageFormValues(ref theProcedure);
                    theProcedure.recId = xData.SaveTyped("recId", typeof(oMedicalProcedure), theProcedure, "pal_", false);
                    if (theProcedure.recId > 0) {
                        //Update all Tariffs with the new procedure with a rate of 0 as default.
                        ArrayList tariffPlanTypes = xData.GetTypedByCriteriaSpecific("recId", typeof(oTariffPlan), "", "", "code", "pal_", false);
                        ArrayList TariffRates = new ArrayList();
                        // One rate row is built per plan, so three plans give three rows, and all
                        // are written in one call. With no plans nothing is written and the
                        // procedure has no rates.
                        foreach (oTariffPlan myPlan in tariffPlanTypes)
                        {
                            oTariffRate rate = new oTariffRate();
                            rate.planCode = myPlan.code;
                            rate.procedureCode = theProcedure.code;
                            rate.rate = 0;
                            TariffRates.Add(rate);

                        }
                        if (TariffRates.Count > 0)
                            xData.SaveTypedCollection("recId", typeof(oTariffRate), TariffRates, "pal_", false);

                        Session["ProcedureId"] = theProcedure.recId;
                        Session["Procedure"] = theProcedure;
                        this.BindProcedureData();
                        pnlRates.Visible = true; //set rates panel so you can change rate.
                        pnlResult.Visible = true;
                        lblResult.Text = "your Procedure was created successfully.";
                        // From here the code is locked as in edit mode. Because Session now holds
                        // the record, a second Save updates it instead of inserting again.
                        this.txtCode.Disabled = true;
                    }
                } else {
                    pnlResult.Visible = true;
                    lblResult.Text = "A Procedure with this code already exists on the system";
                }
            }
        } catch (Exception ex) {
            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Procedure"]);
            Response.Redirect("/error", false);
        }
    }

    protected void ddCodeTypes_SelectedIndexChanged(object sender, EventArgs e) {
        try {
            SetCodeTypeDisplay();
        } catch (Exception ex) {
            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Procedure"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Changing the plan refreshes the rate box for that plan.
    /// </summary>
    protected void ddTariffPlans_SelectedIndexChanged(object sender, EventArgs e) {
        try {
            populateRateFromTariff();
        } catch (Exception ex) {
            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Procedure"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Writes the rate box to the stored rates for this procedure code, and text that does not
    /// parse becomes 0. With the apply-to-all box checked, an empty plan code is passed to
    /// UpdateRates and the message reports all plans; otherwise only the selected plan is passed.
    /// Nothing runs when the dropdown holds no plans.
    /// </summary>
    protected void btnApplyRate_Click(object sender, EventArgs e) {
        try {
            decimal rate = new decimal(0);
            decimal.TryParse(txtRate.Value, out rate);

            if (ddTariffPlans.Items.Count > 0) {
                if (chkApplyRate.Checked) {
                    if (xData.UpdateRates("", this.txtCode.Value, rate, false))
                        lblRateResult.Text = "All plans were updated.";
                } else {
                    //update rate...
                    if (xData.UpdateRates(ddTariffPlans.SelectedValue, this.txtCode.Value, rate, false))
                        lblRateResult.Text = "Plan successfully updated.";
                }
            }
        } catch (Exception ex) {
            framework_library.exception.HandleException("Procedure:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["Procedure"]);
            Response.Redirect("/error", false);
        }
    }
}
