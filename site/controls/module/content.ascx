<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_content" %>
<div class="content">
    <asp:Label ID="lblContent" runat="server" />
</div>
