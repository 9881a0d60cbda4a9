<%@ Page Language="C#" MasterPageFile="~/Administration.master" Inherits="Admin_Projects" %>
<asp:Content ID="cntAdmin_Projects" ContentPlaceHolderID="Content" runat="server">
    <h2>Projects</h2>
</asp:Content>
