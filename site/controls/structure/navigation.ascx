<%@ Control Language="C#" Inherits="controls_structure_navigation" %>
<asp:UpdatePanel ID="upNav" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <nav class="navbar">
            <asp:Literal ID="lblPaletteNav" runat="server" />
            <ul class="nav navbar-nav navbar-right">
                <asp:Literal ID="lblPaletteNavRight" runat="server" />
                <li id="shopping" runat="server" visible="false">
                    <span id="basketcontent" runat="server">
                        <asp:LinkButton ID="lnkBasket" runat="server" CausesValidation="false" OnClick="lnkBasket_Click">Cart (<asp:Label ID="lblBaasketItemCount" runat="server" Text="0" />)</asp:LinkButton>
                    </span>
                    <span id="basketitemcontent" runat="server" visible="false">
                        <a id="lnkBasketAdded" runat="server" href="/my-cart" visible="false">Added to cart (<asp:Label ID="lblAddedCount" runat="server" Text="0" />)</a>
                    </span>
                </li>
                <li id="lnkLogin" runat="server"><a href="#modLogin">Login</a></li>
                <li id="lnkRegister" runat="server"><a href="#modRegister">Register</a></li>
                <li id="lnkProfile" runat="server" visible="false"><a href="#modRegister"><asp:Label ID="lblUsername" runat="server" /></a></li>
                <li><asp:LinkButton ID="lnkLogOut" runat="server" CausesValidation="false" Visible="false" OnClick="lnkLogOut_Click">Log out</asp:LinkButton></li>
            </ul>
            <div class="navbar-form">
                <input type="text" id="txtSearch" runat="server" placeholder="Search" />
                <asp:Button ID="btnSearch" runat="server" Text="Search" CausesValidation="false" OnClick="btnSearch_Click" />
            </div>
        </nav>
    </ContentTemplate>
</asp:UpdatePanel>
