<%@ Page Language="C#" MasterPageFile="~/Administration.master" Inherits="Medical_Doctors" %>
<%@ Register Src="~/controls/medical/practices.ascx" TagName="practices" TagPrefix="uc" %>
<%@ Register Src="~/controls/medical/medadmins.ascx" TagName="medadmins" TagPrefix="uc" %>
<%@ Register Src="~/controls/medical/procedures.ascx" TagName="procedures" TagPrefix="uc" %>
<asp:Content ID="cntMedical_Doctors" ContentPlaceHolderID="Content" runat="server">
    <h2>Doctors</h2>
    <uc:practices ID="practices1" runat="server" />
    <uc:medadmins ID="medadmins1" runat="server" />
    <uc:procedures ID="procedures1" runat="server" />
</asp:Content>
