<%@ Control Language="C#" AutoEventWireup="true" %>
<%@ Import Namespace="System.Collections" %>
<%@ Import Namespace="System.Reflection" %>
<%@ Import Namespace="framework_business" %>
<%@ Import Namespace="framework_library" %>
<script runat="server">
    // The "Manage Event Types..." list of controls/module/calendarEvent.ascx (found there as
    // ucEventType): lists the calendar's event types (oCalendarEventType) and adds or edits one.

    /// <summary>The event type being edited; 0 while a new one is entered.</summary>
    private int EventTypeId
    {
        get { return ViewState["eventTypeId"] != null ? (int)ViewState["eventTypeId"] : 0; }
        set { ViewState["eventTypeId"] = value; }
    }

    /// <summary>Shows the list afresh; called each time the manage window opens.</summary>
    public void ReloadControl()
    {
        try
        {
            BindGrid();
            TogglePanels(false);
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEventType:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    private void BindGrid()
    {
        rptEventTypes.DataSource = xData.GetTypedCollection("recId", typeof(oCalendarEventType), "name", "pal_", false);
        rptEventTypes.DataBind();
    }

    private void TogglePanels(bool showForm)
    {
        pnlEventTypeForm.Visible = showForm;
        pnlEventTypeGrid.Visible = !showForm;
        pnlEventTypeResult.Visible = false;
    }

    private void ShowResult(string message)
    {
        lblEventTypeResult.Text = message;
        pnlEventTypeResult.Visible = true;
    }

    protected void btnNewEventType_Click(object sender, EventArgs e)
    {
        EventTypeId = 0;
        txtEventTypeName.Text = string.Empty;
        txtEventTypeColour.Text = "#3a87ad";
        chkEventTypeActive.Checked = true;
        TogglePanels(true);
    }

    protected void lnkEditEventType_Click(object sender, EventArgs e)
    {
        try
        {
            int recId = int.Parse(((LinkButton)sender).CommandArgument);
            foreach (oCalendarEventType eventType in xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEventType), "recId", recId.ToString(), "", "pal_", false))
            {
                EventTypeId = eventType.recId;
                txtEventTypeName.Text = eventType.name;
                txtEventTypeColour.Text = eventType.colour;
                chkEventTypeActive.Checked = eventType.isActive;
                TogglePanels(true);
                break;
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEventType:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSaveEventType_Click(object sender, EventArgs e)
    {
        try
        {
            oCalendarEventType eventType = new oCalendarEventType();
            eventType.name = txtEventTypeName.Text.Trim();
            eventType.colour = txtEventTypeColour.Text.Trim();
            eventType.isActive = chkEventTypeActive.Checked;
            if (EventTypeId > 0)
            {
                eventType.recId = EventTypeId;
                if (xData.UpdateTyped("recId", eventType.recId.ToString(), typeof(oCalendarEventType), eventType, "pal_", false))
                {
                    BindGrid();
                    TogglePanels(false);
                    ShowResult("your changes were updated successfully.");
                }
            }
            else if (xData.VerifyExists("recId", typeof(oCalendarEventType), "name", eventType.name, "", "pal_", false))
                ShowResult("an event type with this name already exists.");
            else
            {
                eventType.recId = xData.SaveTyped("recId", typeof(oCalendarEventType), eventType, "pal_", false);
                if (eventType.recId > 0)
                {
                    BindGrid();
                    TogglePanels(false);
                    ShowResult("your event type was created successfully.");
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEventType:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCancelEventType_Click(object sender, EventArgs e)
    {
        TogglePanels(false);
    }
</script>
<div class="calendar-event-type">
    <h4>Event types</h4>
    <asp:Panel ID="pnlEventTypeResult" runat="server" Visible="false" CssClass="alert alert-info">
        <asp:Label ID="lblEventTypeResult" runat="server" />
    </asp:Panel>
    <asp:Panel ID="pnlEventTypeGrid" runat="server">
        <asp:LinkButton ID="btnNewEventType" runat="server" CssClass="btn btn-default" Text="New event type" CausesValidation="false" OnClick="btnNewEventType_Click" />
        <table class="table">
            <thead>
                <tr><th>Event type</th><th>Colour</th><th>Active</th><th></th></tr>
            </thead>
            <tbody>
                <asp:Repeater ID="rptEventTypes" runat="server">
                    <ItemTemplate>
                        <tr>
                            <td><%# Eval("name") %></td>
                            <td><span style='display:inline-block;width:1.5em;background-color:<%# Eval("colour") %>'>&nbsp;</span> <%# Eval("colour") %></td>
                            <td><%# (bool)Eval("isActive") ? "Yes" : "No" %></td>
                            <td><asp:LinkButton ID="lnkEditEventType" runat="server" Text="edit" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkEditEventType_Click" /></td>
                        </tr>
                    </ItemTemplate>
                </asp:Repeater>
            </tbody>
        </table>
    </asp:Panel>
    <asp:Panel ID="pnlEventTypeForm" runat="server" Visible="false">
        <div class="form-group">
            <label>Event type</label>
            <asp:TextBox ID="txtEventTypeName" runat="server" CssClass="form-control" MaxLength="100" />
            <asp:RequiredFieldValidator ID="rfvEventTypeName" runat="server" ControlToValidate="txtEventTypeName" ValidationGroup="calendarEventType"
                ErrorMessage="Enter the event type's name." Display="Dynamic" CssClass="text-danger" />
        </div>
        <div class="form-group">
            <label>Colour</label>
            <asp:TextBox ID="txtEventTypeColour" runat="server" CssClass="form-control" MaxLength="7" placeholder="#3a87ad" />
            <asp:RegularExpressionValidator ID="revEventTypeColour" runat="server" ControlToValidate="txtEventTypeColour" ValidationGroup="calendarEventType"
                ValidationExpression="^#[0-9a-fA-F]{6}$" ErrorMessage="Write the colour as #rrggbb." Display="Dynamic" CssClass="text-danger" />
        </div>
        <div class="checkbox">
            <asp:CheckBox ID="chkEventTypeActive" runat="server" Text="Active" />
        </div>
        <asp:Button ID="btnSaveEventType" runat="server" CssClass="btn btn-primary" Text="Save" ValidationGroup="calendarEventType" OnClick="btnSaveEventType_Click" />
        <asp:Button ID="btnCancelEventType" runat="server" CssClass="btn btn-default" Text="Back to the list" CausesValidation="false" OnClick="btnCancelEventType_Click" />
    </asp:Panel>
</div>
