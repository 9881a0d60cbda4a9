<%@ Control Language="C#" Inherits="framework_business.ControlBase" ClassName="controls_admin_surfaceLookups" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="framework_business" %>
<%-- The picklists of the surface apps: the lookup rows (pal_SurfaceLookup) of a lookup category.
     Hosted in the picklist modal of ~/controls/admin/surface.ascx and of the surface template. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack) ReloadControl();
    }

    /// <summary>Binds the categories again (they may have changed) and the picks of the chosen one.</summary>
    public override void ReloadControl()
    {
        string selected = ddCategory.SelectedValue;
        ddCategory.DataSource = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookupCategory), "isActive", "1", "lookupCategory", "pal_", false);
        ddCategory.DataTextField = "lookupCategory";
        ddCategory.DataValueField = "recId";
        ddCategory.DataBind();
        if (ddCategory.Items.FindByValue(selected) != null) ddCategory.SelectedValue = selected;
        BindLookups();
    }

    private int CategoryId
    {
        get { int id; return int.TryParse(ddCategory.SelectedValue, out id) ? id : 0; }
    }

    private void BindLookups()
    {
        rptLookups.DataSource = CategoryId > 0
            ? xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "categoryId", CategoryId.ToString(), "display", "pal_", false)
            : new DataTable();
        rptLookups.DataBind();
        pnlAdd.Visible = CategoryId > 0;
    }

    protected void ddCategory_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblLookupResult.Text = string.Empty;
        BindLookups();
    }

    protected void btnAddLookup_Click(object sender, EventArgs e)
    {
        string display = txtLookup.Text.Trim();
        if (CategoryId <= 0 || display.Length == 0)
        {
            lblLookupResult.Text = "Choose a category and type the pick.";
            return;
        }
        if (xData.VerifyExists("recId", typeof(oSurfaceLookup), "categoryId,display", CategoryId + "," + display, "", "pal_", false))
        {
            lblLookupResult.Text = "The category has this pick already.";
            return;
        }
        oSurfaceLookup lookup = new oSurfaceLookup();
        lookup.categoryId = CategoryId;
        lookup.display = display;
        lookup.wantsReason = chkWantsReason.Checked;
        lookup.recId = xData.SaveTyped("recId", typeof(oSurfaceLookup), lookup, "pal_", false);
        txtLookup.Text = string.Empty;
        chkWantsReason.Checked = false;
        lblLookupResult.Text = lookup.recId > 0 ? "The pick was added." : "The pick could not be added.";
        BindLookups();
    }

    protected void lnkRemoveLookup_Click(object sender, EventArgs e)
    {
        string recId = ((LinkButton)sender).CommandArgument;
        lblLookupResult.Text = xData.DeleteTyped("recId", recId, typeof(oSurfaceLookup), "pal_", false)
            ? "The pick was removed." : "The pick could not be removed.";
        BindLookups();
    }
</script>
<div class="surface-lookups">
    <h4>Picklists</h4>
    <div class="form-group">
        <label class="control-label">Category</label>
        <asp:DropDownList ID="ddCategory" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddCategory_SelectedIndexChanged" />
    </div>
    <asp:Repeater ID="rptLookups" runat="server">
        <HeaderTemplate><table class="table"><tr><th>Pick</th><th>Asks a reason</th><th></th></tr></HeaderTemplate>
        <ItemTemplate>
            <tr>
                <td><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("display"))) %></td>
                <td><%# (bool)Eval("wantsReason") ? "yes" : "no" %></td>
                <td><asp:LinkButton ID="lnkRemoveLookup" runat="server" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClientClick="return confirm('Remove this pick?');" OnClick="lnkRemoveLookup_Click">remove</asp:LinkButton></td>
            </tr>
        </ItemTemplate>
        <FooterTemplate></table></FooterTemplate>
    </asp:Repeater>
    <asp:Panel ID="pnlAdd" runat="server" CssClass="form-inline">
        <asp:TextBox ID="txtLookup" runat="server" CssClass="form-control" placeholder="new pick" />
        <asp:CheckBox ID="chkWantsReason" runat="server" Text="asks a reason" />
        <asp:LinkButton ID="btnAddLookup" runat="server" CssClass="btn btn-default" CausesValidation="false" OnClick="btnAddLookup_Click">Add</asp:LinkButton>
    </asp:Panel>
    <asp:Label ID="lblLookupResult" runat="server" />
</div>
