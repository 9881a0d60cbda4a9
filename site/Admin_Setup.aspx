<%@ Page Language="C#" MasterPageFile="~/Administration.master" Inherits="Admin_Setup" %>
<%@ Register Src="~/controls/admin/setup.ascx" TagName="setup" TagPrefix="uc" %>
<asp:Content ID="cntAdmin_Setup" ContentPlaceHolderID="Content" runat="server">
    <h2>Setup</h2>
    <uc:setup ID="setup1" runat="server" />
</asp:Content>
