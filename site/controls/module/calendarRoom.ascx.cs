/*
 * Manages calendar locations (rooms) through a repeater grid and an edit form holding name, active
 * flag, sequence and linked event types. The room being edited is kept in Session["Room"]. When it
 * is present, Save updates that record; when it is absent, Save inserts a new room after checking
 * that the name is unique. New and Cancel clear the session, and Edit fills both the form and the
 * session. Deletion is refused while any calendar event references the room, and every handler
 * logs its exceptions and redirects to an error page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;
using System.Collections;
using System.Data.SqlClient;
using System.Reflection;

public partial class controls_module_calendarRoom : System.Web.UI.UserControl
{
	/// <summary>
	/// Lets a host page repeat the first-load binding that Page_Load does, along with the same
	/// startup script.
	/// </summary>
	public void ReloadControl()
	{
		BindGrid();
		BindSequence();
		BindEventTypes();
		// The typeof guard keeps pages that do not define setLoadOptions from raising a script
		// error.
		ScriptManager.RegisterStartupScript(Page, Page.GetType(), "setLoadOptions", "if(typeof(setLoadOptions) == \"function\"){window.onload = setLoadOptions()};", true);
	}

	private void BindGrid()
	{
		try
		{
			// Rooms are sorted by sequence descending, so higher sequence values are listed first.
			ArrayList _calendarRoom = (ArrayList)xData.GetTypedCollection("recId", typeof(oCalendarRoom), "sequence DESC", "pal_", false);
			rptCalendarRoom.DataSource = _calendarRoom;
			rptCalendarRoom.DataBind();
		}
		catch (Exception ex)
		{
			exception.HandleException("CalendarRoom:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
			// Passing false means the redirect does not end the response, so no
			// ThreadAbortException is raised and the page lifecycle continues.
			Response.Redirect("Error.aspx", false);
		}
	}

	private void BindSequence()
	{
		try
		{
			int i = 0;
			// Adds items with values 0 to 19, appending to whatever items already exist.
			while (i < 20)
			{
				ddSequence.Items.Add(new ListItem(i.ToString(), i.ToString()));
				i++;
			}
		}
		catch (Exception err)
		{
			exception.HandleException("CalendarRoom:", MethodBase.GetCurrentMethod().Name, err.Message, 0);
			Response.Redirect("/error", false);
		}
	}

	private void BindEventTypes()
	{
		try
		{

			// Only event types with isActive "1" are bound, sorted by name; each item's value is
			// the recId, which is what calendarEventTypes stores.
			ArrayList _eventTypes = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEventType), "isActive", "1", "name", "pal_", false);
			lstEventTypes.DataSource = _eventTypes;
			lstEventTypes.DataTextField = "name";
			lstEventTypes.DataValueField = "recId";
			lstEventTypes.DataBind();
		}
		catch (Exception err)
		{
			exception.HandleException("canvas:", MethodBase.GetCurrentMethod().Name, err.Message, 0);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Any other panel name leaves the two views as they are, but both result panels are hidden in
	/// every case, so old messages disappear on each switch.
	/// </summary>
	private void TogglePanels(string panelName)
	{
		switch (panelName)
		{
			case "pnlForm":
				pnlForm.Visible = true;
				pnlGrid.Visible = false;
				lblHeading.Visible = true;
				break;
			case "pnlGrid":
				pnlForm.Visible = false;
				pnlGrid.Visible = true;
				lblHeading.Visible = false;
				break;
		}
		pnlResult.Visible = false;
		pnlGridResult.Visible = false;
	}

	private void PopulateFormValues(oCalendarRoom _room)
	{
		try
		{
			txtRoom.Text = _room.name;
			chkActive.Checked = _room.isActive;
			//populate events
			lstEventTypes.ClearSelection();
			// calendarEventTypes holds comma-separated event type recIds. For example, "3,7"
			// selects the items valued 3 and 7, and ids with no matching list item are ignored.
			if (_room.calendarEventTypes != string.Empty)
			{
				string[] _events = _room.calendarEventTypes.Split(char.Parse(","));
				foreach (string _event in _events)
				{
					foreach (ListItem _li in lstEventTypes.Items)
					{
						if (_li.Value == _event)
						{
							_li.Selected = true;
							break;
						}
					}
				}
			}

			//populate sequence
			ddSequence.ClearSelection();
			// A sequence outside 0 to 19 has no matching item, so the selection stays cleared.
			if (ddSequence.Items.FindByValue(_room.sequence.ToString()) != null)
				ddSequence.Items.FindByValue(_room.sequence.ToString()).Selected = true;
		}
		catch (Exception err)
		{
			exception.HandleException("CalendarRoom:", MethodBase.GetCurrentMethod().Name, err.Message, Session["admin"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Copies the form back into the room. Event types are rebuilt from scratch: selecting 3 and 7
	/// gives "3,7", and selecting none gives an empty string.
	/// </summary>
	private void SaveFormValues(ref oCalendarRoom _room)
	{
		try
		{
			_room.name = txtRoom.Text;
			_room.isActive = chkActive.Checked;
			_room.sequence = int.Parse(ddSequence.SelectedItem.Value);

			//get event types

			_room.calendarEventTypes = string.Empty;
			foreach (ListItem _item in lstEventTypes.Items)
			{
				if (_item.Selected)
				{
					// The first selected item starts the string without a leading comma.
					if (_room.calendarEventTypes == string.Empty)
						_room.calendarEventTypes = _item.Value.ToString();
					else
						_room.calendarEventTypes += "," + _item.Value;
				}
			}
		}
		catch (Exception err)
		{
			exception.HandleException("CalendarRoom:", MethodBase.GetCurrentMethod().Name, err.Message,  Session["admin"]);
			Response.Redirect("/error", false);
		}
	}

	#region events

	protected void Page_Load(object sender, EventArgs e)
	{
		try
		{
			// Binding only on the first load avoids appending a second set of sequence items and
			// overwriting posted selections.
			if (!Page.IsPostBack)
			{
				//fill grid and reset form
				BindGrid();
				BindSequence();
				BindEventTypes();
			}
			// This runs on postbacks too, so the client options script is set up after every
			// request.
			ScriptManager.RegisterStartupScript(Page, Page.GetType(), "setLoadOptions", "if(typeof(setLoadOptions) == \"function\"){window.onload = setLoadOptions()};", true);
		}
		catch (Exception err)
		{
			exception.HandleException("CalendarRoom:", MethodBase.GetCurrentMethod().Name, err.Message,  Session["admin"]);
			Response.Redirect("/error", false);
		}
	}

	protected void btnNewRoom_Click(object sender, EventArgs e)
	{
		try
		{
			// With Session["Room"] cleared, the next Save inserts a new room instead of updating
			// one.
			utils.disposeSession("Room");
			oCalendarRoom _room = new oCalendarRoom();
			// A new oCalendarRoom resets the form to that object's default values.
			PopulateFormValues(_room);
			TogglePanels("pnlForm");
		}
		catch (Exception err)
		{
			exception.HandleException("CalendarRoom:", MethodBase.GetCurrentMethod().Name, err.Message,  Session["admin"]);
			Response.Redirect("/error", false);
		}
	}

	protected void lnkEdit_Click(object sender, EventArgs e)
	{
		try
		{
			oCalendarRoom _room = new oCalendarRoom();
			ArrayList _rooms = new ArrayList();
			// Only a LinkButton sender carries the room recId in its CommandArgument.
			if (sender.GetType() == typeof(LinkButton))
			{
				int _recId = int.Parse(((LinkButton)sender).CommandArgument);
				if (_recId > 0)
				{
					// Only the first match is used and stored in the session, so Save updates it.
					// If nothing matches, the form still opens but the session is left as it was.
					_rooms = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarRoom), "recId", _recId.ToString(), "", "pal_", false);
					foreach (oCalendarRoom _r in _rooms)
					{
						_room = _r;
						PopulateFormValues(_room);
						Session["Room"] = _room;
						break;
					}
					TogglePanels("pnlForm");
				}
			}
		}
		catch (Exception err)
		{
			exception.HandleException("CalendarRoom:", MethodBase.GetCurrentMethod().Name, err.Message,  Session["admin"]);
			Response.Redirect("/error", false);
		}
	}

	protected void lnkRemove_Click(object sender, EventArgs e)
	{
		try
		{
			if (sender.GetType() == typeof(LinkButton))
			{
				int _recId = int.Parse(((LinkButton)sender).CommandArgument);

				//check to see if any events are linked to this location, and if so - disable deleting
				ArrayList _events = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEvent), "calendarRoomId", _recId.ToString(), "", "pal_", false);
				// A room referenced by any event is kept, and the message is shown on the grid.
				if ((_events != null) && (_events.Count > 0))
				{
					pnlGridResult.Visible = true;
					lblGridResult.Text = "the selected Location has Events linked to it and cannot be deleted.";
					return;
				}


				// The grid is rebound and the confirmation shown only when the delete reports
				// success.
				if (xData.DeleteTyped("recId", _recId.ToString(), typeof(oCalendarRoom), "pal_", false))
				{
					BindGrid();
					pnlResult.Visible = true;
					lblResult.Text = "the selected Location was deleted successfully.";
				}
			}
		}
		catch (Exception err)
		{
			exception.HandleException("CalendarRoom:", MethodBase.GetCurrentMethod().Name, err.Message,  Session["admin"]);
			Response.Redirect("/error", false);
		}
	}

	protected void btnSave_Click(object sender, EventArgs e)
	{
		try
		{
			oCalendarRoom _room = new oCalendarRoom();
			// Whether a room is in the session decides between updating and inserting.
			if (utils.verifySession("Room"))
			{
				_room = ((oCalendarRoom)Session["Room"]); //retrieve session
				SaveFormValues(ref _room);
				// The update is keyed by the recId of the session copy, and the session is
				// refreshed only after the update succeeds.
				bool _updated = xData.UpdateTyped("recId", _room.recId.ToString(), typeof(oCalendarRoom), _room, "pal_", false);
				if (_updated) {
					Session["Room"] = _room;  // Update the session.
					BindGrid(); 
					pnlResult.Visible = true;
					lblResult.Text = "your changes were updated successfully.";
				}
			}
			else
			{
				// The name check applies only to new rooms; renaming during an edit skips it.
				if (!xData.VerifyExists("recId", typeof(oCalendarRoom), "name", txtRoom.Text, "", "pal_", false))
				{
					SaveFormValues(ref _room);
					// The return value becomes the new recId, and a positive value is treated as
					// success. Storing the room in the session makes later saves update it rather
					// than insert again.
					_room.recId = xData.SaveTyped("recId", typeof(oCalendarRoom), _room, "pal_", false);
					if (_room.recId > 0)
					{
						Session["Room"] = _room;  // Update the session.
						BindGrid();
						pnlResult.Visible = true;
						lblResult.Text = "your Location was created successfully.";
					}
				}
				else
				{
					pnlResult.Visible = true;
					lblResult.Text = "A Location with this name already exists on the system";
				}
			}
		}
		catch (Exception err)
		{
			exception.HandleException("CalendarRoom:", MethodBase.GetCurrentMethod().Name, err.Message,  Session["admin"]);
			Response.Redirect("/error", false);
		}
	}

	protected void btnCancel_Click(object sender, EventArgs e)
	{
		try
		{
			// Discards the room under edit, so a later Save starts a new insert.
			utils.disposeSession("Room");
			BindGrid();
			TogglePanels("pnlGrid");
		}
		catch (Exception err)
		{
			exception.HandleException("CalendarRoom:", MethodBase.GetCurrentMethod().Name, err.Message,  Session["admin"]);
			Response.Redirect("/error", false);
		}
	}
	#endregion
}
