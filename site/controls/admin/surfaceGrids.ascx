<%@ Control Language="C#" Inherits="framework_business.ControlBase" ClassName="controls_admin_surfaceGrids" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="framework_business" %>
<%-- The grid options of the surface app in Session["surface"] (pal_SurfaceGridOptions): how its
     items are edited from the grid and whether the grid shows a tab per grid field. The app's
     control is written again after a change, as the tabs are part of its markup. --%>
<script runat="server">
    /// <summary>Shows the options of the surface app in the session.</summary>
    public override void ReloadControl()
    {
        ddEditType.Items.Clear();
        foreach (pNums.SurfaceGridEditType type in Enum.GetValues(typeof(pNums.SurfaceGridEditType)))
            ddEditType.Items.Add(new ListItem(type.ToString(), ((int)type).ToString()));
        oSurface surface = Session["surface"] as oSurface;
        pnlOptions.Visible = surface != null;
        lblGridResult.Text = surface == null ? "Save the surface app first." : string.Empty;
        if (surface == null) return;
        lblSurface.Text = HttpUtility.HtmlEncode(surface.surface);
        oSurfaceGridOptions options = Options(surface);
        chkTabbed.Checked = options != null && options.isTabbed;
        string editType = options != null && options.surfaceGridEditTypeId > 0 ? options.surfaceGridEditTypeId.ToString() : ((int)pNums.SurfaceGridEditType.Form).ToString();
        if (ddEditType.Items.FindByValue(editType) != null) ddEditType.SelectedValue = editType;
    }

    private static oSurfaceGridOptions Options(oSurface surface)
    {
        return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surface.recId.ToString(), "recId", "pal_", false)
            .Cast<oSurfaceGridOptions>().FirstOrDefault();
    }

    protected void btnSaveGridOptions_Click(object sender, EventArgs e)
    {
        oSurface surface = Session["surface"] as oSurface;
        if (surface == null || surface.recId <= 0)
        {
            lblGridResult.Text = "Save the surface app first.";
            return;
        }
        oSurfaceGridOptions options = Options(surface) ?? new oSurfaceGridOptions { surfaceId = surface.recId };
        options.isTabbed = chkTabbed.Checked;
        options.surfaceGridEditTypeId = int.Parse(ddEditType.SelectedValue);
        bool saved = options.recId > 0
            ? xData.UpdateTyped("recId", options.recId.ToString(), typeof(oSurfaceGridOptions), options, "pal_", false)
            : (options.recId = xData.SaveTyped("recId", typeof(oSurfaceGridOptions), options, "pal_", false)) > 0;
        if (saved)
            foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", ((int)pNums.Module.Surface).ToString(), "", "pal_", false))
                surfaceHandler.BuildSurfaceAppTemplate(surface, "~/controls/" + module.control, "~/controls/surface/", true);
        lblGridResult.Text = saved ? "The grid options were saved." : "The grid options could not be saved.";
    }
</script>
<div class="surface-grids">
    <h4>Grid options <asp:Label ID="lblSurface" runat="server" /></h4>
    <asp:Panel ID="pnlOptions" runat="server">
        <div class="form-group">
            <label class="control-label">Editing from the grid</label>
            <asp:DropDownList ID="ddEditType" runat="server" CssClass="form-control" />
        </div>
        <div class="checkbox"><asp:CheckBox ID="chkTabbed" runat="server" Text="a tab per grid field" /></div>
        <asp:LinkButton ID="btnSaveGridOptions" runat="server" CssClass="btn btn-primary" CausesValidation="false" OnClick="btnSaveGridOptions_Click">Save</asp:LinkButton>
    </asp:Panel>
    <asp:Label ID="lblGridResult" runat="server" />
</div>
