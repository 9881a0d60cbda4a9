<%@ Control Language="C#" Inherits="controls_composite_composite" %>
<%-- The template of every composite canvas. compositeHandler.BuildCompositeTemplate copies it to
     ~/controls/composite/NAME.ascx with a placeholder "plc" + name for each child canvas in place of
     the COMPOSITE markers; the control loads each child canvas's module into its placeholder. --%>
<div class="composite">
    <h3 class="composite-heading"><asp:Label ID="lblPanelHeading" runat="server"><%--COMPOSITE:TITLE--%></asp:Label></h3>
<%--COMPOSITE:SLOTS--%>
</div>
