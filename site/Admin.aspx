<%@ Page Language="C#" MasterPageFile="~/Administration.master" Inherits="Admin" %>
<asp:Content ID="cntAdmin" ContentPlaceHolderID="Content" runat="server">
    <h2>Administration</h2>
</asp:Content>
