<%@ Control Language="C#" Inherits="controls_structure_footerNavigation" %>
<div class="row">
    <asp:Literal ID="lblPalletteFooter" runat="server" />
</div>
