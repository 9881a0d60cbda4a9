<%@ Page Language="C#" MasterPageFile="~/Administration.master" Inherits="Admin_Customers" %>
<asp:Content ID="cntAdmin_Customers" ContentPlaceHolderID="Content" runat="server">
    <h2>Customers</h2>
</asp:Content>
