<%@ Control Language="C#" Inherits="controls_module_unsubscribe" %>
<div>
    <h3>Newsletter</h3>
    <p>
        <asp:Label ID="lblEmail" runat="server" AssociatedControlID="txbEmail" Text="Email" />
        <asp:TextBox ID="txbEmail" runat="server" />
        <asp:RequiredFieldValidator ID="rfvEmail" runat="server" ControlToValidate="txbEmail" ValidationGroup="unsubscribe" Display="Dynamic" ErrorMessage="Enter your email address." />
        <asp:Button ID="btnUnsubscribe" runat="server" Text="Unsubscribe" ValidationGroup="unsubscribe" OnClick="btnUnsubscribe_Click" />
    </p>
    <asp:Panel ID="pnlResult" runat="server" Visible="false">
        <asp:Label ID="lblResult" runat="server" />
    </asp:Panel>
</div>
<div>
    <h3>SMS</h3>
    <p>
        <asp:Label ID="lblMobile" runat="server" AssociatedControlID="txbMobile" Text="Mobile" />
        <asp:TextBox ID="txbMobile" runat="server" />
        <asp:RequiredFieldValidator ID="rfvMobile" runat="server" ControlToValidate="txbMobile" ValidationGroup="unsubscribesms" Display="Dynamic" ErrorMessage="Enter your mobile number." />
        <asp:Button ID="btnunsubscribeSMS" runat="server" Text="Unsubscribe" ValidationGroup="unsubscribesms" OnClick="btnunsubscribeSMS_Click" />
    </p>
    <asp:Panel ID="pnlResultSMS" runat="server" Visible="false">
        <asp:Label ID="lblResultSMS" runat="server" />
    </asp:Panel>
</div>
