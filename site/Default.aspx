<%@ Page Language="C#" MasterPageFile="~/Core.master" Inherits="System.Web.UI.Page" %>
<asp:Content ID="cntDefault" ContentPlaceHolderID="Content" runat="server">
    <h2>Home</h2>
</asp:Content>
