<%@ Page Language="C#" MasterPageFile="~/Administration.master" Inherits="Admin_FAQ" %>
<asp:Content ID="cntAdmin_FAQ" ContentPlaceHolderID="Content" runat="server">
    <h2>FAQ</h2>
</asp:Content>
