<%@ Page Language="C#" MasterPageFile="~/Administration.master" Inherits="Admin_Releases" %>
<asp:Content ID="cntAdmin_Releases" ContentPlaceHolderID="Content" runat="server">
    <h2>Releases</h2>
</asp:Content>
