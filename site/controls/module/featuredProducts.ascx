<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_featuredProducts" %>
<div class="featured-products row">
    <asp:Repeater ID="rptFeaturedProducts" runat="server">
        <ItemTemplate>
            <div class="col-sm-4 featured-product">
                <img src='/upload/products/thumb/<%# Eval("fileName") %>' alt='<%# Eval("name") %>' width="200" />
                <h4><%# Eval("name") %></h4>
                <p><%# Eval("description") %></p>
                <p class="price"><%# Eval("price", "{0:0.00}") %></p>
                <asp:LinkButton ID="lnkViewProduct" runat="server" CssClass="btn btn-primary" Text="View product" CausesValidation="false"
                    CommandArgument='<%# Eval("recId") %>' OnClick="lnkViewProduct_Click" />
                <asp:LinkButton ID="lnkViewRange" runat="server" CssClass="btn btn-default" Text="View the range" CausesValidation="false"
                    CommandArgument='<%# Eval("productCategoryId") %>' OnClick="lnkViewRange_Click" />
            </div>
        </ItemTemplate>
    </asp:Repeater>
</div>
