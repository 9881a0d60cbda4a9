/*
 * Edits a patient medical history record tied to a surface item: ReloadControl loads the record
 * into ViewState and fills the form, and SaveControlData reads the form back and updates or
 * inserts the row. Form state travels through hidden Label texts holding delimited codes such as
 * P_12 or TA_12$40, keyed by each condition's recId. BindPatientHistory sets those labels before
 * binding the grids, because the RowDataBound handlers read them to check options and fill text
 * boxes. On save, the SetHf methods rebuild the labels from the controls before their text is
 * copied into the record.
 */
using System;
using System.Reflection;
using System.Data;
using System.Linq;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web;
using Telerik.Web.UI;

using framework_library;
using framework_business;

using System.Web.Security;
using System.Web.UI.WebControls.WebParts;

using System.Data.SqlClient;

public partial class controls_module_healthHistory : System.Web.UI.UserControl
{
    protected Label hfSpecifiedConditions;
    protected Label hfFamily;
    protected Label hfTreated;
    protected Label hfSocial;
    protected Label hfPastCurrentData;
    protected GridView grdSpecifiedConditions;
    protected HtmlInputText txtHistorySeriousConditions;
    protected CheckBoxList familyConditions;
    protected RadioButtonList familyTreated;
    protected HtmlInputText txtHistoryHereditaryConditions;
    protected GridView grdPastCurrentConditions;
    protected GridView grdSocialHistory;

    /// <summary>
    /// Kept in ViewState so the loaded record, recId included, survives postbacks until the save;
    /// it returns null until ReloadControl or SaveControlData has set it, and the type must be
    /// serializable for ViewState to hold it.
    /// </summary>
    public oMedicalPatientHistory MedicalPatientHistory
    {
        get
        {
            if (this.ViewState["medicalPatientHistory"] == null)
                return null;
            else
                return (oMedicalPatientHistory)this.ViewState["medicalPatientHistory"];
        }

        set
        {
            this.ViewState["medicalPatientHistory"] = value;
        }
    }


    /// <summary>
    /// Loads the item's history and binds the form from it, so this record is the single source for
    /// every label, check and text box shown.
    /// </summary>
    public void ReloadControl(oSurfaceFieldData controlFieldData)
    {
        try
        {
            oMedicalPatientHistory mph = new oMedicalPatientHistory();
            mph.surfaceItemId = controlFieldData.surfaceItemId;

            // If the query returns several records, the last one wins; if it returns none, mph
            // stays a new object with only surfaceItemId set, so its recId stays at its default
            // and the save inserts.
            // A new item (id 0) has no history of its own yet: rows stored under 0 belong to no one.
            if (controlFieldData.surfaceItemId > 0)
                foreach (oMedicalPatientHistory tmpMPH in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientHistory), "surfaceItemId", controlFieldData.surfaceItemId.ToString(), "", "pal_", false))
                    mph = tmpMPH;

