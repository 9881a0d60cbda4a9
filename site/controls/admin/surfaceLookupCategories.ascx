<%@ Control Language="C#" ClassName="controls_admin_surfaceLookupCategories" %>
<%@ Import Namespace="framework_business" %>
<%-- The lookup categories of the picklists (pal_SurfaceLookupCategory). Hosted in the categories
     modal of ~/controls/admin/surface.ascx and of the surface template. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack) BindCategories();
    }

    private void BindCategories()
    {
        rptCategories.DataSource = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookupCategory), "isActive", "1", "lookupCategory", "pal_", false);
        rptCategories.DataBind();
    }

    protected void btnAddCategory_Click(object sender, EventArgs e)
    {
        string name = txtCategory.Text.Trim();
        if (name.Length == 0)
        {
            lblCategoryResult.Text = "Type the category's name.";
            return;
        }
        if (xData.VerifyExists("recId", typeof(oSurfaceLookupCategory), "lookupCategory,isActive", name + ",1", "", "pal_", false))
        {
            lblCategoryResult.Text = "A category of this name exists already.";
            return;
        }
        oSurfaceLookupCategory category = new oSurfaceLookupCategory();
        category.lookupCategory = name;
        category.isActive = true;
        category.recId = xData.SaveTyped("recId", typeof(oSurfaceLookupCategory), category, "pal_", false);
        txtCategory.Text = string.Empty;
        lblCategoryResult.Text = category.recId > 0 ? "The category was added." : "The category could not be added.";
        BindCategories();
    }

    /// <summary>A category in use by fields stays in the table; it is only taken off the lists.</summary>
    protected void lnkRemoveCategory_Click(object sender, EventArgs e)
    {
        string recId = ((LinkButton)sender).CommandArgument;
        foreach (oSurfaceLookupCategory category in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "recId", recId, "", "pal_", false))
        {
            category.isActive = false;
            lblCategoryResult.Text = xData.UpdateTyped("recId", recId, typeof(oSurfaceLookupCategory), category, "pal_", false)
                ? "The category was removed." : "The category could not be removed.";
        }
        BindCategories();
    }
</script>
<div class="surface-lookup-categories">
    <h4>Picklist categories</h4>
    <asp:Repeater ID="rptCategories" runat="server">
        <HeaderTemplate><table class="table"><tr><th>Category</th><th></th></tr></HeaderTemplate>
        <ItemTemplate>
            <tr>
                <td><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("lookupCategory"))) %></td>
                <td><asp:LinkButton ID="lnkRemoveCategory" runat="server" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClientClick="return confirm('Remove this category?');" OnClick="lnkRemoveCategory_Click">remove</asp:LinkButton></td>
            </tr>
        </ItemTemplate>
        <FooterTemplate></table></FooterTemplate>
    </asp:Repeater>
    <div class="form-inline">
        <asp:TextBox ID="txtCategory" runat="server" CssClass="form-control" placeholder="new category" />
        <asp:LinkButton ID="btnAddCategory" runat="server" CssClass="btn btn-default" CausesValidation="false" OnClick="btnAddCategory_Click">Add</asp:LinkButton>
    </div>
    <asp:Label ID="lblCategoryResult" runat="server" />
</div>
