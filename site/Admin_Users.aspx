<%@ Page Language="C#" MasterPageFile="~/Administration.master" Inherits="Admin_Users" %>
<asp:Content ID="cntAdmin_Users" ContentPlaceHolderID="Content" runat="server">
    <h2>Users</h2>
</asp:Content>
