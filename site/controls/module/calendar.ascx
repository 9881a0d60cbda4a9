<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_calendar" %>
<%@ Register Src="~/controls/module/calendarEvent.ascx" TagPrefix="uc" TagName="calendarEvent" %>
<div class="calendar">
    <div id="divLabel" runat="server" visible="false">
        <h3>Calendar</h3>
    </div>
    <div id="divNew" runat="server" class="form-inline">
        <label>Calendar</label>
        <asp:DropDownList ID="ddCalendar" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddCalendar_SelectedIndexChanged" />
        <asp:LinkButton ID="btnNew" runat="server" CssClass="btn btn-default" Text="New calendar" CausesValidation="false" OnClick="btnNew_Click" />
        <asp:LinkButton ID="btnEditCalendar" runat="server" CssClass="btn btn-default" Text="Edit calendar" CausesValidation="false" OnClick="btnEditCalendar_Click" />
        <asp:LinkButton ID="btnRemoveCalendar" runat="server" CssClass="btn btn-default" Text="Remove calendar" CausesValidation="false" OnClick="btnRemoveCalendar_Click"
            OnClientClick="return confirm('Remove the selected calendar?');" />
    </div>
    <div id="divFilter" runat="server" class="calendar-filter">
        <div>
            <strong>Event types</strong>
            <asp:CheckBoxList ID="lstEventTypes" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="lstEventTypes_SelectedIndexChanged" />
        </div>
        <div>
            <strong>Locations</strong>
            <asp:CheckBoxList ID="lstRooms" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="lstRooms_SelectedIndexChanged" />
        </div>
    </div>
    <asp:Panel ID="pnlCalendar" runat="server">
        <telerik:RadScheduler ID="radCalendar" runat="server" SelectedView="MonthView"
            DataKeyField="recId" DataSubjectField="subject" DataStartField="start" DataEndField="end"
            DataRecurrenceField="recurrenceRule" DataRecurrenceParentKeyField="recurrenceParentId"
            OnFormCreating="radCalendar_FormCreating" OnFormCreated="radCalendar_FormCreated"
            OnAppointmentInsert="radCalendar_AppointmentInsert" OnAppointmentUpdate="radCalendar_AppointmentUpdate"
            OnAppointmentDelete="radCalendar_AppointmentDelete" OnOccurrenceDelete="radCalendar_OccurrenceDelete"
            OnAppointmentDataBound="radCalendar_AppointmentDataBound" OnTimeSlotCreated="radCalendar_TimeSlotCreated"
            OnNavigationComplete="radCalendar_NavigationComplete">
            <AdvancedEditTemplate>
                <uc:calendarEvent ID="ucUpdateEvent" runat="server" />
            </AdvancedEditTemplate>
            <AdvancedInsertTemplate>
                <uc:calendarEvent ID="ucInsertEvent" runat="server" />
            </AdvancedInsertTemplate>
        </telerik:RadScheduler>
    </asp:Panel>
    <asp:Panel ID="pnlCalendarForm" runat="server" Visible="false" CssClass="form-horizontal">
        <asp:Label ID="lblCalendarResult" runat="server" Visible="false" CssClass="alert alert-info" />
        <asp:ValidationSummary ID="vsCalendar" runat="server" ValidationGroup="calendar" CssClass="text-danger" />
        <div class="form-group">
            <label>Name</label>
            <asp:TextBox ID="txtCalendarName" runat="server" CssClass="form-control" MaxLength="100" />
            <asp:RequiredFieldValidator ID="rfvCalendarName" runat="server" ControlToValidate="txtCalendarName" ValidationGroup="calendar"
                ErrorMessage="Enter the calendar's name." Text="*" Display="Dynamic" />
        </div>
        <div class="form-group">
            <label>Description</label>
            <asp:TextBox ID="txtCalendarDescription" runat="server" CssClass="form-control" />
        </div>
        <div class="form-group">
            <label>Interval (minutes)</label>
            <asp:TextBox ID="txtInterval" runat="server" CssClass="form-control" MaxLength="4" />
            <asp:RequiredFieldValidator ID="rfvInterval" runat="server" ControlToValidate="txtInterval" ValidationGroup="calendar"
                ErrorMessage="Enter the interval in minutes." Text="*" Display="Dynamic" />
            <asp:CompareValidator ID="cvInterval" runat="server" ControlToValidate="txtInterval" ValidationGroup="calendar"
                Type="Integer" Operator="GreaterThan" ValueToCompare="0" ErrorMessage="The interval is a whole number of minutes." Text="*" Display="Dynamic" />
        </div>
        <div class="form-group">
            <label>First day of the week</label>
            <asp:DropDownList ID="ddfirstDayOfWeek" runat="server" CssClass="form-control">
                <asp:ListItem Value="Sunday">Sunday</asp:ListItem>
                <asp:ListItem Value="Monday">Monday</asp:ListItem>
                <asp:ListItem Value="Tuesday">Tuesday</asp:ListItem>
                <asp:ListItem Value="Wednesday">Wednesday</asp:ListItem>
                <asp:ListItem Value="Thursday">Thursday</asp:ListItem>
                <asp:ListItem Value="Friday">Friday</asp:ListItem>
                <asp:ListItem Value="Saturday">Saturday</asp:ListItem>
            </asp:DropDownList>
        </div>
        <div class="form-group">
            <label>Default view</label>
            <asp:DropDownList ID="ddDefaultView" runat="server" CssClass="form-control">
                <asp:ListItem Value="Day">Day</asp:ListItem>
                <asp:ListItem Value="Week">Week</asp:ListItem>
                <asp:ListItem Value="Month">Month</asp:ListItem>
            </asp:DropDownList>
        </div>
        <div class="form-group">
            <label>Order</label>
            <asp:DropDownList ID="ddSequence" runat="server" CssClass="form-control" />
        </div>
        <div class="checkbox">
            <asp:CheckBox ID="chkIsActive" runat="server" Text="Active" />
        </div>
        <div class="checkbox">
            <asp:CheckBox ID="chkIsDoubleBook" runat="server" Text="Events may overlap" />
        </div>
        <div class="checkbox">
            <asp:CheckBox ID="chkIsAccessRestricted" runat="server" Text="Only listed users may open this calendar" AutoPostBack="true"
                OnCheckedChanged="chkIsAccessRestricted_CheckedChanged" />
        </div>
        <asp:Panel ID="pnlCalendarUsers" runat="server" Visible="false">
            <label>Users with access</label>
            <telerik:RadComboBox ID="rcbCalendarUsers" runat="server" AutoPostBack="true" EmptyMessage="Add a user..."
                OnSelectedIndexChanged="rcbCalendarUsers_SelectedIndexChanged" />
            <ul class="list-unstyled">
                <asp:Repeater ID="rptCalendarUsers" runat="server">
                    <ItemTemplate>
                        <li>
                            <%# Eval("UserEmail") %>
                            <asp:LinkButton ID="lnkRemoveCalendarUser" runat="server" Text="remove" CausesValidation="false"
                                CommandArgument='<%# Eval("userId") %>' OnClick="lnkRemoveCalendarUser_Click" />
                        </li>
                    </ItemTemplate>
                </asp:Repeater>
            </ul>
        </asp:Panel>
        <div class="form-group">
            <asp:Button ID="btnSaveCalendar" runat="server" CssClass="btn btn-primary" Text="Save" ValidationGroup="calendar" OnClick="btnSaveCalendar_Click" />
            <asp:Button ID="btnCancelCalendar" runat="server" CssClass="btn btn-default" Text="Back to the calendar" CausesValidation="false" OnClick="btnCancelCalendar_Click" />
        </div>
    </asp:Panel>
</div>
