<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_calendarRoom" %>
<div class="calendar-room">
    <h4>Locations <asp:Label ID="lblHeading" runat="server" Visible="false" Text="&ndash; edit a location" /></h4>
    <asp:Panel ID="pnlResult" runat="server" Visible="false" CssClass="alert alert-info">
        <asp:Label ID="lblResult" runat="server" />
    </asp:Panel>
    <asp:Panel ID="pnlGrid" runat="server">
        <asp:LinkButton ID="btnNewRoom" runat="server" CssClass="btn btn-default" Text="New location" CausesValidation="false" OnClick="btnNewRoom_Click" />
        <asp:Panel ID="pnlGridResult" runat="server" Visible="false" CssClass="alert alert-warning">
            <asp:Label ID="lblGridResult" runat="server" />
        </asp:Panel>
        <table class="table">
            <thead>
                <tr><th>Location</th><th>Order</th><th>Active</th><th></th></tr>
            </thead>
            <tbody>
                <asp:Repeater ID="rptCalendarRoom" runat="server">
                    <ItemTemplate>
                        <tr>
                            <td><%# Eval("name") %></td>
                            <td><%# Eval("sequence") %></td>
                            <td><%# (bool)Eval("isActive") ? "Yes" : "No" %></td>
                            <td>
                                <asp:LinkButton ID="lnkEdit" runat="server" Text="edit" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkEdit_Click" />
                                <asp:LinkButton ID="lnkRemove" runat="server" Text="remove" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkRemove_Click"
                                    OnClientClick="return confirm('Remove this location?');" />
                            </td>
                        </tr>
                    </ItemTemplate>
                </asp:Repeater>
            </tbody>
        </table>
    </asp:Panel>
    <asp:Panel ID="pnlForm" runat="server" Visible="false">
        <div class="form-group">
            <label>Location</label>
            <asp:TextBox ID="txtRoom" runat="server" CssClass="form-control" MaxLength="100" />
            <asp:RequiredFieldValidator ID="rfvRoom" runat="server" ControlToValidate="txtRoom" ValidationGroup="calendarRoom"
                ErrorMessage="Enter the location's name." Display="Dynamic" CssClass="text-danger" />
        </div>
        <div class="form-group">
            <label>Event types held here (none ticked: every type)</label>
            <asp:CheckBoxList ID="lstEventTypes" runat="server" RepeatLayout="Flow" />
        </div>
        <div class="form-group">
            <label>Order</label>
            <asp:DropDownList ID="ddSequence" runat="server" CssClass="form-control" />
        </div>
        <div class="checkbox">
            <asp:CheckBox ID="chkActive" runat="server" Text="Active" />
        </div>
        <asp:Button ID="btnSave" runat="server" CssClass="btn btn-primary" Text="Save" ValidationGroup="calendarRoom" OnClick="btnSave_Click" />
        <asp:Button ID="btnCancel" runat="server" CssClass="btn btn-default" Text="Back to the list" CausesValidation="false" OnClick="btnCancel_Click" />
    </asp:Panel>
</div>
