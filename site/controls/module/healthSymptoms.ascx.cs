/*
 * Edits one patient-history record: symptom answers and drugs taken, tied to a surface item.
 * ReloadControl loads the item's stored record, or a blank one, into ViewState and binds the
 * symptom grid. Each row's past, current and never radios are ticked from the encoded answer
 * string held in hfSymptoms. SaveControlData re-reads the stored record, encodes the grid's
 * choices back into that string and writes the drugs text. It then updates or inserts the record
 * and returns its id as the field's lookup value. hfSymptoms carries the answers between loading
 * the record and binding the grid.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using framework_business;
using framework_library;
using System.Reflection;
using Telerik.Web.UI;

public partial class controls_module_healthSymptoms : System.Web.UI.UserControl
{

    #region Properties
    /// <summary>
    /// Keeps the record in ViewState across postbacks, so its type must be serializable. It is null
    /// until ReloadControl or SaveControlData sets it.
    /// </summary>
    public oMedicalPatientHistory MedicalPatientHistory
    {
        get
        {
            if (ViewState["medicalPatientHistory"] == null)
                return null;
            else
                return (oMedicalPatientHistory)ViewState["medicalPatientHistory"];
        }
        set { ViewState["medicalPatientHistory"] = value; }
    }
    #endregion

    #region Common Functions Used
    /// <summary>
    ///  reload control
    /// </summary>
    /// <param name="controlFieldData"></param>
    public void ReloadControl(oSurfaceFieldData controlFieldData)
    {
        try
        {
            oMedicalPatientHistory mph = new oMedicalPatientHistory();
            mph.surfaceItemId = controlFieldData.surfaceItemId;

            // A new item (id 0) has no history of its own yet: rows stored under 0 belong to no one.
            if (controlFieldData.surfaceItemId > 0)
                foreach (oMedicalPatientHistory m in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientHistory), "surfaceItemId", controlFieldData.surfaceItemId.ToString()))
                    mph = m;

            // When several rows match the item, the last one returned is kept.
            this.MedicalPatientHistory = mph;

            SetupControl(this.MedicalPatientHistory);

        }
        catch (Exception ex)
        {
            exception.HandleException("symptoms:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// save control data
    /// </summary>
    /// <param name="_surfaceFieldData"></param>
    public void SaveControlData(ref oSurfaceFieldData _surfaceFieldData)
    {
        try
        {
            // One row per item, shared by the Health History and Health Symptoms controls: read again
            // here, so each writes its own fields onto the other's. A new item (id 0) is stored when the
            // surface hands its module fields over again with the item's id.
            if (_surfaceFieldData.surfaceItemId <= 0) return;
            foreach (oMedicalPatientHistory stored in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientHistory), "surfaceItemId", _surfaceFieldData.surfaceItemId.ToString()))
                MedicalPatientHistory = stored;

            //symptoms
            SetHfSymptoms();
            // SetHfSymptoms first rebuilds the encoded string from the radios as currently
            // selected in the grid.
            MedicalPatientHistory.generalSymptoms = hfSymptoms.Text;

            //drugs saved
            MedicalPatientHistory.drugsTaken = txtDrugsTaken.Value;

            MedicalPatientHistory.surfaceItemId = _surfaceFieldData.surfaceItemId;

            //save or update the type
            if (MedicalPatientHistory.recId > 0)
                xData.UpdateTyped("recId", MedicalPatientHistory.recId.ToString(), typeof(oMedicalPatientHistory), MedicalPatientHistory);
            else
                MedicalPatientHistory.recId = xData.SaveTyped("recId", typeof(oMedicalPatientHistory), MedicalPatientHistory);

            // The record id becomes the field's lookup value, linking the surface field to this
            // history row.
            _surfaceFieldData.surfaceFieldLookupID = MedicalPatientHistory.recId; // store the lookup value in the surface field data
        }
        catch (Exception ex)
        {
            exception.HandleException("healthSymptoms:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// symptoms data return
    /// </summary>
    private void SetHfSymptoms()
    {
        // Writes one entry per data row: P_, C_ or N_ followed by the symptom id from lblId,
        // joined with semicolons. A row with nothing selected still adds an empty entry. For
        // example, row 3 set to past and row 7 left blank give "P_3;". If more than one radio is
        // checked, the one tested last wins. With no data rows, hfSymptoms keeps its previous
        // text.
        try
        {
            bool firstRow = true;
            foreach (GridViewRow r in grdSymptoms.Rows)
            {
                if (r.RowType == DataControlRowType.DataRow)
                {
                    DataRowView rowView = (DataRowView)r.DataItem;
                    Label lblId = (Label)r.FindControl("lblId");

                    RadButton optPast = (RadButton)r.FindControl("optPast");
                    RadButton optCurrent = (RadButton)r.FindControl("optCurrent");
                    RadButton optNever = (RadButton)r.FindControl("optNever");

                    string symptom = string.Empty;
                    if (optPast.Checked)
                        symptom = string.Format("P_{0}", lblId.Text);

                    if (optCurrent.Checked)
                        symptom = string.Format("C_{0}", lblId.Text);

                    if (optNever.Checked)
                        symptom = string.Format("N_{0}", lblId.Text);

                    if (firstRow)
                    {
                        hfSymptoms.Text = symptom;
                        firstRow = false;
                    }
                    else
                        hfSymptoms.Text += ";" + symptom;

                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("healthSymptoms:", MethodInfo.GetCurrentMethod().Name, ex.Message, this.MedicalPatientHistory);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// setup control
    /// </summary>
    private void SetupControl(oMedicalPatientHistory mph)
    {
        try
        {
            // hfSymptoms is filled before the grid binds because grdSymptoms_RowDataBound reads
            // the selections from it.
            BindPatientHistory(mph);
            BindDataGrids();
        }
        catch (Exception ex)
        {
            exception.HandleException("healthSymptoms:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// indic data
    /// </summary>
    /// <param name="mph"></param>
    private void BindPatientHistory(oMedicalPatientHistory mph)
    {
        try
        {
            hfSymptoms.Text = mph.generalSymptoms;

            //drugs taken
            txtDrugsTaken.Value = mph.drugsTaken;

            BindDataGrids();
        }
        catch (Exception ex)
        {
            exception.HandleException("healthSymptoms:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    private void BindDataGrids()
    {
        try
        {
            // Lists active symptoms of the child patient type, with values "1,<child type>"
            // matched to isActive and symptomType.
            int childSymptoms = (int)pNums.PatientType.child;

            DataTable dtSymptom = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oMedicalSymptom), "isActive,symptomType", "1," + childSymptoms);
            grdSymptoms.DataSource = dtSymptom;
            grdSymptoms.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("healthSymptoms:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)
            {

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("symptoms:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Puts the symptom id into the row's label, then checks each radio whose prefixed code appears
    /// in the semicolon list. For example, "P_3;C_7" checks Current on row 7. All three radios
    /// share the group Symptoms_&lt;id&gt;, so each row has one answer group.
    /// </summary>
    protected void grdSymptoms_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            DataRowView rowView = (DataRowView)e.Row.DataItem;
            Label lblId = (Label)e.Row.FindControl("lblId");
            lblId.Text = rowView["recId"].ToString();

            string[] sysmpomlist = hfSymptoms.Text.Split(';');

            string symptom = string.Format("N_{0}", lblId.Text);

            RadButton optNever = (RadButton)e.Row.FindControl("optNever");
            optNever.Checked = sysmpomlist.Contains(symptom);
            optNever.GroupName = string.Format("Symptoms_{0}", lblId.Text);

            symptom = string.Format("P_{0}", lblId.Text);
            RadButton optPast = (RadButton)e.Row.FindControl("optPast");
            optPast.Checked = sysmpomlist.Contains(symptom);
            optPast.GroupName = string.Format("Symptoms_{0}", lblId.Text);

            symptom = string.Format("C_{0}", lblId.Text);
            RadButton optCurrent = (RadButton)e.Row.FindControl("optCurrent");
            optCurrent.Checked = sysmpomlist.Contains(symptom);
            optCurrent.GroupName = string.Format("Symptoms_{0}", lblId.Text);
        }
    }
}
