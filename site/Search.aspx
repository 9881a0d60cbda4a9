<%@ Page Language="C#" MasterPageFile="~/Core.master" Inherits="System.Web.UI.Page" %>
<asp:Content ID="cntSearch" ContentPlaceHolderID="Content" runat="server">
    <h2>Search</h2>
</asp:Content>
