<%@ Page Language="C#" Inherits="Admin_SignIn" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Administration</title>
</head>
<body>
    <form id="form1" runat="server">
        <img id="imgLogo" runat="server" alt="" />
        <h2>Administration</h2>
        <asp:Panel ID="pnlResult" runat="server" Visible="false">
            <p>Email or password is incorrect.</p>
        </asp:Panel>
        <p>
            <label for="txtEmail">Email</label>
            <input type="text" id="txtEmail" runat="server" />
        </p>
        <p>
            <label for="txtPassword">Password</label>
            <input type="password" id="txtPassword" runat="server" />
        </p>
        <asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
    </form>
</body>
</html>
