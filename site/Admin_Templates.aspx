<%@ Page Language="C#" MasterPageFile="~/Administration.master" Inherits="Admin_Templates" %>
<asp:Content ID="cntAdmin_Templates" ContentPlaceHolderID="Content" runat="server">
    <h2>Templates</h2>
</asp:Content>
