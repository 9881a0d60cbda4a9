<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_medical_procedures" %>
<div class="medical-procedures">
    <h3>Procedures</h3>
    <asp:Panel ID="pnlResult" runat="server" Visible="false" CssClass="alert alert-info">
        <asp:Label ID="lblResult" runat="server" />
    </asp:Panel>
    <asp:Panel ID="pnlProcedureList" runat="server">
        <asp:LinkButton ID="btnNewProcedure" runat="server" CssClass="btn btn-default" Text="New procedure" CausesValidation="false" OnClick="btnNewProcedure_Click" />
        <table class="table">
            <thead>
                <tr><th>Code</th><th>Description</th><th>NAPPI</th><th>Claim active</th><th></th></tr>
            </thead>
            <tbody>
                <asp:Repeater ID="rptProcedures" runat="server">
                    <ItemTemplate>
                        <tr>
                            <td><%# Eval("code") %></td>
                            <td><%# Eval("description") %></td>
                            <td><%# Eval("nappi") %></td>
                            <td><%# (bool)Eval("claimActive") ? "Yes" : "No" %></td>
                            <td>
                                <asp:LinkButton ID="lnkEdit" runat="server" Text="edit" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkEdit_Click" />
                                <asp:LinkButton ID="lnkRemove" runat="server" Text="remove" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkRemove_Click"
                                    OnClientClick="return confirm('Remove this procedure and its rates?');" />
                            </td>
                        </tr>
                    </ItemTemplate>
                </asp:Repeater>
            </tbody>
        </table>
    </asp:Panel>
    <asp:Panel ID="pnlProcedurePage" runat="server" Visible="false">
        <asp:ValidationSummary ID="vsProcedure" runat="server" ValidationGroup="procedure" CssClass="text-danger" />
        <div class="form-group">
            <label>Code</label>
            <input type="text" id="txtCode" runat="server" class="form-control" />
            <asp:RequiredFieldValidator ID="rfvCode" runat="server" ControlToValidate="txtCode" ValidationGroup="procedure"
                ErrorMessage="Enter the procedure's code." Text="*" Display="Dynamic" />
        </div>
        <div class="form-group">
            <label>Description</label>
            <input type="text" id="txtDescription" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>Code type</label>
            <asp:DropDownList ID="ddCodeTypes" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddCodeTypes_SelectedIndexChanged">
                <asp:ListItem Value="0">Procedure</asp:ListItem>
                <asp:ListItem Value="1">Consumable</asp:ListItem>
                <asp:ListItem Value="2">Modifier</asp:ListItem>
            </asp:DropDownList>
        </div>
        <asp:Panel ID="pnlConsumable" runat="server" Visible="false" CssClass="form-group">
            <label>Consumable code</label>
            <asp:DropDownList ID="ddConsumableCode" runat="server" CssClass="form-control">
                <asp:ListItem Value="0201">0201 &ndash; consumables and materials</asp:ListItem>
                <asp:ListItem Value="0202">0202 &ndash; sterile tray</asp:ListItem>
            </asp:DropDownList>
        </asp:Panel>
        <asp:Panel ID="pnlModifier" runat="server" Visible="false" CssClass="form-group">
            <label>Modifier</label>
            <input type="text" id="txtModifier" runat="server" class="form-control" />
        </asp:Panel>
        <div class="form-group">
            <label>Comments</label>
            <input type="text" id="txtComments" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>NAPPI code</label>
            <input type="text" id="txtNAPPI" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>NAPPI suffix</label>
            <input type="text" id="txtNAPPISuffix" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>ICD-10 code 1</label>
            <input type="text" id="txtICD1" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>ICD-10 code 2</label>
            <input type="text" id="txtICD2" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>ICD-10 code 3</label>
            <input type="text" id="txtICD3" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>ICD-10 code 4</label>
            <input type="text" id="txtICD4" runat="server" class="form-control" />
        </div>
        <div class="checkbox">
            <asp:CheckBox ID="chkClaimActive" runat="server" Text="Claimable" />
        </div>
        <div class="checkbox">
            <asp:CheckBox ID="chkNonSurgical" runat="server" Text="Non-surgical" />
        </div>
        <div class="checkbox">
            <asp:CheckBox ID="chkAdditionalDescription" runat="server" Text="Asks for an additional description (Subscapularis, Supraspinatus, Infraspinatus, Teres minor)" />
        </div>
        <asp:Button ID="btnSave" runat="server" CssClass="btn btn-primary" Text="Save" ValidationGroup="procedure" OnClick="btnSave_Click" />
        <asp:Button ID="btnCancel" runat="server" CssClass="btn btn-default" Text="Back to the list" CausesValidation="false" OnClick="btnCancel_Click" />
        <asp:Panel ID="pnlRates" runat="server" Visible="false" CssClass="form-inline">
            <h4>Rates</h4>
            <label>Tariff plan</label>
            <asp:DropDownList ID="ddTariffPlans" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddTariffPlans_SelectedIndexChanged" />
            <label>Rate</label>
            <input type="text" id="txtRate" runat="server" class="form-control" />
            <asp:CheckBox ID="chkApplyRate" runat="server" Text="Apply to every plan" />
            <asp:Button ID="btnApplyRate" runat="server" CssClass="btn btn-default" Text="Apply rate" CausesValidation="false" OnClick="btnApplyRate_Click" />
            <asp:Label ID="lblRateResult" runat="server" />
        </asp:Panel>
    </asp:Panel>
</div>
