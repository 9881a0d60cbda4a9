<%@ Page Language="C#" MasterPageFile="~/Core.master" Inherits="Unsubscribe" %>
<%@ Register Src="~/controls/module/unsubscribe.ascx" TagName="unsubscribe" TagPrefix="uc" %>
<asp:Content ID="cntUnsubscribe" ContentPlaceHolderID="Content" runat="server">
    <h2>Unsubscribe</h2>
    <uc:unsubscribe ID="unsubscribe1" runat="server" />
</asp:Content>
