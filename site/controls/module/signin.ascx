<%@ Control Language="C#" Inherits="controls_module_signin" %>
<%@ Register Src="~/controls/module/healthSubjectives.ascx" TagName="healthSubjectives" TagPrefix="uc" %>
<asp:UpdatePanel ID="upLogin" runat="server">
    <ContentTemplate>
        <asp:Panel ID="pnlSignIn" runat="server">
            <h3><asp:Label ID="lblLoginReset" runat="server" Text="Login" /></h3>
            <asp:Panel ID="pnlLogin" runat="server">
                <asp:ValidationSummary ID="ValidationSummary1" runat="server" ValidationGroup="signin" />
                <p>
                    <asp:Label ID="lblLoginEmail" runat="server" AssociatedControlID="txbLoginEmail" Text="Email" />
                    <asp:TextBox ID="txbLoginEmail" runat="server" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txbLoginEmail" ValidationGroup="signin" Display="None" ErrorMessage="Enter your email address." />
                    <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txbLoginEmail" ValidationGroup="signin" Display="None" ValidationExpression="^[^@\s]+@[^@\s]+\.[^@\s]+$" ErrorMessage="Enter a valid email address." />
                </p>
                <p>
                    <asp:Label ID="lblLoginPassword" runat="server" AssociatedControlID="txbLoginPassword" Text="Password" />
                    <asp:TextBox ID="txbLoginPassword" runat="server" TextMode="Password" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txbLoginPassword" ValidationGroup="signin" Display="None" ErrorMessage="Enter your password." />
                </p>
                <p><asp:LinkButton ID="lnkForgot" runat="server" CausesValidation="false" OnClick="lnkForgot_Click">Forgot your password?</asp:LinkButton></p>
            </asp:Panel>
            <asp:Panel ID="pnlResetPassword" runat="server" Visible="false">
                <asp:ValidationSummary ID="ValidationSummary2" runat="server" ValidationGroup="signinreset" />
                <p>
                    <asp:Label ID="lblResetEmail" runat="server" AssociatedControlID="txbResetEmail" Text="Email" />
                    <asp:TextBox ID="txbResetEmail" runat="server" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator8" runat="server" ControlToValidate="txbResetEmail" ValidationGroup="signinreset" Display="None" ErrorMessage="Enter your email address." />
                    <asp:RegularExpressionValidator ID="RegularExpressionValidator3" runat="server" ControlToValidate="txbResetEmail" ValidationGroup="signinreset" Display="None" ValidationExpression="^[^@\s]+@[^@\s]+\.[^@\s]+$" ErrorMessage="Enter a valid email address." />
                </p>
                <p><asp:Label ID="lblResultReset" runat="server" Visible="false" /></p>
                <p><asp:LinkButton ID="lnkBackToLogin" runat="server" CausesValidation="false" OnClick="lnkBackToLogin_Click">Back to login</asp:LinkButton></p>
            </asp:Panel>
            <p><asp:Label ID="lblResult" runat="server" Visible="false" /></p>
            <asp:Button ID="btnLogin" runat="server" Text="Login" ValidationGroup="signin" OnClick="btnLogin_Click" />
            <asp:Button ID="btnReset" runat="server" Text="Reset Password" ValidationGroup="signinreset" Visible="false" OnClick="btnReset_Click" />
        </asp:Panel>
        <asp:Panel ID="pnlSubjectives" runat="server">
            <uc:healthSubjectives ID="healthSubjectives" runat="server" />
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>
