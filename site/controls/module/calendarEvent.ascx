<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_calendarEvent" %>
<%@ Register Src="~/controls/module/calendarRoom.ascx" TagPrefix="uc" TagName="calendarRoom" %>
<%@ Register Src="~/controls/module/calendarEventType.ascx" TagPrefix="uc" TagName="calendarEventType" %>
<div class="calendar-event form-horizontal">
    <asp:Label ID="lblEventResult" runat="server" Visible="false" CssClass="alert alert-danger" />
    <asp:ValidationSummary ID="vsEvent" runat="server" ValidationGroup="calendarEvent" CssClass="text-danger" />
    <div class="form-group">
        <label>Subject</label>
        <asp:TextBox ID="txtSubject" runat="server" CssClass="form-control" MaxLength="200" />
        <asp:RequiredFieldValidator ID="rfvSubject" runat="server" ControlToValidate="txtSubject" ValidationGroup="calendarEvent"
            ErrorMessage="Enter the event's subject." Text="*" Display="Dynamic" />
    </div>
    <div class="form-group form-inline">
        <label>Starts</label>
        <input type="text" id="txtStartDate" runat="server" class="form-control" placeholder="dd/mm/yyyy" maxlength="10" />
        <asp:TextBox ID="txtStartTime" runat="server" CssClass="form-control" MaxLength="5" placeholder="hh:mm" />
        <asp:RegularExpressionValidator ID="revStartTime" runat="server" ControlToValidate="txtStartTime" ValidationGroup="calendarEvent"
            ValidationExpression="^([01][0-9]|2[0-3]):[0-5][0-9]$" ErrorMessage="Enter the start time as hh:mm." Text="*" Display="Dynamic" />
        <asp:RequiredFieldValidator ID="rfvStartTime" runat="server" ControlToValidate="txtStartTime" ValidationGroup="calendarEvent"
            ErrorMessage="Enter the start time as hh:mm." Text="*" Display="Dynamic" />
    </div>
    <div class="form-group form-inline">
        <label>Ends</label>
        <input type="text" id="txtEndDate" runat="server" class="form-control" placeholder="dd/mm/yyyy" maxlength="10" />
        <asp:TextBox ID="txtEndTime" runat="server" CssClass="form-control" MaxLength="5" placeholder="hh:mm" />
        <asp:RegularExpressionValidator ID="revEndTime" runat="server" ControlToValidate="txtEndTime" ValidationGroup="calendarEvent"
            ValidationExpression="^([01][0-9]|2[0-3]):[0-5][0-9]$" ErrorMessage="Enter the end time as hh:mm." Text="*" Display="Dynamic" />
        <asp:RequiredFieldValidator ID="rfvEndTime" runat="server" ControlToValidate="txtEndTime" ValidationGroup="calendarEvent"
            ErrorMessage="Enter the end time as hh:mm." Text="*" Display="Dynamic" />
    </div>
    <div class="checkbox">
        <asp:CheckBox ID="chkAllDay" runat="server" Text="All day" AutoPostBack="true" OnCheckedChanged="chkAllDay_CheckedChanged" />
    </div>
    <div class="form-group">
        <label>Event type</label>
        <asp:DropDownList ID="ddEventType" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddEventType_SelectedIndexChanged" />
    </div>
    <div class="form-group">
        <label>Location</label>
        <asp:DropDownList ID="ddRoom" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddRoom_SelectedIndexChanged" />
        <asp:Panel ID="pnlRoomOther" runat="server" Visible="false">
            <asp:TextBox ID="txtRoomOther" runat="server" CssClass="form-control" MaxLength="200" placeholder="Where?" />
        </asp:Panel>
    </div>
    <div class="form-group">
        <label>Repeat</label>
        <telerik:RadSchedulerRecurrenceEditor ID="eventRecurrence" runat="server" />
    </div>
    <div class="form-group">
        <label>Invite</label>
        <telerik:RadComboBox ID="rcbEventUsers" runat="server" AutoPostBack="true" EmptyMessage="Add a user..."
            OnSelectedIndexChanged="rcbEventUsers_SelectedIndexChanged" />
        <ul class="list-unstyled">
            <asp:Repeater ID="rptEventUsers" runat="server">
                <ItemTemplate>
                    <li>
                        <%# Eval("email") %>
                        <asp:LinkButton ID="lnkRemoveEventUser" runat="server" Text="remove" CausesValidation="false"
                            CommandArgument='<%# Eval("recId") %>' OnClick="lnkRemoveEventUser_Click" />
                    </li>
                </ItemTemplate>
            </asp:Repeater>
        </ul>
    </div>
    <asp:Panel ID="pnlReminder" runat="server" Visible="false" CssClass="form-group">
        <label>E-mail reminder</label>
        <asp:DropDownList ID="ddEmailReminder" runat="server" CssClass="form-control">
            <asp:ListItem Value="None">None</asp:ListItem>
            <asp:ListItem Value="15">15 minutes before</asp:ListItem>
            <asp:ListItem Value="30">30 minutes before</asp:ListItem>
            <asp:ListItem Value="60">1 hour before</asp:ListItem>
            <asp:ListItem Value="120">2 hours before</asp:ListItem>
            <asp:ListItem Value="1440">1 day before</asp:ListItem>
        </asp:DropDownList>
    </asp:Panel>
    <div class="form-group">
        <asp:Button ID="btnSaveInsert" runat="server" CssClass="btn btn-primary" Text="Save" CommandName="Insert" ValidationGroup="calendarEvent" OnClick="btnSave_Click" />
        <asp:Button ID="btnSaveUpdate" runat="server" CssClass="btn btn-primary" Text="Save" CommandName="Update" ValidationGroup="calendarEvent" OnClick="btnSave_Click" />
        <asp:Button ID="btnClose" runat="server" CssClass="btn btn-default" Text="Close" CommandName="Cancel" CausesValidation="false" OnClick="btnClose_Click" />
    </div>

    <div id="modCalendarEventType" class="modal fade" tabindex="-1" role="dialog">
        <div class="modal-dialog" role="document">
            <div class="modal-content">
                <div class="modal-body">
                    <uc:calendarEventType ID="ucEventType" runat="server" />
                </div>
                <div class="modal-footer">
                    <asp:Button ID="btnCloseEventType" runat="server" CssClass="btn btn-default" Text="Close" CausesValidation="false" OnClick="btnCloseEventType_Click" />
                </div>
            </div>
        </div>
    </div>
    <div id="modCalendarRoom" class="modal fade" tabindex="-1" role="dialog">
        <div class="modal-dialog" role="document">
            <div class="modal-content">
                <div class="modal-body">
                    <uc:calendarRoom ID="ucRoom" runat="server" />
                </div>
                <div class="modal-footer">
                    <asp:Button ID="btnCloseRoom" runat="server" CssClass="btn btn-default" Text="Close" CausesValidation="false" OnClick="btnCloseRoom_Click" />
                </div>
            </div>
        </div>
    </div>
</div>
