<%@ Page Language="C#" MasterPageFile="~/Administration.master" Inherits="Admin_Canvas" %>
<asp:Content ID="cntAdmin_Canvas" ContentPlaceHolderID="Content" runat="server">
    <h2>Canvas</h2>
</asp:Content>
