<%@ Control Language="C#" Inherits="controls_admin_surface" %>
<%@ Register Src="~/controls/admin/surfaceLookups.ascx" TagPrefix="admin" TagName="surfaceLookups" %>
<%@ Register Src="~/controls/admin/surfaceLookupCategories.ascx" TagPrefix="admin" TagName="surfaceLookupCategories" %>
<%@ Register Src="~/controls/admin/surfaceGrids.ascx" TagPrefix="admin" TagName="surfaceGrids" %>
<%-- Surface apps: the apps, their fields, their grid options, and the import and export of their items. --%>
<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
    <Triggers>
        <asp:PostBackTrigger ControlID="lnkExport" />
        <asp:PostBackTrigger ControlID="lnkExportTemplate" />
        <asp:PostBackTrigger ControlID="lnkUpload" />
    </Triggers>
    <ContentTemplate>
        <h2>Surface apps</h2>
        <asp:Panel ID="pnlResult" runat="server" Visible="false" CssClass="alert alert-info">
            <asp:Label ID="lblResult" runat="server" />
        </asp:Panel>

        <asp:Panel ID="pnlSurfaceList" runat="server">
            <asp:LinkButton ID="btnNewSurface" runat="server" CssClass="btn btn-primary" CausesValidation="false" OnClick="btnNewSurface_Click">New surface app</asp:LinkButton>
            <asp:Repeater ID="rptSurfaceList" runat="server">
                <HeaderTemplate><table class="table"><tr><th>Surface app</th><th>Name</th><th>Published</th><th></th></tr></HeaderTemplate>
                <ItemTemplate>
                    <tr>
                        <td><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("surface"))) %></td>
                        <td><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("name"))) %></td>
                        <td><%# (bool)Eval("isPublished") ? "yes" : "no" %></td>
                        <td>
                            <asp:LinkButton ID="lnkEdit" runat="server" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkEdit_Click">edit</asp:LinkButton>
                            <asp:LinkButton ID="lnkRemove" runat="server" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClientClick="return confirm('Delete this surface app with its fields and items?');" OnClick="lnkRemove_Click">delete</asp:LinkButton>
                        </td>
                    </tr>
                </ItemTemplate>
                <FooterTemplate></table></FooterTemplate>
            </asp:Repeater>
        </asp:Panel>

        <asp:Panel ID="pnlSurfaceApp" runat="server" Visible="false">
            <h3>Surface app</h3>
            <div class="form-group">
                <label class="control-label">Surface app</label>
                <input id="txtSurface" runat="server" type="text" class="form-control" />
            </div>
            <div class="checkbox">
                <asp:CheckBox ID="chkActive" runat="server" Text="active" />
                <asp:CheckBox ID="chkPublished" runat="server" Text="published" />
                <asp:CheckBox ID="chkModal" runat="server" Text="form in a modal" />
                <asp:CheckBox ID="chkDefaultToForm" runat="server" Text="opens on the form" />
                <asp:CheckBox ID="chkIsWizzard" runat="server" Text="wizard" />
                <asp:CheckBox ID="chkIsComparable" runat="server" Text="comparable" />
                <asp:CheckBox ID="chkLinkUser" runat="server" Text="items link a user" />
            </div>
            <asp:LinkButton ID="btnSave" runat="server" CssClass="btn btn-primary" CausesValidation="false" OnClick="btnSave_Click">Save</asp:LinkButton>
            <asp:LinkButton ID="btnCancel" runat="server" CssClass="btn btn-default" CausesValidation="false" OnClick="btnCancel_Click">Back</asp:LinkButton>
            <asp:LinkButton ID="lnkPreview" runat="server" CausesValidation="false" OnClick="lnkPreview_Click">preview</asp:LinkButton>

            <h4>Items</h4>
            <asp:Panel ID="pnlResultExport" runat="server" Visible="false" CssClass="alert alert-info">
                <asp:Label ID="lblResultExport" runat="server" />
            </asp:Panel>
            <div class="form-inline">
                <asp:LinkButton ID="lnkExportTemplate" runat="server" CausesValidation="false" OnClick="lnkExportTemplate_Click">export template</asp:LinkButton> |
                <asp:LinkButton ID="lnkExport" runat="server" CausesValidation="false" OnClick="lnkExport_Click">export items</asp:LinkButton> |
                <telerik:RadAsyncUpload ID="radDataUpload" runat="server" OnFileUploaded="radDataUpload_FileUploaded" />
                <asp:LinkButton ID="lnkUpload" runat="server" CausesValidation="false" OnClick="lnkUpload_Click">import items (.xlsx)</asp:LinkButton>
            </div>
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>

