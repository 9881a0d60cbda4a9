<%@ Page Language="C#" MasterPageFile="~/Core.master" Inherits="System.Web.UI.Page" %>
<%@ Register Src="~/controls/module/cart.ascx" TagName="cart" TagPrefix="uc" %>
<asp:Content ID="cntCart" ContentPlaceHolderID="Content" runat="server">
    <uc:cart ID="cart1" runat="server" />
</asp:Content>
