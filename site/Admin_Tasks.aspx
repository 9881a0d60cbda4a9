<%@ Page Language="C#" MasterPageFile="~/Administration.master" Inherits="Admin_Tasks" %>
<asp:Content ID="cntAdmin_Tasks" ContentPlaceHolderID="Content" runat="server">
    <h2>Tasks</h2>
</asp:Content>