<asp:UpdatePanel ID="upSurfaceFields" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <asp:Panel ID="pnlSurfaceFields" runat="server">
            <h3>Fields</h3>
            <div class="form-inline">
                <asp:DropDownList ID="ddTabs" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddTabs_SelectedIndexChanged" />
                <asp:DropDownList ID="ddGroups" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddGroups_SelectedIndexChanged" />
                <asp:LinkButton ID="btnNewField" runat="server" CausesValidation="false" OnClick="btnNewField_Click">new field</asp:LinkButton>
                <asp:Label ID="lblPipe" runat="server" Visible="false" Text="|" />
                <asp:LinkButton ID="btnGrid" runat="server" Visible="false" CausesValidation="false" OnClick="btnGrid_Click">grid options</asp:LinkButton> |
                <asp:LinkButton ID="btnManagePicklists" runat="server" CausesValidation="false" OnClick="btnManagePicklists_Click">picklists</asp:LinkButton> |
                <asp:LinkButton ID="btnLookCat" runat="server" CausesValidation="false" OnClick="btnLookCat_Click">picklist categories</asp:LinkButton>
            </div>
            <asp:Repeater ID="rptSurfaceFields" runat="server" OnItemDataBound="rptSurfaceFields_ItemDataBound">
                <HeaderTemplate><table class="table"><tr><th>Field</th><th>Name</th><th>Type</th><th>Sequence</th><th>Active</th><th></th></tr></HeaderTemplate>
                <ItemTemplate>
                    <tr>
                        <td><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("surfaceFieldDisplay"))) %></td>
                        <td><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("surfaceFieldName"))) %></td>
                        <td><asp:Label ID="lblFieldType" runat="server" Text='<%# Eval("surfaceFieldTypeId") %>' /></td>
                        <td><%# Eval("sequence") %></td>
                        <td><%# (bool)Eval("isActive") ? "yes" : "no" %></td>
                        <td>
                            <asp:LinkButton ID="lnkEditField" runat="server" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkEditField_Click">edit</asp:LinkButton>
                            <asp:LinkButton ID="lnkRemoveField" runat="server" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClientClick="return confirm('Delete this field?');" OnClick="lnkRemoveField_Click">delete</asp:LinkButton>
                        </td>
                    </tr>
                </ItemTemplate>
                <FooterTemplate></table></FooterTemplate>
            </asp:Repeater>
        </asp:Panel>

        <asp:Panel ID="pnlSurfaceField" runat="server" Visible="false">
            <h3>Field</h3>
            <asp:Panel ID="pnlResultSurfaceField" runat="server" Visible="false" CssClass="alert alert-info">
                <asp:Label ID="lblResultSurfaceField" runat="server" />
            </asp:Panel>
            <div class="form-group">
                <label class="control-label">Type</label>
                <asp:DropDownList ID="ddFieldTypes" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddFieldTypes_SelectedIndexChanged" />
            </div>
            <div id="parentGroup" runat="server" class="form-group">
                <label class="control-label">Parent</label>
                <asp:DropDownList ID="ddParentFields" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddParentFields_SelectedIndexChanged" />
            </div>
            <div class="form-group">
                <label class="control-label">Display</label>
                <input id="txtDisplay" runat="server" type="text" class="form-control" />
            </div>
            <div id="lengthGroup" runat="server" class="form-group">
                <label class="control-label">Length</label>
                <input id="txtLength" runat="server" type="text" class="form-control" />
            </div>
            <div id="placeholderGroup" runat="server" class="form-group">
                <label class="control-label">Placeholder</label>
                <input id="txtPlaceholder" runat="server" type="text" class="form-control" />
            </div>
            <div class="form-group">
                <label class="control-label">Sequence</label>
                <asp:DropDownList ID="ddSequence" runat="server" CssClass="form-control" />
            </div>
            <div id="lookupGroup" runat="server" class="form-group">
                <asp:Label ID="lblLookupCat" runat="server" CssClass="control-label" Text="Picklist Category" />
                <asp:DropDownList ID="ddLookupCategory" runat="server" CssClass="form-control" />
            </div>
            <div id="moduleLookupGroup" runat="server" class="form-group">
                <label class="control-label">Picklist module</label>
                <asp:DropDownList ID="ddModuleLookup" runat="server" CssClass="form-control" />
            </div>
            <div id="surfaceApp" runat="server" class="form-group">
                <label class="control-label">Surface app</label>
                <asp:DropDownList ID="ddSurfaceApps" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddSurfaceApps_SelectedIndexChanged" />
            </div>
            <div id="surfaceAppFields" runat="server" class="form-group">
                <label class="control-label">Surface field</label>
                <asp:DropDownList ID="ddSurfaceAppFields" runat="server" CssClass="form-control" />
            </div>
            <div id="labelSurfaceGroup" runat="server" class="form-group">
                <label class="control-label">Label from surface app</label>
                <asp:DropDownList ID="ddLabelSurface" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddLabelSurface_SelectedIndexChanged" />
            </div>
            <div id="labelSourceGroup" runat="server" class="form-group">
                <label class="control-label">Label from field</label>
                <asp:DropDownList ID="ddLabelSource" runat="server" CssClass="form-control" />
            </div>
            <div id="content" runat="server" class="form-group">
                <label class="control-label">Content</label>
                <asp:DropDownList ID="ddContent" runat="server" CssClass="form-control" />
            </div>
            <div id="compositeGroup" runat="server" class="form-group">
                <label class="control-label">Composite</label>
                <asp:DropDownList ID="ddComposite" runat="server" CssClass="form-control" />
            </div>
            <div id="controlsGroup" runat="server" class="form-group">
                <label class="control-label">Control</label>
                <asp:DropDownList ID="ddControls" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddControls_SelectedIndexChanged" />
            </div>
            <div id="dateTypeGroup" runat="server" class="form-group">
                <label class="control-label">Date type</label>
                <asp:DropDownList ID="ddSurfaceDateType" runat="server" CssClass="form-control" />
            </div>
            <div id="defaultDateCurrent" runat="server" class="checkbox">
                <asp:CheckBox ID="chkDefaultCurrent" runat="server" Text="today by default" />
            </div>
            <div id="isControlled" runat="server" class="checkbox">
                <asp:CheckBox ID="chkIsControlled" runat="server" Text="controlled (counter)" AutoPostBack="true" OnCheckedChanged="chkIsControlled_CheckedChanged" />
            </div>
            <div id="controlledValue" runat="server" class="form-group">
                <label class="control-label">Controlled value</label>
                <input id="txtControlledValue" runat="server" type="text" class="form-control" />
            </div>
            <div id="controlText" runat="server" class="form-group">
                <label class="control-label">Control text</label>
                <input id="txtControlText" runat="server" type="text" class="form-control" />
            </div>
            <div id="mapFieldsGroup" runat="server" class="form-group">
                <asp:LinkButton ID="btnMapFields" runat="server" CausesValidation="false" OnClick="btnMapFields_Click">map fields</asp:LinkButton>
            </div>
            <div id="isAutoPostback" runat="server" class="checkbox">
                <asp:CheckBox ID="chkIsAutoPostback" runat="server" Text="posts back on change" />
            </div>
            <div id="validationGroup" runat="server" class="checkbox">
                <asp:CheckBox ID="chkRequired" runat="server" Text="required" />
            </div>
            <div class="checkbox">
                <asp:CheckBox ID="chkActiveField" runat="server" Text="active" />
                <asp:CheckBox ID="chkGridActive" runat="server" Text="in the grid" />
                <asp:CheckBox ID="chkFilter" runat="server" Text="filter" />
                <asp:CheckBox ID="chkComparable" runat="server" Text="comparable" />
                <asp:CheckBox ID="chkHiddenField" runat="server" Text="hidden" />
                <asp:CheckBox ID="chkHiddenWizzard" runat="server" Text="hidden from the wizard" />
                <asp:CheckBox ID="chkHiddenView" runat="server" Text="hidden from the view" />
                <asp:CheckBox ID="chkReadOnlyField" runat="server" Text="read only" />
                <asp:CheckBox ID="chkUnique" runat="server" Text="unique" />
                <asp:CheckBox ID="chkAlternateView" runat="server" Text="alternate view" />
            </div>
            <div id="actionTypeGroup" runat="server" class="form-group">
                <label class="control-label">Action type</label>
                <asp:DropDownList ID="ddActionTypes" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddActionTypes_SelectedIndexChanged" />
            </div>
            <div id="actionGroup" runat="server" class="form-group">
                <label class="control-label">Action</label>
                <asp:DropDownList ID="ddActions" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddActions_SelectedIndexChanged" />
            </div>
            <div id="actionSourceGroup" runat="server" class="form-group">
                <label class="control-label">Action source</label>
                <asp:DropDownList ID="ddActionSource" runat="server" CssClass="form-control" />
            </div>
            <asp:LinkButton ID="btnSaveSurfaceField" runat="server" CssClass="btn btn-primary" CausesValidation="false" OnClick="btnSaveSurfaceField_Click">Save field</asp:LinkButton>
            <asp:LinkButton ID="btnCancelSurfaceField" runat="server" CssClass="btn btn-default" CausesValidation="false" OnClick="btnCancelSurfaceField_Click">Back</asp:LinkButton>
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>

