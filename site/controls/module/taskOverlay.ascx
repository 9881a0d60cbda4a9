<%@ Control Language="C#" Inherits="controls_module_taskOverlay" %>
<div>
    <h3>Task for <asp:Label ID="lblCanvas" runat="server" /></h3>
    <asp:Image ID="imgSnapshot" runat="server" AlternateText="Snapshot of the canvas" Visible="false" />
    <p><asp:Label ID="lblResult" runat="server" Visible="false" /></p>
    <p><asp:HyperLink ID="lnkCanvas" runat="server" Visible="false" Text="Back to the page" /></p>
</div>
