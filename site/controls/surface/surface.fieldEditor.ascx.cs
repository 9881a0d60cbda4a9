/*
 * Code-behind for the field editor of the surface control. It fills the field modal from an
 * oSurfaceField and reads the modal back into one, shows and hides option groups by field type,
 * binds the lookup dropdowns, and handles the toolbar and modal buttons. Session["surfaceField"]
 * and Session["surfaceFieldId"] decide the save mode. Editing a field stores the loaded record
 * there. Creating a field clears it. btnSaveSurfaceField_Click updates when the record is present
 * and inserts when it is not. Most handlers catch any exception, log it through
 * exception.HandleException and redirect to /error without ending the response.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Reflection;
using framework_library;
using framework_business;
using System.Collections;
using Telerik.Web.UI;

public partial class controls_surface_surface : ISurfaceBase
{
	#region Populate Fields

	/// <summary>
	/// Copies a stored field into the modal's controls. Each dropdown is checked with FindByValue
	/// before its SelectedValue is set, because ASP.NET list controls throw when given a value they
	/// do not hold. Dependent lists are bound before anything is selected in them.
	/// </summary>
	private void PopulateFieldFormValues(ref oSurfaceField _SurfaceField)
	{
		try
		{
			chkActiveField.Checked = _SurfaceField.isActive;
			chkGridActive.Checked = _SurfaceField.isGrid;
			chkFilter.Checked = _SurfaceField.isFilter;
			chkRequired.Checked = _SurfaceField.required;
			chkIsAutoPostback.Checked = _SurfaceField.isAutoPostback;
			chkHiddenField.Checked = _SurfaceField.isHidden;
			chkHiddenWizzard.Checked = _SurfaceField.isHiddenFromWizzard;
			chkReadOnlyField.Checked = _SurfaceField.isReadOnly;
			chkUnique.Checked = _SurfaceField.isUnique;
			chkDefaultCurrent.Checked = _SurfaceField.defaultToCurrent;
			txtLength.Value = _SurfaceField.length.ToString();
			txtDisplay.Value = _SurfaceField.surfaceFieldDisplay;
			txtPlaceholder.Value = _SurfaceField.placeholder;
			// A type id missing from ddFieldTypes leaves the current selection in place.
			if(ddFieldTypes.Items.FindByValue(_SurfaceField.surfaceFieldTypeId.ToString()) != null)
				ddFieldTypes.SelectedValue = _SurfaceField.surfaceFieldTypeId.ToString();

			// The parent list is rebound here so that the parentId set on the next lines can find
			// its item.
			BindParentFields();

			// A sequence of 0, the default of a new field, leaves the sequence dropdown as it is.
			if (_SurfaceField.sequence > 0)
				ddSequence.SelectedItem.Text = _SurfaceField.sequence.ToString();

			ddLookupCategory.SelectedValue = _SurfaceField.lookupCategory.ToString();
			
			// An empty relationalObject is skipped, so the module lookup keeps its current
			// selection.
			if (_SurfaceField.relationalObject.ToString().Length > 0 && ddModuleLookup.Items.FindByValue(_SurfaceField.relationalObject.ToString()) != null)
				ddModuleLookup.SelectedValue = _SurfaceField.relationalObject.ToString();

			if (_SurfaceField.parentId > 0)
				ddParentFields.SelectedValue = _SurfaceField.parentId.ToString();

			// relationalSurface holds a surface name, matching the "name" value field bound in
			// BindSurfaceApps. Binding that surface's fields here must come before the
			// relationalFields selection below, or the stored field id would not be found and "0"
			// would be chosen.
			if(ddSurfaceApps.Items.FindByValue(_SurfaceField.relationalSurface) != null)
			{
				ddSurfaceApps.SelectedValue = _SurfaceField.relationalSurface;
				BindSurfaceAppFields(_SurfaceField.relationalSurface);
			}
			else
				ddSurfaceApps.SelectedValue = "0";

			if (ddSurfaceAppFields.Items.FindByValue(_SurfaceField.relationalFields) != null)
				ddSurfaceAppFields.SelectedValue = _SurfaceField.relationalFields;
			else
				ddSurfaceAppFields.SelectedValue = "0";

			// contentId is shared by two field types. For ENTITYGRID it is a content recId chosen
			// in ddContent; for COMPOSITE it is the canvasId bound into ddComposite. A value of 0
			// means nothing is selected in either list.
			if (_SurfaceField.contentId != 0)
			{
				if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.ENTITYGRID)
					ddContent.SelectedValue = _SurfaceField.contentId.ToString();

				if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.COMPOSITE)
					ddComposite.SelectedValue = _SurfaceField.contentId.ToString();

			}

			// The controlled-value box is shown only when the field is controlled.
			// ToggleFieldTypes hides it again unless the type is CHECKBOX.
			chkIsControlled.Checked = _SurfaceField.isControlled;
			if (chkIsControlled.Checked)
				controlledValue.Visible = true;
			else
				controlledValue.Visible = false;
			txtControlledValue.Value = _SurfaceField.controlledValue;

			txtControlText.Value = _SurfaceField.controlText;



			//Actions
			if (ddActionTypes.Items.FindByValue(_SurfaceField.actionType.ToString()) != null)
			{

				// BindActions fills ddActions for the chosen action type, so the action can only
				// be selected after it. The action group is shown only when the stored action type
				// exists in the list.
				ddActionTypes.SelectedValue = _SurfaceField.actionType.ToString();
				BindActions(_SurfaceField.action.ToString());

				actionGroup.Visible = true;
				if (ddActions.Items.FindByValue(_SurfaceField.action.ToString()) != null)
				{
					ddActions.SelectedValue = _SurfaceField.action.ToString();
					// The display text of the chosen action sets which field types
					// BindActionSource offers as sources. VAT takes numbers, Age takes DATETIME or
					// TEXT ids joined with "|", Gender takes text, and Copy takes the same type as
					// the field being edited. Any other action text binds nothing new.
					switch (ddActions.SelectedItem.Text)
					{
						case "VAT":
							BindActionSource(((int)pNums.FieldType.NUMBER).ToString());
							break;
						case "Age":
							BindActionSource(((int)pNums.FieldType.DATETIME).ToString() + "|" + ((int)pNums.FieldType.TEXT).ToString());
							break;
						case "Gender":
							BindActionSource(((int)pNums.FieldType.TEXT).ToString());
							break;
						case "Copy":
							BindActionSource(ddFieldTypes.SelectedValue);
							break;
					}


					// The source group becomes visible once a stored action is found. The stored
					// source is selected only if the rebound list contains it.
					actionSourceGroup.Visible = true;
					if (ddActionSource.Items.FindByValue(_SurfaceField.actionSource.ToString()) != null)
						ddActionSource.SelectedValue = _SurfaceField.actionSource.ToString();
				}


			}


		}
		catch (Exception ex)
		{
			// Errors are logged and the response is sent to /error. The exception is not rethrown,
			// so callers carry on after the redirect is queued.
			exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Reads the modal back into the passed field, in the reverse direction of
	/// PopulateFieldFormValues. It also builds the field's surfaceFieldName, which the insert path
	/// uses for its duplicate check.
	/// </summary>
	private void SaveFieldFormValues(ref oSurfaceField _SurfaceField)
	{
		try
		{
            _SurfaceField.isActive = chkActiveField.Checked;
			_SurfaceField.isFilter = chkFilter.Checked;
			_SurfaceField.isGrid = chkGridActive.Checked;
			_SurfaceField.required = chkRequired.Checked;
			_SurfaceField.isAutoPostback = chkIsAutoPostback.Checked;
			_SurfaceField.isHidden = chkHiddenField.Checked;
			_SurfaceField.isHiddenFromWizzard = chkHiddenWizzard.Checked;
			_SurfaceField.isReadOnly = chkReadOnlyField.Checked;
			_SurfaceField.isUnique = chkUnique.Checked;
			// int.TryParse leaves 0 when the text is empty or not a number, so a blank length,
			// parent or sequence is saved as 0.
			int _length = 0;
			int.TryParse(txtLength.Value, out _length);
			_SurfaceField.length = _length;
			int _parentId = 0;
			int.TryParse(ddParentFields.SelectedValue, out _parentId);
			_SurfaceField.parentId = _parentId;
			int _sequence = 0;
			int.TryParse(ddSequence.SelectedItem.Text, out _sequence);
			_SurfaceField.sequence = _sequence;
			_SurfaceField.surfaceFieldDisplay = txtDisplay.Value;
			_SurfaceField.placeholder = txtPlaceholder.Value;
			int _surfaceFieldTypeId = 0;
			int.TryParse(ddFieldTypes.SelectedValue, out _surfaceFieldTypeId);
			_SurfaceField.surfaceFieldTypeId = _surfaceFieldTypeId;


			// The stored name is built from the parent hierarchy and the display text. Each part
			// goes through utils.stripCharacters and has its spaces removed. HEADER and TAB use
			// the display text alone. GROUP uses the parent text, then the display. All other
			// types use the grandparent display, then the parent text, then the display.
			if (ddFieldTypes.SelectedValue != ((int)pNums.FieldType.HEADER).ToString() &&
			   ddFieldTypes.SelectedValue != ((int)pNums.FieldType.TAB).ToString())
			{
				if (ddFieldTypes.SelectedValue != ((int)pNums.FieldType.GROUP).ToString())
				{

					// Two lookups walk up the tree. The first fetches the selected parent record
					// by recId, and the second fetches that record's own parent. The last
					// grandparent found supplies the first name segment. When there is no
					// grandparent, the segment stays empty. For example, a parent "Address" with
					// no parent of its own and display "Post Code" gives "_Address_PostCode".
					int _parentFieldId = 0;
					string _parentFieldTextCNameCombine = string.Empty;
					//grab the group prefix of the parent field
					if (ddParentFields.SelectedValue != null)
					{
						// int.Parse throws on a value that is not numeric. The catch below then
						// logs, redirects and rethrows.
						_parentFieldId = int.Parse(ddParentFields.SelectedValue);
						foreach (oSurfaceField _childField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", _parentFieldId.ToString(), "", "pal_", false))
						{
							foreach (oSurfaceField _parent in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", _childField.parentId.ToString(), "", "pal_", false))
							{
								_parentFieldTextCNameCombine = _parent.surfaceFieldDisplay;
							}
						}
					}

					_SurfaceField.surfaceFieldName = utils.stripCharacters(_parentFieldTextCNameCombine).Replace(" ", "") + "_" + utils.stripCharacters(ddParentFields.SelectedItem.Text).Replace(" ", "") + "_" + utils.stripCharacters(txtDisplay.Value).Replace(" ", "");

				}
				else
				{
					_SurfaceField.surfaceFieldName = utils.stripCharacters(ddParentFields.SelectedItem.Text).Replace(" ", "") + "_" + utils.stripCharacters(txtDisplay.Value).Replace(" ", "");
				}
			}
			else
			{
				_SurfaceField.surfaceFieldName = utils.stripCharacters(txtDisplay.Value).Replace(" ", "");
			}

			// int.Parse throws here if the category dropdown has no numeric value.
			_SurfaceField.lookupCategory = int.Parse(ddLookupCategory.SelectedValue);

			// Index 0 is skipped, and relationalObject keeps its earlier value when nothing beyond
			// the first item is chosen.
			if (ddModuleLookup.SelectedIndex > 0)
				_SurfaceField.relationalObject = ddModuleLookup.SelectedValue;

			// Only the two grid types keep a related surface; every other type has it cleared.
			// relationalFields is copied for all types, so it is "0" when the placeholder is
			// selected.
			if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.SURFACEGRID || _SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.FOCUSGRID)
				_SurfaceField.relationalSurface = ddSurfaceApps.SelectedValue;
			else
				_SurfaceField.relationalSurface = "";
			_SurfaceField.relationalFields = ddSurfaceAppFields.SelectedValue;

			// ENTITYGRID and COMPOSITE both write contentId, each from its own dropdown. Other
			// types leave the existing contentId unchanged.
			if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.ENTITYGRID)
			{
				int _contentId = 0;
				int.TryParse(ddContent.SelectedValue, out _contentId);
				_SurfaceField.contentId = _contentId;
			}

			// The type-specific flags on this and the following lines are written only for their
			// own type. A field whose type changes keeps its old values for the flags that no
			// longer apply.
			if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.DATETIME)
				_SurfaceField.defaultToCurrent = chkDefaultCurrent.Checked;

			if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.CHECKBOX)
			{
				_SurfaceField.isControlled = chkIsControlled.Checked;
				_SurfaceField.controlledValue = txtControlledValue.Value;
			}

			if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.LABEL || _SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.PARAGRAPH || _SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.CONTROLTEXT)
			{
				_SurfaceField.controlText = txtControlText.Value;
			}

			if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.COMPOSITE)
			{
				int _contentId = 0;
				int.TryParse(ddComposite.SelectedValue, out _contentId);
				_SurfaceField.contentId = _contentId;
			}

			// The action values are overwritten only when their dropdowns hold a non-empty value.
			// Convert.ToInt32 throws on text that is not numeric.
			if (ddActionSource.SelectedValue != null && ddActionSource.SelectedValue != String.Empty)
				_SurfaceField.actionSource = Convert.ToInt32(ddActionSource.SelectedValue);

			if (ddActions.SelectedValue != null && ddActions.SelectedValue != String.Empty)
				_SurfaceField.action = Convert.ToInt32(ddActions.SelectedValue);

			if (ddActionTypes.SelectedValue != null && ddActionTypes.SelectedValue != String.Empty)
				_SurfaceField.actionType = Convert.ToInt32(ddActionTypes.SelectedValue);

		}
		catch (Exception ex)
		{
			// Unlike the other catch blocks, this one rethrows after queuing the redirect. The
			// caller's own catch therefore logs the same error a second time.
			exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
			Response.Redirect("/error", false);
			throw;
		}
	}

	#endregion

	#region Populate Functions / General Functions

	/// <summary>
	/// Makes the modal show only the options that apply to the selected field type. Every group is
	/// first set to a default, then the switch turns groups on or off for the type. Because of that
	/// reset, the method can run again after a type change without leftovers from the previous
	/// type.
	/// </summary>
	private void ToggleFieldTypes()
	{
		try
		{
			lookupGroup.Visible = false;
			moduleLookupGroup.Visible = false;
			validationGroup.Visible = true;
			lengthGroup.Visible = true;
			surfaceApp.Visible = false;
			surfaceAppFields.Visible = false;
			content.Visible = false;
			defaultDateCurrent.Visible = false;
			isControlled.Visible = false;
			controlledValue.Visible = false;
			controlText.Visible = false;
			isAutoPostback.Visible = false;
			parentGroup.Visible = true;
			BindParentFields();
			chkGridActive.Visible = true;
			chkFilter.Visible = true;
			chkHiddenField.Visible = true;
			chkHiddenWizzard.Visible = false;
			chkReadOnlyField.Visible = true;
			placeholderGroup.Visible = false;
			compositeGroup.Visible = false;
			chkUnique.Visible = false;
			actionTypeGroup.Visible = true;
			// Action groups follow the current dropdown state: the action list appears once a type
			// is chosen, and the source list once an action is chosen. HEADER and GROUP hide all
			// three afterwards.
			if (ddActionTypes.SelectedIndex > 0)
			{
				actionGroup.Visible = true;
				if (ddActions.SelectedIndex > 0)
					actionSourceGroup.Visible = true;
			}


			// int.Parse throws if ddFieldTypes has no numeric value. A number with no matching
			// case falls through the switch and keeps the defaults above.
			switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), int.Parse(ddFieldTypes.SelectedValue)))
			{
				case pNums.FieldType.HEADER:
					parentGroup.Visible = false;
					validationGroup.Visible = false;
					lengthGroup.Visible = false;
					chkGridActive.Visible = false;
					chkFilter.Visible = false;
					chkHiddenField.Visible = false;
					chkReadOnlyField.Visible = true;
					chkHiddenWizzard.Visible = true;
					actionTypeGroup.Visible = false;
					actionGroup.Visible = false;
					actionSourceGroup.Visible = false;
					break;
				case pNums.FieldType.GROUP:
					validationGroup.Visible = false;
					lengthGroup.Visible = false;
					chkGridActive.Visible = false;
					chkFilter.Visible = false;
					chkHiddenField.Visible = true;
					chkReadOnlyField.Visible = false;
					actionTypeGroup.Visible = false;
					actionGroup.Visible = false;
					actionSourceGroup.Visible = false;
					break;
				case pNums.FieldType.TEXT:
					isAutoPostback.Visible = true;
					placeholderGroup.Visible = true;
					chkUnique.Visible = true;
					break;
				case pNums.FieldType.CHECKBOX:
					isAutoPostback.Visible = true;
					isControlled.Visible = true;
					// Within the CHECKBOX type, the controlled-value box depends on the checkbox
					// state as well as the type.
					if (chkIsControlled.Checked)
						controlledValue.Visible = true;
					chkUnique.Visible = true;
					break;
				case pNums.FieldType.NUMBER:
					isAutoPostback.Visible = true;
					break;
				case pNums.FieldType.DROPLIST:
					lookupGroup.Visible = true;
					moduleLookupGroup.Visible = true;
					// One lookup group is reused for three list types, and its label text is set
					// for each of them.
					lblLookupCat.Text = "Picklist Category";
					lengthGroup.Visible = false;
					isAutoPostback.Visible = true;
					break;
				case pNums.FieldType.DATETIME:
					isAutoPostback.Visible = true;
					lengthGroup.Visible = false;
					defaultDateCurrent.Visible = true;
					break;
				case pNums.FieldType.PARAGRAPH:
					lengthGroup.Visible = false;
					controlText.Visible = true;
					isAutoPostback.Visible = true;
					break;
				case pNums.FieldType.RADIOLIST:
					isAutoPostback.Visible = true;
					lookupGroup.Visible = true;
					lblLookupCat.Text = "RadioButtonList Category";
					lengthGroup.Visible = false;
					break;
				case pNums.FieldType.LABEL:
					lengthGroup.Visible = false;
					controlText.Visible = true;
					validationGroup.Visible = false;
					break;
				case pNums.FieldType.SURFACEGRID:
					lengthGroup.Visible = false;
					surfaceApp.Visible = true;
					validationGroup.Visible = false;
					break;
				case pNums.FieldType.DEPTREE:
					lengthGroup.Visible = false;
					break;
				case pNums.FieldType.FOCUSGRID:
					lengthGroup.Visible = false;
					surfaceApp.Visible = true;
					surfaceAppFields.Visible = true;
					validationGroup.Visible = false;
					break;
				case pNums.FieldType.ENTITYGRID:
					content.Visible = true;
					lengthGroup.Visible = false;
					validationGroup.Visible = false;
					break;
				case pNums.FieldType.SPACER:
					lengthGroup.Visible = false;
					break;
				case pNums.FieldType.ADHOC:
					isAutoPostback.Visible = false;
					placeholderGroup.Visible = true;
					break;
				case pNums.FieldType.UPLOAD:
					lengthGroup.Visible = false;
					break;
				case pNums.FieldType.MEDIAMAKER:
					lengthGroup.Visible = false;
					break;
				case pNums.FieldType.CONTROLTEXT:
					lengthGroup.Visible = false;
					controlText.Visible = true;
					break;
				case pNums.FieldType.COMPOSITE:
					lengthGroup.Visible = false;
					compositeGroup.Visible = true;
					break;
				case pNums.FieldType.CHECKLIST:
					isAutoPostback.Visible = true;
					lookupGroup.Visible = true;
					lblLookupCat.Text = "CheckboxList Category";
					lengthGroup.Visible = false;
					break;
				case pNums.FieldType.HTML:
					lengthGroup.Visible = false;
					break;
			}
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Binds active surfaces with the display text "surface" and the value "name". Field settings
	/// store surface names, and the save handler compares them with the current surface's name. The
	/// "0" placeholder is added to both the surface list and the surface field list.
	/// </summary>
	private void BindSurfaceApps()
	{
		try
		{
			ArrayList alSurfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "isActive", "1", "surface", "pal_", false);

			ddSurfaceApps.DataSource = alSurfaces;
			ddSurfaceApps.DataTextField = "surface";
			ddSurfaceApps.DataValueField = "name";
			ddSurfaceApps.DataBind();
			ddSurfaceApps.Items.Insert(0, new ListItem("Select Surface", "0"));

			ddSurfaceAppFields.Items.Insert(0, new ListItem("Select Surface Field", "0"));
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Finds surfaces by name and binds the active fields of each match, keyed by recId. Column
	/// names and their values are passed as parallel comma-separated lists ("surfaceId,isActive"
	/// and "&lt;recId&gt;,1"). DataBind replaces the items, so when several surfaces match, the
	/// last one wins. The "0" placeholder inserted afterwards is what the FOCUSGRID check looks
	/// for.
	/// </summary>
	private void BindSurfaceAppFields(string surfaceName)
	{
		try
		{
			//obtain surfaceId from the surface item
			foreach (oSurface _Surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", surfaceName, "", "pal_", false))
			{
				ArrayList alSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _Surface.recId + ",1", "", "pal_", false);

				ddSurfaceAppFields.DataSource = alSurfaceFields;
				ddSurfaceAppFields.DataTextField = "surfaceFieldDisplay";
				ddSurfaceAppFields.DataValueField = "recId";
				ddSurfaceAppFields.DataBind();
			}
			ddSurfaceAppFields.Items.Insert(0, new ListItem("Select Surface Field", "0"));
		}
		catch (Exception ex)
		{
			exception.HandleException("canvas:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Active content items are listed by title and keyed by recId, with "0" meaning no content
	/// chosen.
	/// </summary>
	private void BindContent()
	{
		try
		{
			ArrayList alContent = xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "isActive", "1", "title", "pal_", false);

			ddContent.DataSource = alContent;
			ddContent.DataTextField = "title";
			ddContent.DataValueField = "recId";
			ddContent.DataBind();
			ddContent.Items.Insert(0, new ListItem("Select Content", "0"));
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Composites are keyed by canvasId rather than recId, so a COMPOSITE field's contentId holds a
	/// canvas id.
	/// </summary>
	private void BindComposite()
	{
		try
		{
			// Empty criteria columns and values apply no filter, so every composite is listed.
			ArrayList alComposite = xData.GetTypedByCriteriaSpecific("recId", typeof(oComposite), "", "", "composite", "pal_", false);

			ddComposite.DataSource = alComposite;
			ddComposite.DataTextField = "composite";
			ddComposite.DataValueField = "canvasId";
			ddComposite.DataBind();
			ddComposite.Items.Insert(0, new ListItem("Select Composite", "0"));
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
			Response.Redirect("/error", false);
		}
	}
	#endregion

	#region Button Click Events

	protected void btnSavePositions_Click(object sender, EventArgs e)
    {
        try
        {
            SaveFieldPositions();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Returns to the page named by the routed "canvas-title" value. Session["Inline"] is set to 1
    /// before the redirect.
    /// </summary>
    protected void btnCloseField_Click(object sender, EventArgs e)
    {
        try
        {
			string _canvasTitle = handler.GetRoutedData("canvas-title");

			Session["Inline"] = 1;
			Response.Redirect("/pages/" + _canvasTitle, false);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebinds the lookup categories and refreshes the fields update panel, so new picklist data
    /// appears without a full postback.
    /// </summary>
    protected void btnClosePicklist_Click(object sender, EventArgs e)
    {
        try
        {
            BindLookupCategories();
            upSurfaceFields.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// After the categories change, the category list and the lookups control are refreshed. The
    /// picklist modal is then reopened, because the partial update would otherwise leave it closed.
    /// </summary>
    protected void btnCloseCategory_Click(object sender, EventArgs e)
    {
        try
        {
            BindLookupCategories();
            surfaceLookups1.ReloadControl();
            upSurfaceFields.Update();
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModal", "$('#modLoookups').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }

    }

    protected void btnManagePicklists_Click(object sender, EventArgs e)
    {
        try
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModal", "$('#modLoookups').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnLookCat_Click(object sender, EventArgs e)
    {
        try
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myCatModal", "$('#modLookupCategories').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Session["surface"] is set before surfaceGrids1 reloads and the grid options modal opens.
    /// Nothing happens when there is no current surface.
    /// </summary>
    protected void btnGrid_Click(object sender, EventArgs e)
    {
        try
        {
            if (SurfaceApp != null)
            {
                Session["surface"] = SurfaceApp;
                surfaceGrids1.ReloadControl();
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myGridOptionsModal", "$('#modGridOptions').modal();", true);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCloseGridOptions_Click(object sender, EventArgs e)
    {
        try
        {
            upSurfaceFields.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the modal for a new field. Session["surfaceFieldId"] is set to 0 and the stored field
    /// is cleared, so the next save takes the insert path. A fresh oSurfaceField fills the form
    /// with its defaults.
    /// </summary>
    protected void btnNewField_Click(object sender, EventArgs e)
    {
        oSurface _SurfaceApp = new oSurface();

        try
        {
            if (SurfaceApp != null)
            {
                Session["surfaceFieldId"] = 0;
                utils.disposeSession("surfaceField");

                oSurfaceField _SurfaceField = new oSurfaceField();
                PopulateFieldFormValues(ref _SurfaceField);
                upSurfaceFields.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myNewField", "$('#modField').modal();", true);

            }
            else
            {
                Response.Redirect("/home", false);
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Adds a field inside a group from the group's link button. The link ID minus "lnkInAd" is the
    /// group's surfaceFieldName. The first field with that name on this surface becomes the parent
    /// of a new TEXT field. The stored field is cleared, so the save inserts.
    /// </summary>
    protected void btnNewGroupField_Click(object sender, EventArgs e)
    {
        oSurface _SurfaceApp = new oSurface();
        ArrayList alSurface = new ArrayList();
        try
        {
            if (sender.GetType() == typeof(LinkButton) && SurfaceApp != null)
            {
                string _PrefixName = ((LinkButton)sender).ID.Replace("lnkInAd", "");
                int _surfaceId = SurfaceApp.recId;
                // When the surface id is 0 or the stripped name is empty, the handler does
                // nothing.
                if (_surfaceId > 0 && _PrefixName != string.Empty)
                {

                    alSurface = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", (_surfaceId + "," + _PrefixName), "", "pal_", false);

                    //set the parents group name to the next textboxes
                    foreach (oSurfaceField _SurfaceField in alSurface)
                    {

                        Session["surfaceFieldId"] = 0;
                        utils.disposeSession("surfaceField");

                        oSurfaceField _NewSurfaceField = new oSurfaceField();
                        _NewSurfaceField.surfaceFieldTypeId = (int)pNums.FieldType.TEXT;
                        _NewSurfaceField.parentId = _SurfaceField.recId;

                        PopulateFieldFormValues(ref _NewSurfaceField);
                        upSurfaceFields.Update();
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myNewField", "$('#modField').modal();", true);
                        break;
                    }

                    // ToggleFieldTypes runs after the form is filled, so the visible groups match
                    // the TEXT type just set.
                    ToggleFieldTypes();

                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myEditField", "$('#modField').modal();", true);

                }

            }
            // A missing current surface sends the user to /home instead.
            if (SurfaceApp == null)
            {
                Response.Redirect("/home", false);
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Saves the modal's field, updating when a field is stored in the session and inserting when
    /// none is. Both paths reject three cases in the same order before writing. A SURFACEGRID may
    /// not point at its own surface. A FOCUSGRID needs a related field other than the "0"
    /// placeholder. A FOCUSGRID may not point at its own surface. Each rejection only shows a
    /// message in pnlResultSurfaceField.
    /// </summary>
    protected void btnSaveSurfaceField_Click(object sender, EventArgs e)
    {
        oSurfaceField _SurfaceField = new oSurfaceField();
        oSurface _SurfaceApp = new oSurface();
        try
        {
            if (SurfaceApp != null)
            {
                _SurfaceApp = SurfaceApp;
                if (utils.verifySession("surfaceField"))
                {

                    _SurfaceField = (oSurfaceField)Session["surfaceField"];
                    // The stored session object is changed in place. If the write fails, the
                    // session already holds the edited values.
                    SaveFieldFormValues(ref _SurfaceField);
					if(_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.SURFACEGRID &&  _SurfaceField.relationalSurface == _SurfaceApp.name)
					{
						pnlResultSurfaceField.Visible = true;
						lblResultSurfaceField.Text = "The surface app " + _SurfaceApp.name + " cannot be added as a grid field to the surface app " + _SurfaceField.relationalSurface + ".";
					}
					else if(_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.FOCUSGRID && _SurfaceField.relationalFields == "0")
					{
						pnlResultSurfaceField.Visible = true;
						lblResultSurfaceField.Text = "Please select a Surface Field.";
                    }
                    else if(_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.FOCUSGRID && _SurfaceField.relationalSurface == _SurfaceApp.name)
                    {
                        pnlResultSurfaceField.Visible = true;
                        lblResultSurfaceField.Text = "A surface field cannot relate to a field on the same surface app.";
                    }
                    else if (xData.UpdateTyped("recId", _SurfaceField.recId.ToString(), typeof(oSurfaceField), _SurfaceField, "pal_", false))
					{

						// After a successful write, the surface is rebuilt and an empty item form
						// for this surface is shown, in a modal when the surface is modal. The
						// update panel is then refreshed so the page shows the changed field.
						BuildControl(_SurfaceApp);

						oSurfaceItem _SurfaceItem = new oSurfaceItem();
						_SurfaceItem.surfaceId = SurfaceApp.recId;
						PopulateSurfaceForm(_SurfaceItem, false);
						TogglePanels("pnlSurfaceForm");
						if (SurfaceApp.isModal)
							ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm').modal();", true);

						upSurface.Update();

						Session["surfaceFieldId"] = _SurfaceField.recId;
						Session["surfaceField"] = _SurfaceField;
						pnlResultSurfaceField.Visible = true;
						lblResultSurfaceField.Text = "your changes were updated successfully.";
					}

				}
                else
                {
                    // On the insert path, the values are read into a new object. The
                    // surfaceFieldName derived there must be unique within the surface, so two
                    // fields with the same display text under the same parent chain are refused.
                    SaveFieldFormValues(ref _SurfaceField);

                    //make sure the surfaceName doesn't exist...
                    if (!xData.VerifyExists("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", (_SurfaceApp.recId + "," + _SurfaceField.surfaceFieldName), "", "pal_", false))
                    {

						if(_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.SURFACEGRID &&  _SurfaceField.relationalSurface == _SurfaceApp.name)
						{
							pnlResultSurfaceField.Visible = true;
							lblResultSurfaceField.Text = "The surface app " + _SurfaceApp.name + " cannot be added as a grid field to the surface app " + _SurfaceField.relationalSurface + ".";
						}
						else if(_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.FOCUSGRID && _SurfaceField.relationalFields == "0")
						{
							pnlResultSurfaceField.Visible = true;
							lblResultSurfaceField.Text = "Please select a Surface Field.";
						}
                        else if(_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.FOCUSGRID && _SurfaceField.relationalSurface == _SurfaceApp.name)
                        {
                            pnlResultSurfaceField.Visible = true;
                            lblResultSurfaceField.Text = "A surface field cannot relate to a field on the same surface app.";
                        }
                        else
						{
   

							_SurfaceField.surfaceId = _SurfaceApp.recId;
							// SaveTyped returns the new recId; a value of 0 or less is treated as
							// failure and shows no message.
							_SurfaceField.recId = xData.SaveTyped("recId", typeof(oSurfaceField), _SurfaceField, "pal_", false);

							if (_SurfaceField.recId > 0)
							{

								BuildControl(_SurfaceApp);

								oSurfaceItem _SurfaceItem = new oSurfaceItem();
								_SurfaceItem.surfaceId = SurfaceApp.recId;
								PopulateSurfaceForm(_SurfaceItem, false);
								TogglePanels("pnlSurfaceForm");
								if (SurfaceApp.isModal)
									ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm').modal();", true);

								upSurface.Update();

								// Storing the new record in the session means a second save of the
								// same modal updates it instead of inserting a duplicate.
								Session["surfaceFieldId"] = _SurfaceField.recId;
								Session["surfaceField"] = _SurfaceField;
								pnlResultSurfaceField.Visible = true;
								lblResultSurfaceField.Text = "your surface field was created successfully.";
							}
						}
					}
                    else
                    {
                        pnlResultSurfaceField.Visible = true;
                        lblResultSurfaceField.Text = "A surface field with this name already exists on this surface app.";
                    }

                }

            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Opens the modal for an existing field. The link ID minus "lnkInEd" is the field's
    /// surfaceFieldName on the current surface. Only the first match is loaded. That record and its
    /// recId are stored in the session, which puts the next save on the update path.
    /// </summary>
    protected void lnkEditField_Click(object sender, EventArgs e)
    {
        oSurfaceField _SurfaceField = new oSurfaceField();
        ArrayList alSurface = new ArrayList();
        try
        {

            if (sender.GetType() == typeof(LinkButton) && SurfaceApp != null)
            {
                string _FieldName = ((LinkButton)sender).ID.Replace("lnkInEd", "");
                int _surfaceId = SurfaceApp.recId;
                if (_surfaceId > 0 && _FieldName != string.Empty)
                {

                    alSurface = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", (_surfaceId + "," + _FieldName), "", "pal_", false);

                    foreach (oSurfaceField _sf in alSurface)
                    {

                        Session["surfaceFieldId"] = _sf.recId;

                        _SurfaceField = _sf;

                        PopulateFieldFormValues(ref _SurfaceField);
                        Session["surfaceField"] = _SurfaceField;
                        upSurfaceFields.Update();
                        break;
                    }

                    // ToggleFieldTypes runs after the values are loaded, so the visible option
                    // groups follow the loaded field's type. The modal script targets only the
                    // first #modField element.
                    ToggleFieldTypes();

                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myEditField", "$('#modField:first').modal();", true);

                }

            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }


	#endregion


}