<div id="modLoookups" class="modal fade">
    <div class="modal-dialog"><div class="modal-content"><div class="modal-body">
        <admin:surfaceLookups ID="surfaceLookups1" runat="server" />
        <asp:LinkButton ID="btnClosePicklist" runat="server" CssClass="btn btn-default" CausesValidation="false" OnClick="btnClosePicklist_Click">Close</asp:LinkButton>
        <asp:LinkButton ID="btnClose" runat="server" CssClass="btn btn-link" CausesValidation="false" OnClick="btnClose_Click">Done</asp:LinkButton>
    </div></div></div>
</div>

<div id="modLookupCategories" class="modal fade">
    <div class="modal-dialog"><div class="modal-content"><div class="modal-body">
        <admin:surfaceLookupCategories ID="surfaceLookupCategories1" runat="server" />
        <asp:LinkButton ID="btnCloseCategory" runat="server" CssClass="btn btn-default" CausesValidation="false" OnClick="btnCloseCategory_Click">Close</asp:LinkButton>
    </div></div></div>
</div>

<div id="modGridOptions" class="modal fade">
    <div class="modal-dialog"><div class="modal-content"><div class="modal-body">
        <admin:surfaceGrids ID="surfaceGrids1" runat="server" />
        <asp:LinkButton ID="btnCloseGridOptions" runat="server" CssClass="btn btn-default" CausesValidation="false" OnClick="btnCloseGridOptions_Click">Close</asp:LinkButton>
    </div></div></div>
</div>

<div id="modMapFields" class="modal fade">
    <div class="modal-dialog"><div class="modal-content"><div class="modal-body">
        <h4>Map fields</h4>
        <p>A map shows the address fields of its group; give the group its address fields to place the map.</p>
    </div></div></div>
</div>
