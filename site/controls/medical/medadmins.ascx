<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_medical_medadmins" %>
<div class="medical-administrators">
    <h3>Medical administrators</h3>
    <asp:Panel ID="pnlResult" runat="server" Visible="false" CssClass="alert alert-info">
        <asp:Label ID="lblResult" runat="server" />
    </asp:Panel>
    <asp:Panel ID="pnlMedicalAdminList" runat="server">
        <asp:LinkButton ID="btnNewMedicalAdmin" runat="server" CssClass="btn btn-default" Text="New medical administrator" CausesValidation="false" OnClick="btnNewMedicalAdmin_Click" />
        <table class="table">
            <thead>
                <tr><th>Medical scheme</th><th>Administrator</th><th>Destination code</th><th>QEDI code</th><th>MSV</th><th>Reversals</th><th>End date</th><th></th></tr>
            </thead>
            <tbody>
                <asp:Repeater ID="rptMedicalAdmins" runat="server">
                    <ItemTemplate>
                        <tr>
                            <td><%# Eval("medSchemeName") %></td>
                            <td><%# Eval("administratorName") %></td>
                            <td><%# Eval("msDestinationCode") %></td>
                            <td><%# Eval("msQEDICode") %></td>
                            <td><%# (bool)Eval("msMSVAllowed") ? "Yes" : "No" %></td>
                            <td><%# (bool)Eval("msReversalAllowed") ? "Yes" : "No" %></td>
                            <td><%# Eval("msEndDate", "{0:dd/MM/yyyy}") %></td>
                            <td><asp:LinkButton ID="lnkEdit" runat="server" Text="edit" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkEdit_Click" /></td>
                        </tr>
                    </ItemTemplate>
                </asp:Repeater>
            </tbody>
        </table>
    </asp:Panel>
    <asp:Panel ID="pnlMedicalAdminPage" runat="server" Visible="false">
        <asp:ValidationSummary ID="vsMedicalAdmin" runat="server" ValidationGroup="medicalAdmin" CssClass="text-danger" />
        <div class="form-group">
            <label>Medical scheme</label>
            <input type="text" id="txtMedicalSchemeName" runat="server" class="form-control" />
            <asp:RequiredFieldValidator ID="rfvMedicalSchemeName" runat="server" ControlToValidate="txtMedicalSchemeName" ValidationGroup="medicalAdmin"
                ErrorMessage="Enter the medical scheme's name." Text="*" Display="Dynamic" />
        </div>
        <div class="form-group">
            <label>Administrator</label>
            <input type="text" id="txtAdministratorName" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>Destination code</label>
            <input type="text" id="txtDSCode" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>QEDI code</label>
            <input type="text" id="txtQEDICode" runat="server" class="form-control" />
        </div>
        <div class="checkbox">
            <asp:CheckBox ID="chkMSVAllowed" runat="server" Text="Membership verification (MSV) allowed" />
        </div>
        <div class="checkbox">
            <asp:CheckBox ID="chkReversalAllowed" runat="server" Text="Claim reversals allowed" />
        </div>
        <div class="form-group">
            <label>Updated on</label>
            <input type="text" id="txtDateUpdated" runat="server" class="form-control" placeholder="dd/mm/yyyy" maxlength="10" />
        </div>
        <div class="form-group">
            <label>End date</label>
            <input type="text" id="txtEndDate" runat="server" class="form-control" placeholder="dd/mm/yyyy" maxlength="10" />
        </div>
        <asp:Button ID="btnSave" runat="server" CssClass="btn btn-primary" Text="Save" ValidationGroup="medicalAdmin" OnClick="btnSave_Click" />
        <asp:Button ID="btnCancel" runat="server" CssClass="btn btn-default" Text="Back to the list" CausesValidation="false" OnClick="btnCancel_Click" />
    </asp:Panel>
</div>
