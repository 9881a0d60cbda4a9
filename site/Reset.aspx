<%@ Page Language="C#" MasterPageFile="~/Core.master" Inherits="Reset" %>
<asp:Content ID="cntReset" ContentPlaceHolderID="Content" runat="server">
    <h2>Reset Password</h2>
    <asp:Panel ID="pnlResetPassword" runat="server" Visible="false">
        <p>
            <asp:Label ID="lblResetPassword" runat="server" AssociatedControlID="txbResetPassword" Text="New password" />
            <asp:TextBox ID="txbResetPassword" runat="server" TextMode="Password" />
            <asp:RequiredFieldValidator ID="rfvResetPassword" runat="server" ControlToValidate="txbResetPassword" ValidationGroup="newpassword" Display="Dynamic" ErrorMessage="Enter a new password." />
        </p>
        <p>
            <asp:Label ID="lblResetPasswordConfirm" runat="server" AssociatedControlID="txbResetPasswordConfirm" Text="Confirm password" />
            <asp:TextBox ID="txbResetPasswordConfirm" runat="server" TextMode="Password" />
            <asp:CompareValidator ID="cvResetPassword" runat="server" ControlToValidate="txbResetPasswordConfirm" ControlToCompare="txbResetPassword" ValidationGroup="newpassword" Display="Dynamic" ErrorMessage="The passwords differ." />
        </p>
        <asp:Button ID="btnReset" runat="server" Text="Reset Password" ValidationGroup="newpassword" OnClick="btnReset_Click" />
    </asp:Panel>
    <asp:Panel ID="pnlResetExpired" runat="server" Visible="false">
        <p>This reset link is not valid or has expired. Ask for a new one with "Forgot your password?" on the login form.</p>
    </asp:Panel>
</asp:Content>
