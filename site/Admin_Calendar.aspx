<%@ Page Language="C#" MasterPageFile="~/Administration.master" Inherits="Admin_Calendar" %>
<%@ Register Src="~/controls/module/calendar.ascx" TagName="calendar" TagPrefix="uc" %>
<asp:Content ID="cntAdmin_Calendar" ContentPlaceHolderID="Content" runat="server">
    <h2>Calendar</h2>
    <uc:calendar ID="calendar1" runat="server" />
</asp:Content>
