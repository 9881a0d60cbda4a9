<%@ Control Language="C#" Inherits="controls_surface_surface" %>
<%@ Register Src="~/controls/admin/surfaceLookups.ascx" TagPrefix="admin" TagName="surfaceLookups" %>
<%@ Register Src="~/controls/admin/surfaceLookupCategories.ascx" TagPrefix="admin" TagName="surfaceLookupCategories" %>
<%@ Register Src="~/controls/admin/surfaceGrids.ascx" TagPrefix="admin" TagName="surfaceGrids" %>
<%@ Register Src="~/controls/admin/notes.ascx" TagPrefix="admin" TagName="notes" %>
<%--SURFACE:REGISTER--%>
<%-- The template of every surface app. surfaceHandler.BuildSurfaceAppTemplate copies it to
     ~/controls/surface/NAME.ascx and puts the app's controls in place of the SURFACE markers. --%>
<style type="text/css">
    .noShow, .noShowSurfaceAdd { display: none; }
    .surface-grid .draft { font-style: italic; color: #888; }
    .surface-inline { font-size: smaller; margin-left: .5em; }
</style>
<script type="text/javascript">
    // Called from the server's startup scripts of the surface control.
    if (typeof window.CloseAllModals !== 'function') {
        window.CloseAllModals = function () {
            if (window.jQuery && jQuery.fn.modal) { jQuery('.modal').modal('hide'); }
        };
    }
    if (typeof window.setLoadOptionsSwitches !== 'function') {
        // Shows each pick's reason box only while its checkbox is ticked.
        window.setLoadOptionsSwitches = function () {
            var boxes = document.querySelectorAll('.surface-checklist input[type=checkbox]');
            for (var i = 0; i < boxes.length; i++) {
                var reason = document.getElementById(boxes[i].id + 'Text');
                if (reason) { reason.disabled = !boxes[i].checked; }
            }
        };
    }
    if (typeof window.SetupBodyParts !== 'function') {
        // Without the body map module the stored parts are kept on the map's element.
        window.SetupBodyParts = function (parts) {
            var maps = document.querySelectorAll('.surface-bodymap');
            for (var i = 0; i < maps.length; i++) { maps[i].setAttribute('data-parts', parts); maps[i].textContent = parts; }
        };
    }
    if (typeof window.formSaveClick !== 'function') {
        window.formSaveClick = function (itemId, fieldId) {
            var maps = document.querySelectorAll('.surface-bodymap');
            for (var i = 0; i < maps.length; i++) { maps[i].setAttribute('data-item', itemId); maps[i].setAttribute('data-field-id', fieldId); }
        };
    }
</script>
<div class="surface">
    <asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <div class="surface-heading">
                <h3 class="surface-title"><%--SURFACE:TITLE--%></h3>
                <asp:LinkButton ID="btnNew" runat="server" CssClass="btn btn-primary" CausesValidation="false" OnClick="btnNew_Click">New</asp:LinkButton>
                <asp:LinkButton ID="btnEdit" runat="server" CssClass="btn btn-default noShowSurfaceAdd" CausesValidation="false" OnClick="btnViewEdit_Click">Edit</asp:LinkButton>
                <asp:LinkButton ID="lnkCompareView" runat="server" CausesValidation="false" OnClick="lnkCompareView_Click">compare</asp:LinkButton>
                <asp:LinkButton ID="lnkGridView" runat="server" CausesValidation="false" Visible="false" OnClick="lnkGridView_Click">list</asp:LinkButton>
                <span class="surface-layout-tools">
                    <asp:LinkButton ID="btnNewField" runat="server" Visible="false" CausesValidation="false" OnClick="btnNewField_Click">new field</asp:LinkButton>
                    <asp:Label ID="lblPipe1" runat="server" Visible="false" Text="|" />
                    <asp:LinkButton ID="btnManagePicklists" runat="server" Visible="false" CausesValidation="false" OnClick="btnManagePicklists_Click">picklists</asp:LinkButton>
                    <asp:LinkButton ID="btnLookCat" runat="server" Visible="false" CausesValidation="false" OnClick="btnLookCat_Click">picklist categories</asp:LinkButton>
                    <asp:Label ID="lblPipe2" runat="server" Visible="false" Text="|" />
                    <asp:LinkButton ID="btnGrid" runat="server" Visible="false" CausesValidation="false" OnClick="btnGrid_Click">grid options</asp:LinkButton>
                </span>
            </div>
        </ContentTemplate>
    </asp:UpdatePanel>

    <asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
        <Triggers><%--SURFACE:TRIGGERS--%></Triggers>
        <ContentTemplate>
            <asp:Panel ID="pnlResult" runat="server" Visible="false" CssClass="alert alert-info">
                <asp:Label ID="lblResult" runat="server" />
            </asp:Panel>

            <asp:Panel ID="pnlSurfaceGrid" runat="server" CssClass="surface-grid-panel">
<%--SURFACE:GRID--%>
            </asp:Panel>

            <div id="modSurfaceForm" class="surface-dialog">
                <div class="modal-dialog modal-lg"><div class="modal-content"><div class="modal-body">
                <asp:Panel ID="pnlSurfaceForm" runat="server" Visible="false" CssClass="surface-form">
                    <asp:CheckBox ID="chkToggleLayout" runat="server" Visible="false" Text="edit layout" AutoPostBack="true" OnCheckedChanged="chkToggleLayout_CheckedChanged" />
                    <asp:LinkButton ID="btnSavePositions" runat="server" CausesValidation="false" CssClass="surface-inline" OnClick="btnSavePositions_Click">save layout</asp:LinkButton>
                    <asp:Panel ID="pnlUserLink" runat="server" Visible="false" CssClass="form-group">
                        <label class="control-label">Linked user</label>
                        <asp:DropDownList ID="ddUserLink" runat="server" CssClass="form-control" />
                    </asp:Panel>
<%--SURFACE:FORM--%>
                    <asp:ValidationSummary ID="valSumSurface" runat="server" CssClass="text-danger" DisplayMode="BulletList" />
                    <asp:Panel ID="pnlFormButtons" runat="server" CssClass="surface-buttons">
                        <asp:LinkButton ID="btnSave" runat="server" CssClass="btn btn-primary" OnClick="btnSave_Click">Save</asp:LinkButton>
                        <asp:LinkButton ID="btnSaveBack" runat="server" CssClass="btn btn-default" OnClick="btnSave_Click">Save and close</asp:LinkButton>
                        <asp:LinkButton ID="btnSaveAndNew" runat="server" CssClass="btn btn-default" OnClick="btnSave_Click">Save and new</asp:LinkButton>
                        <asp:LinkButton ID="btnSaveDraft" runat="server" CssClass="btn btn-default" CausesValidation="false" OnClick="btnSave_Click">Save as draft</asp:LinkButton>
                        <asp:LinkButton ID="btnCancel" runat="server" CssClass="btn btn-link" CausesValidation="false" OnClick="btnCancel_Click">Cancel</asp:LinkButton>
                    </asp:Panel>
                    <asp:Panel ID="pnlWizzardButtons" runat="server" Visible="false" CssClass="surface-buttons">
                        <asp:LinkButton ID="btnCancelWizzard" runat="server" CssClass="btn btn-link" CausesValidation="false" OnClick="btnCancelWizzard_Click">Cancel</asp:LinkButton>
                        <asp:LinkButton ID="btnPrevious" runat="server" CssClass="btn btn-default" Visible="false" CausesValidation="false" OnClick="btnPrevious_Click">Previous</asp:LinkButton>
                        <asp:LinkButton ID="btnNext" runat="server" CssClass="btn btn-primary" OnClick="btnNext_Click">Next</asp:LinkButton>
                        <asp:LinkButton ID="btnFinish" runat="server" CssClass="btn btn-primary" Visible="false" OnClick="btnFinish_Click">Finish</asp:LinkButton>
                    </asp:Panel>
                </asp:Panel>
                </div></div></div>
            </div>

            <div id="modSurfaceView" class="surface-dialog">
                <div class="modal-dialog modal-lg"><div class="modal-content"><div class="modal-body">
                <asp:Panel ID="pnlSurfaceView" runat="server" Visible="false" CssClass="surface-view-panel">
<%--SURFACE:VIEW--%>
                    <asp:LinkButton ID="btnClose" runat="server" CssClass="btn btn-default" CausesValidation="false" OnClick="btnClose_Click">Close</asp:LinkButton>
                </asp:Panel>
                </div></div></div>
            </div>

            <asp:Panel ID="pnlSurfaceCompare" runat="server" Visible="false" CssClass="surface-compare-panel">
                <table class="table surface-compare-table">
                    <tr>
                        <td>
                            <asp:DropDownList ID="ddlCompareLeft" runat="server" CssClass="form-control" AutoPostBack="true" OnDataBinding="SurfaceData_DataBinding" OnSelectedIndexChanged="ddlCompareLeft_SelectedIndexChanged" />
<%--SURFACE:COMPARE1--%>
                        </td>
                        <td>
                            <asp:DropDownList ID="ddlCompareRight" runat="server" CssClass="form-control" AutoPostBack="true" OnDataBinding="SurfaceData_DataBinding" OnSelectedIndexChanged="ddlCompareRight_SelectedIndexChanged" />
<%--SURFACE:COMPARE2--%>
                        </td>
                    </tr>
                </table>
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>

    <%-- Field editing on the form itself (administrators and developers). --%>
    <asp:Panel ID="pnlSurfaceFieldModal" runat="server">
        <div id="modField" class="modal fade surface-modal">
            <div class="modal-dialog"><div class="modal-content"><div class="modal-body">
            <asp:UpdatePanel ID="upSurfaceFields" runat="server" UpdateMode="Conditional">
                <ContentTemplate>
                    <h4>Field</h4>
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
                    <div id="content" runat="server" class="form-group">
                        <label class="control-label">Content</label>
                        <asp:DropDownList ID="ddContent" runat="server" CssClass="form-control" />
                    </div>
                    <div id="compositeGroup" runat="server" class="form-group">
                        <label class="control-label">Composite</label>
                        <asp:DropDownList ID="ddComposite" runat="server" CssClass="form-control" />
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
                    <div id="isAutoPostback" runat="server" class="checkbox">
                        <asp:CheckBox ID="chkIsAutoPostback" runat="server" Text="posts back on change" />
                    </div>
                    <div id="validationGroup" runat="server" class="checkbox">
                        <asp:CheckBox ID="chkRequired" runat="server" Text="required" />
                        <asp:CheckBox ID="chkUnique" runat="server" Text="unique" />
                    </div>
                    <div class="checkbox">
                        <asp:CheckBox ID="chkActiveField" runat="server" Text="active" Checked="true" />
                        <asp:CheckBox ID="chkGridActive" runat="server" Text="in the grid" />
                        <asp:CheckBox ID="chkFilter" runat="server" Text="filter" />
                        <asp:CheckBox ID="chkHiddenField" runat="server" Text="hidden" />
                        <asp:CheckBox ID="chkHiddenWizzard" runat="server" Text="hidden from the wizard" />
                        <asp:CheckBox ID="chkReadOnlyField" runat="server" Text="read only" />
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
                    <asp:LinkButton ID="btnCloseField" runat="server" CssClass="btn btn-default" CausesValidation="false" OnClick="btnCloseField_Click">Close</asp:LinkButton>
                </ContentTemplate>
            </asp:UpdatePanel>
            </div></div></div>
        </div>

        <div id="modLoookups" class="modal fade surface-modal">
            <div class="modal-dialog"><div class="modal-content"><div class="modal-body">
                <admin:surfaceLookups ID="surfaceLookups1" runat="server" />
                <asp:LinkButton ID="btnClosePicklist" runat="server" CssClass="btn btn-default" CausesValidation="false" OnClick="btnClosePicklist_Click">Close</asp:LinkButton>
            </div></div></div>
        </div>

        <div id="modLookupCategories" class="modal fade surface-modal">
            <div class="modal-dialog"><div class="modal-content"><div class="modal-body">
                <admin:surfaceLookupCategories ID="surfaceLookupCategories1" runat="server" />
                <asp:LinkButton ID="btnCloseCategory" runat="server" CssClass="btn btn-default" CausesValidation="false" OnClick="btnCloseCategory_Click">Close</asp:LinkButton>
            </div></div></div>
        </div>

        <div id="modGridOptions" class="modal fade surface-modal">
            <div class="modal-dialog"><div class="modal-content"><div class="modal-body">
                <admin:surfaceGrids ID="surfaceGrids1" runat="server" />
                <asp:LinkButton ID="btnCloseGridOptions" runat="server" CssClass="btn btn-default" CausesValidation="false" OnClick="btnCloseGridOptions_Click">Close</asp:LinkButton>
            </div></div></div>
        </div>
    </asp:Panel>

    <div id="modNotes" class="modal fade surface-modal">
        <div class="modal-dialog"><div class="modal-content"><div class="modal-body">
            <admin:notes ID="notes" runat="server" />
        </div></div></div>
    </div>

    <div id="modMediSwitchMSV" class="modal fade surface-modal">
        <div class="modal-dialog"><div class="modal-content"><div class="modal-body">
            <h4>Mediswitch</h4>
            <p>Medical aid membership is checked with the scheme through Mediswitch from the patient's account.</p>
        </div></div></div>
    </div>

    <div id="modCompleteReg" class="modal fade surface-modal">
        <div class="modal-dialog"><div class="modal-content"><div class="modal-body">
            <h4>Registration complete</h4>
            <p>Thank you. Your registration was received; you can sign in once an administrator has approved it.</p>
        </div></div></div>
    </div>
</div>
