<%@ Page Language="C#" MasterPageFile="~/Administration.master" Inherits="Admin_Surface" %>
<%@ Register Src="~/controls/admin/surface.ascx" TagPrefix="admin" TagName="surface" %>
<asp:Content ID="cntAdmin_Surface" ContentPlaceHolderID="Content" runat="server">
    <admin:surface ID="surface1" runat="server" />
</asp:Content>
