<%@ Page Language="C#" MasterPageFile="~/Administration.master" Inherits="Medical_Symptoms" %>
<%@ Register Src="~/controls/medical/symptoms.ascx" TagName="symptoms" TagPrefix="uc" %>
<asp:Content ID="cntMedical_Symptoms" ContentPlaceHolderID="Content" runat="server">
    <h2>Symptoms</h2>
    <uc:symptoms ID="symptoms1" runat="server" />
</asp:Content>
