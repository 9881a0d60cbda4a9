<%@ Page Language="C#" MasterPageFile="~/Core.master" Inherits="System.Web.UI.Page" %>
<%@ Register Src="~/controls/module/featuredProducts.ascx" TagName="featuredProducts" TagPrefix="uc" %>
<%@ Import Namespace="System.Collections" %>
<%@ Import Namespace="framework_business" %>
<%@ Import Namespace="framework_library" %>
<script runat="server">
    // The pages of the routes products/{product-category} and product/{product-name} (global.asax.cs), to which
    // controls/module/featuredProducts.ascx links with the lower-case name: the category's active products, or the
    // one product, each with "Add to cart"; without a route value, the featured products.

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            string category = Convert.ToString(RouteData.Values["product-category"]).ToLower();
            string name = Convert.ToString(RouteData.Values["product-name"]).ToLower();
            ArrayList products = new ArrayList();
            if (category != string.Empty)
            {
                foreach (oProductCategory pc in xData.GetTypedByCriteriaSpecific("recId", typeof(oProductCategory), "isActive", "1", "sequence", "pal_", false))
                    if (pc.name.ToLower() == category)
                    {
                        lblTitle.Text = pc.category;
                        products = xData.GetTypedByCriteriaSpecific("recId", typeof(oProduct), "productCategoryId,isActive", pc.recId + ",1", "name", "pal_", false);
                        break;
                    }
            }
            else if (name != string.Empty)
            {
                foreach (oProduct product in xData.GetTypedByCriteriaSpecific("recId", typeof(oProduct), "isActive", "1", "name", "pal_", false))
                    if (product.name.ToLower() == name)
                    {
                        lblTitle.Text = product.name;
                        products.Add(product);
                        break;
                    }
            }
            featuredProducts1.Visible = category == string.Empty && name == string.Empty;
            pnlNotFound.Visible = !featuredProducts1.Visible && products.Count == 0;
            if (!IsPostBack)
            {
                rptProducts.DataSource = products;
                rptProducts.DataBind();
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("products:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>The visitor whose cart it is, found or made as controls/module/cart.ascx does: the signed-in user, else
    /// the user remembered by the anonymous id.</summary>
    private oUser CartUser()
    {
        if (utils.verifySession("user")) return (oUser)Session["user"];
        oSetup setup = handler.ReturnSetup(false);
        oUser user = new oUser();
        foreach (oUser u in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "cookieId,customerCode", Request.AnonymousID + "," + setup.code, "", "pal_", true))
        {
            user = u;
            break;
        }
        if (user.recId == 0)
        {
            user.cookieId = Request.AnonymousID;
            user.dateCreated = DateTime.Now;
            user.customerCode = setup.code;
            user.recId = xData.SaveTyped("recId", typeof(oUser), user, "pal_", true);
        }
        Session["user"] = user;
        return user;
    }

    /// <summary>Puts one of the product into the visitor's open order (one more if it is there already) and shows the cart.</summary>
    protected void btnAddToCart_Click(object sender, EventArgs e)
    {
        try
        {
            int productId = int.Parse(((Button)sender).CommandArgument);
            oUser user = CartUser();
            oOrder order = new oOrder();
            foreach (oOrder o in xData.GetTypedByCriteriaSpecific("recId", typeof(oOrder), "userId,orderSent", user.recId + ",0"))
            {
                order = o;
                break;
            }
            if (order.recId == 0)
            {
                order.userId = user.recId;
                order.recId = xData.SaveTyped("recId", typeof(oOrder), order);
            }
            foreach (oProduct product in xData.GetTypedByCriteriaSpecific("recId", typeof(oProduct), "recId,isActive", productId + ",1"))
            {
                oOrderItems item = new oOrderItems();
                foreach (oOrderItems i in xData.GetTypedByCriteriaSpecific("recId", typeof(oOrderItems), "orderId,productId", order.recId + "," + product.recId))
                {
                    item = i;
                    break;
                }
                item.qty += 1;
                item.unitPrice = product.price;
                if (item.recId > 0)
                    xData.UpdateTyped("recId", item.recId.ToString(), typeof(oOrderItems), item);
                else
                {
                    item.orderId = order.recId;
                    item.productId = product.recId;
                    xData.SaveTyped("recId", typeof(oOrderItems), item);
                }
            }
            Response.Redirect("/my-cart", false);
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("products:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
</script>
<asp:Content ID="cntProducts" ContentPlaceHolderID="Content" runat="server">
    <h2><asp:Label ID="lblTitle" runat="server" /></h2>
    <uc:featuredProducts ID="featuredProducts1" runat="server" />
    <asp:Panel ID="pnlNotFound" runat="server" Visible="false" CssClass="alert alert-warning">There is no such product here.</asp:Panel>
    <div class="products row">
        <asp:Repeater ID="rptProducts" runat="server">
            <ItemTemplate>
                <div class="col-sm-4 product">
                    <img src='/upload/products/thumb/<%# Eval("fileName") %>' alt='<%# Eval("name") %>' width="200" />
                    <h4><a href='/product/<%# HttpUtility.UrlPathEncode(Eval("name").ToString().ToLower()) %>'><%# Eval("name") %></a></h4>
                    <p><%# Eval("description") %></p>
                    <p class="price"><%# Eval("price", "{0:0.00}") %></p>
                    <asp:Button ID="btnAddToCart" runat="server" CssClass="btn btn-primary" Text="Add to cart" CausesValidation="false"
                        CommandArgument='<%# Eval("recId") %>' OnClick="btnAddToCart_Click" />
                </div>
            </ItemTemplate>
        </asp:Repeater>
    </div>
</asp:Content>