            // Set through the property so the record and its recId are still at hand in ViewState
            // on the later save postback.
            MedicalPatientHistory = mph;
            SetupControl(MedicalPatientHistory);
        }
        catch (Exception ex)
        {
            exception.HandleException("healthHistory:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Rebuilds every stored field from the current form state, writes the row, and hands its recId
    /// back through the ref parameter as the field's lookup id.
    /// </summary>
    public void SaveControlData(ref oSurfaceFieldData _surfaceFieldData)
    {
        try
        {
            // One row per item, shared by the Health History and Health Symptoms controls: read again
            // here, so each writes its own fields onto the other's. A new item (id 0) is stored when the
            // surface hands its module fields over again with the item's id.
            if (_surfaceFieldData.surfaceItemId <= 0) return;
            // When no row matches, the record already in ViewState is used unchanged, and its
            // recId then decides update or insert below.
            foreach (oMedicalPatientHistory stored in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientHistory), "surfaceItemId", _surfaceFieldData.surfaceItemId.ToString(), "", "pal_", false))
                MedicalPatientHistory = stored;

            // The labels must be rebuilt from the grids and lists before the copy below; otherwise
            // the saved fields would hold the text bound at load instead of the user's edits.
            SetHfSpefiedConditions();
            SetHfFamily();
            SetHfTreated();
            SetHfPastCurrentData();
            SetHfSocial();

            MedicalPatientHistory.specifiedConditions = hfSpecifiedConditions.Text;
            MedicalPatientHistory.seriousConditions = txtHistorySeriousConditions.Value;
            MedicalPatientHistory.familyConditions = hfFamily.Text;
            MedicalPatientHistory.familyTreated = hfTreated.Text;
            MedicalPatientHistory.hereditaryConditions = txtHistoryHereditaryConditions.Value;
            MedicalPatientHistory.pastCurrentConditions = hfPastCurrentData.Text;
            MedicalPatientHistory.socialConditions = hfSocial.Text;
            MedicalPatientHistory.surfaceItemId = _surfaceFieldData.surfaceItemId;

            // A positive recId means the row exists and is updated by that key; otherwise it is
            // inserted and the new key from SaveTyped is stored on the record.
            if (MedicalPatientHistory.recId > 0)
                xData.UpdateTyped("recId", MedicalPatientHistory.recId.ToString(), typeof(oMedicalPatientHistory), MedicalPatientHistory, "pal_", false);
            else
                MedicalPatientHistory.recId = xData.SaveTyped("recId", typeof(oMedicalPatientHistory), MedicalPatientHistory, "pal_", false);

            // Links the surface field to the history row, whether it was just updated or newly
            // inserted.
            _surfaceFieldData.surfaceFieldLookupID = MedicalPatientHistory.recId;
        }
        catch (Exception ex)
        {
            exception.HandleException("healthHistory:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Binds the form from the given record, with its own error handling around the bind.
    /// </summary>
    private void SetupControl(oMedicalPatientHistory mph)
    {
        try
        {
            BindPatientHistory(mph);
        }
        catch (Exception ex)
        {
            exception.HandleException("healthHistory:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    private void BindPatientHistory(oMedicalPatientHistory mph)
    {
        try
        {
            // The labels are filled first because BindStaticControls and the grid RowDataBound
            // handlers read their text to decide what is checked or filled.
            hfSpecifiedConditions.Text = mph.specifiedConditions;
            txtHistorySeriousConditions.Value = mph.seriousConditions;
            hfFamily.Text = mph.familyConditions;
            hfTreated.Text = mph.familyTreated;
            txtHistoryHereditaryConditions.Value = mph.hereditaryConditions;
            hfPastCurrentData.Text = mph.pastCurrentConditions;
            hfSocial.Text = mph.socialConditions;

            // Static lists first, then grids; both read the labels set above.
            BindStaticControls();
            BindDataGrids();
        }
        catch (Exception ex)
        {
            exception.HandleException("healthHistory:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    private void BindStaticControls()
    {
        try
        {
            // All selections are cleared first so choices left from an earlier bind do not mix
            // with the loaded record's values.
            foreach (ListItem li in familyConditions.Items)
                li.Selected = false;

            foreach (ListItem li in familyTreated.Items)
                li.Selected = false;

            // hfFamily holds selected values joined by ';'; for "3;7" the items with values 3 and
            // 7 are checked, and values with no matching item are ignored.
            string[] arrFamilyConditions = hfFamily.Text.Split(new Char[] { ';' });
            foreach (string condition in arrFamilyConditions)
            {
                if (familyConditions.Items.FindByValue(condition) != null)
                    familyConditions.Items.FindByValue(condition).Selected = true;

            }

            // The whole label text is matched as one value here, so a single stored value selects
            // its item and anything else selects nothing.
            if (familyTreated.Items.FindByValue(hfTreated.Text) != null)
                familyTreated.Items.FindByValue(hfTreated.Text).Selected = true;
        }
        catch (Exception ex)
        {
            exception.HandleException("healthHistory:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds three grids from active oMedicalCondition rows of the Specified, PastCurrent and
    /// Social types, each ordered by sequence; the type goes in as the enum's hash code in the
    /// second criteria value after isActive=1.
    /// </summary>
    private void BindDataGrids()
    {
        try
        {
            //bind specified conditions
            DataTable dtSpecifiedConditions = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oMedicalCondition), "isActive,conditionType", "1," + framework_business.pNums.ConditionType.Specified.GetHashCode() + "", "sequence", "pal_", false);
            grdSpecifiedConditions.DataSource = dtSpecifiedConditions;
            // DataBind raises grdSpecifiedConditions_RowDataBound for each row, which checks the
            // row's options from hfSpecifiedConditions.
            grdSpecifiedConditions.DataBind();

            DataTable dtPastCurrentConditions = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oMedicalCondition), "isActive,conditionType", "1," + framework_business.pNums.ConditionType.PastCurrent.GetHashCode() + "", "sequence", "pal_", false);
            grdPastCurrentConditions.DataSource = dtPastCurrentConditions;
            grdPastCurrentConditions.DataBind();

            DataTable dtSocialHistory = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oMedicalCondition), "isActive,conditionType", "1," + framework_business.pNums.ConditionType.Social.GetHashCode() + "", "sequence", "pal_", false);
            grdSocialHistory.DataSource = dtSocialHistory;
            grdSocialHistory.DataBind();


        }
        catch (Exception ex)
        {
            exception.HandleException("healthHistory:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebuilds hfSocial from the social grid: each row adds its smoking codes, each followed by
    /// ';', then its frequency code, and rows are joined by ';' so the result splits into single
    /// codes for the RowDataBound lookup.
    /// </summary>
    private void SetHfSocial()
    {
        try
        {
            // isFirstTime keeps a leading ';' off the joined text; the first data row overwrites
            // the label instead of appending to it.
            bool isFirstTime = true;

            foreach (GridViewRow gr in grdSocialHistory.Rows)
            {
                if (gr.RowType == DataControlRowType.DataRow)
                {
                    //get controls on the current row
                    Label lblId = (Label)gr.FindControl("lblId");
                    RadButton optDaily = (RadButton)gr.FindControl("optDaily");
                    RadButton optWeekends = (RadButton)gr.FindControl("optWeekends");
                    RadButton optOccassionally = (RadButton)gr.FindControl("optOccassionally");
                    RadButton optNever = (RadButton)gr.FindControl("optNever");
                    RadButton optCigarettes = (RadButton)gr.FindControl("chkCigarettes");
                    RadButton optCigars = (RadButton)gr.FindControl("chkCigars");
                    RadButton optPipe = (RadButton)gr.FindControl("chkPipe");

                    //build output
                    string output = string.Empty;
                    // For row 4 with cigarettes and daily checked the row gives SCT_4;D_4, and a
                    // following row 5 answered weekends makes the label SCT_4;D_4;W_5.
                    if (optCigarettes.Checked)
                        output += string.Format("SCT_{0};", lblId.Text);
                    if (optCigars.Checked)
                        output += string.Format("SCG_{0};", lblId.Text);
                    if (optPipe.Checked)
                        output += string.Format("SP_{0};", lblId.Text);
                    if (optDaily.Checked)
                        output += string.Format("D_{0}", lblId.Text);
                    if (optWeekends.Checked)
                        output += string.Format("W_{0}", lblId.Text);
                    if (optOccassionally.Checked)
                        output += string.Format("O_{0}", lblId.Text);
                    if (optNever.Checked)
                        output += string.Format("N_{0}", lblId.Text);

                    if (isFirstTime)
                    {
                        hfSocial.Text = output;
                        isFirstTime = false;
                    }
                    else
                        hfSocial.Text += ";" + output;
                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("healthHistory:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, MedicalPatientHistory);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Writes one code per specified-condition row, P_, C_ or N_ plus the row id, or an empty entry
    /// when nothing is checked; should several be checked, the later test overwrites the earlier.
    /// </summary>
    private void SetHfSpefiedConditions()
    {
        try
        {
            bool isFirstTime = true;

            foreach (GridViewRow gr in grdSpecifiedConditions.Rows)
            {
                if (gr.RowType == DataControlRowType.DataRow)
                {
                    DataRowView row = ((DataRowView)gr.DataItem);

                    //get controls on the current row
                    Label lblId = (Label)gr.FindControl("lblId");
                    RadButton optPast = (RadButton)gr.FindControl("optPast");
                    RadButton optCurrent = (RadButton)gr.FindControl("optCurrent");
                    RadButton optNever = (RadButton)gr.FindControl("optNever");

                    //build output
                    string output = string.Empty;
                    if (optPast.Checked)
                        output = string.Format("P_{0}", lblId.Text);
                    if (optCurrent.Checked)
                        output = string.Format("C_{0}", lblId.Text);
                    if (optNever.Checked)
                        output = string.Format("N_{0}", lblId.Text);

                    // Rows are joined by ';', so rows 2 and 3 answered Past and Never give
                    // P_2;N_3.
                    if (isFirstTime)
                    {
                        hfSpecifiedConditions.Text = output;
                        isFirstTime = false;
                    }
                    else
                        hfSpecifiedConditions.Text += ";" + output;
                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("healthHistory:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, MedicalPatientHistory);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebuilds hfFamily as the selected checkbox values joined by ';', or empty when none is
    /// selected; it is cleared first because the loop appends.
    /// </summary>
    private void SetHfFamily()
    {
        try
        {
            hfFamily.Text = "";
            bool isFirstTime = true;

            foreach (ListItem r in familyConditions.Items)
            {
                if (r.Selected)
                {
                    if (isFirstTime)
                    {
                        hfFamily.Text += r.Value;
                        isFirstTime = false;
                    }
                    else
                        hfFamily.Text += ";" + r.Value;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("healthHistory:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, MedicalPatientHistory);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebuilds hfTreated the same way from the treated list, giving the selected value or an empty
    /// string when nothing is selected.
    /// </summary>
    public void SetHfTreated()
    {
        try
        {
            hfTreated.Text = "";
            bool isFirstTime = true;

            foreach (ListItem r in familyTreated.Items)
            {
                if (r.Selected)
                {
                    if (isFirstTime)
                    {
                        hfTreated.Text += r.Value;
                        isFirstTime = false;
                    }
                    else
                        hfTreated.Text += ";" + r.Value;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("healthHistory:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, MedicalPatientHistory);
            Response.Redirect("/error", false);
        }
    }

    private void SetHfPastCurrentData()
    {
        try
        {
            bool isFirstTime = true;

            foreach (GridViewRow gr in grdPastCurrentConditions.Rows)
            {
                if (gr.RowType == DataControlRowType.DataRow)
                {
                    DataRowView row = ((DataRowView)gr.DataItem);

                    //get controls on the current row
                    Label lblId = (Label)gr.FindControl("lblId");
                    TextBox txtTreatmentAge = (TextBox)gr.FindControl("txtTreatmentAge");
                    TextBox txtCareType = (TextBox)gr.FindControl("txtCareType");
                    TextBox txtCareGiver = (TextBox)gr.FindControl("txtCareGiver");

                    // Each row adds three entries, key and text box value split by '$', and
                    // entries are joined by '|': row 8 with age 40 and empty care fields gives
                    // TA_8$40|CT_8$|CG_8$.
                    string output1 = string.Format("TA_{0}${1}", lblId.Text, txtTreatmentAge.Text);
                    string output2 = string.Format("CT_{0}${1}", lblId.Text, txtCareType.Text);
                    string output3 = string.Format("CG_{0}${1}", lblId.Text, txtCareGiver.Text);

                    if (isFirstTime)
                    {
                        hfPastCurrentData.Text = output1 + "|" + output2 + "|" + output3;
                        isFirstTime = false;
                    }
                    else
                        hfPastCurrentData.Text += "|" + output1 + "|" + output2 + "|" + output3;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("healthHistory:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, MedicalPatientHistory);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Splits hfPastCurrentData into '|' entries and each entry at '$' into key and value; for key
    /// TA_8 and text TA_8$40|CT_8$ it returns 40, and an empty string when no entry has the key.
    /// </summary>
    private string GetPCItemValue(string iInputID)
    {
        string[] arrPCItems = hfPastCurrentData.Text.Split(new Char[] { '|' });
        foreach (string item in arrPCItems)
        {
            string[] arrPCParams = item.Split(new Char[] { '$' });
            if (iInputID == arrPCParams[0])
                return arrPCParams[1];
        }

        return "";
    }


    protected void Page_Init(object sender, EventArgs e)
    {

    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Nothing is bound here; the form is filled only through ReloadControl.
            if (!Page.IsPostBack)
            {
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("healthHistory:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Sets the row's id label from recId, then refills the three text boxes from
    /// hfPastCurrentData, so that label must already hold the record's text when the grid binds.
    /// </summary>
    protected void grdPastCurrentConditions_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            DataRowView row = ((DataRowView)e.Row.DataItem);

            Label lblId = (Label)e.Row.FindControl("lblId");
            lblId.Text = row["recId"].ToString();

            TextBox txtTreatmentAge = (TextBox)e.Row.FindControl("txtTreatmentAge");
            txtTreatmentAge.Text = GetPCItemValue(string.Format("TA_{0}", row["recId"]));

            TextBox txtCareType = (TextBox)e.Row.FindControl("txtCareType");
            txtCareType.Text = GetPCItemValue(string.Format("CT_{0}", row["recId"]));

            TextBox txtCareGiver = (TextBox)e.Row.FindControl("txtCareGiver");
            txtCareGiver.Text = GetPCItemValue(string.Format("CG_{0}", row["recId"]));
        }


    }

    protected void grdSpecifiedConditions_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            DataRowView row = ((DataRowView)e.Row.DataItem);

            Label lblId = (Label)e.Row.FindControl("lblId");
            lblId.Text = row["recId"].ToString();

            //NOTE ORDER MATTERS, Empty item needs to go first otherwise it will be checked by default
            //setup the Empty option
            string tmpOption = string.Format("N_{0}", lblId.Text);
            RadButton never = (RadButton)e.Row.FindControl("optNever");

            // An option is checked only when its code is a whole ';'-separated entry, so N_1 does
            // not match N_12.
            never.Checked = hfSpecifiedConditions.Text.Split(new char[] { ';' }).Contains(tmpOption);
            // A group name per row id makes the three options of one row exclusive of each other
            // without linking them to other rows.
            never.GroupName = string.Format("SpecifiedConditions_{0}", lblId.Text);

            //setup the Past option
            tmpOption = string.Format("P_{0}", lblId.Text);
            RadButton past = (RadButton)e.Row.FindControl("optPast");
            past.Checked = hfSpecifiedConditions.Text.Split(new char[] { ';' }).Contains(tmpOption);
            past.GroupName = string.Format("SpecifiedConditions_{0}", lblId.Text);

            //setup the current option
            tmpOption = string.Format("C_{0}", lblId.Text);
            RadButton current = (RadButton)e.Row.FindControl("optCurrent");
            current.Checked = hfSpecifiedConditions.Text.Split(new char[] { ';' }).Contains(tmpOption);
            current.GroupName = string.Format("SpecifiedConditions_{0}", lblId.Text);
        }
    }

    /// <summary>
    /// Restores the frequency options from hfSocial as whole ';' entries; the three smoking options
    /// are restored only on the row whose condition text is smoking, in any case, and hidden on
    /// every other row.
    /// </summary>
    protected void grdSocialHistory_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            DataRowView row = ((DataRowView)e.Row.DataItem);

            Label lblId = (Label)e.Row.FindControl("lblId");
            lblId.Text = row["recId"].ToString();

            //setup the Daily option
            string tmpOption = string.Format("D_{0}", lblId.Text);
            RadButton daily = (RadButton)e.Row.FindControl("optDaily");
            daily.GroupName = string.Format("SocialHistory_{0}", lblId.Text);
            daily.Checked = hfSocial.Text.Split(new char[] { ';' }).Contains(tmpOption);

            //setup the Weekends option
            tmpOption = string.Format("W_{0}", lblId.Text);
            RadButton weekends = (RadButton)e.Row.FindControl("optWeekends");
            weekends.GroupName = string.Format("SocialHistory_{0}", lblId.Text);
            weekends.Checked = hfSocial.Text.Split(new char[] { ';' }).Contains(tmpOption);

            //setup the Occasionaly option
            tmpOption = string.Format("O_{0}", lblId.Text);
            RadButton occassionaly = (RadButton)e.Row.FindControl("optOccassionally");
            occassionaly.GroupName = string.Format("SocialHistory_{0}", lblId.Text);
            occassionaly.Checked = hfSocial.Text.Split(new char[] { ';' }).Contains(tmpOption);

            //setup the Empty option
            tmpOption = string.Format("N_{0}", lblId.Text);
            RadButton never = (RadButton)e.Row.FindControl("optNever");
            never.GroupName = string.Format("SocialHistory_{0}", lblId.Text);
            never.Checked = hfSocial.Text.Split(new char[] { ';' }).Contains(tmpOption);

            //setup the smoking options cigarettes, cigars and pipe
            RadButton cigarettes = (RadButton)e.Row.FindControl("chkCigarettes");
            RadButton cigars = (RadButton)e.Row.FindControl("chkCigars");
            RadButton pipe = (RadButton)e.Row.FindControl("chkPipe");

            if (row["condition"].ToString().ToLower() == "smoking")
            {
                //cigarettes
                tmpOption = string.Format("SCT_{0}", lblId.Text);
                cigarettes.Checked = hfSocial.Text.Split(new char[] { ';' }).Contains(tmpOption);

                //cigars
                tmpOption = string.Format("SCG_{0}", lblId.Text);
                cigars.Checked = hfSocial.Text.Split(new char[] { ';' }).Contains(tmpOption);

                //pipe
                tmpOption = string.Format("SP_{0}", lblId.Text);
                pipe.Checked = hfSocial.Text.Split(new char[] { ';' }).Contains(tmpOption);
            }
            else
            {
                // Hiding rather than removing keeps FindControl in SetHfSocial returning these
                // buttons, so its reads of Checked still work on every row.
                cigarettes.Visible = false;
                cigars.Visible = false;
                pipe.Visible = false;
            }
        }
    }

    /// <summary>
    /// Typed accessors that cast the request's profile and application object from the current
    /// context.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)Context.ApplicationInstance;
        }
    }
}
