<%@ Page Language="C#" MasterPageFile="~/Core.master" Inherits="System.Web.UI.Page" %>
<%@ Register Src="~/controls/module/featuredProducts.ascx" TagName="featuredProducts" TagPrefix="uc" %>
<asp:Content ID="cntProducts" ContentPlaceHolderID="Content" runat="server">
    <uc:featuredProducts ID="featuredProducts1" runat="server" />
</asp:Content>
