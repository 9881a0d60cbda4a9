<%@ Page Language="C#" MasterPageFile="~/Core.master" Inherits="Error" %>
<asp:Content ID="cntError" ContentPlaceHolderID="Content" runat="server">
    <h2>Error</h2>
    <p>Sorry, something went wrong.</p>
    <asp:Label ID="lblException" runat="server" />
</asp:Content>
