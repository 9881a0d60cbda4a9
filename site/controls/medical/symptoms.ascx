<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_medical_symptoms" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<ajaxToolkit:UpdatePanelAnimationExtender ID="UpdatePanelAnimationExtender1" runat="server" TargetControlID="upSymptom" />
<asp:UpdatePanel ID="upSymptom" runat="server">
    <ContentTemplate>
        <h3>Symptoms</h3>
        <asp:Panel ID="pnlResult" runat="server" Visible="false" CssClass="alert alert-info">
            <asp:Label ID="lblResult" runat="server" />
        </asp:Panel>
        <asp:Panel ID="pnlSymptomList" runat="server">
            <asp:LinkButton ID="btnNewSymptom" runat="server" CssClass="btn btn-default" Text="New symptom" CausesValidation="false" OnClick="btnNewSymptom_Click" />
            <table class="table">
                <thead>
                    <tr><th>Symptom</th><th>Active</th><th></th></tr>
                </thead>
                <tbody>
                    <asp:Repeater ID="rptSymptom" runat="server">
                        <ItemTemplate>
                            <tr>
                                <td><%# Eval("symptom") %></td>
                                <td><%# (bool)Eval("isActive") ? "Yes" : "No" %></td>
                                <td>
                                    <asp:LinkButton ID="lnkEdit" runat="server" Text="edit" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkEdit_Click" />
                                    <asp:LinkButton ID="lnkRemove" runat="server" Text="remove" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkRemove_Click"
                                        OnClientClick="return confirm('Remove this symptom?');" />
                                </td>
                            </tr>
                        </ItemTemplate>
                    </asp:Repeater>
                </tbody>
            </table>
        </asp:Panel>
        <asp:Panel ID="pnlSymptomPage" runat="server" Visible="false">
            <asp:ValidationSummary ID="ValidationSummary6" runat="server" ValidationGroup="symptom" CssClass="text-danger" />
            <div class="form-group">
                <label>Type</label>
                <asp:DropDownList ID="ddSymptomType" runat="server" CssClass="form-control" />
            </div>
            <div class="form-group">
                <label>Symptom</label>
                <input type="text" id="txtSymptom" runat="server" class="form-control" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtSymptom" ValidationGroup="symptom"
                    ErrorMessage="Enter the symptom." Text="*" Display="Dynamic" />
            </div>
            <div class="checkbox">
                <asp:CheckBox ID="chkActive" runat="server" Text="Active" />
            </div>
            <asp:Button ID="btnSave" runat="server" CssClass="btn btn-primary" Text="Save" ValidationGroup="symptom" OnClick="btnSave_Click" />
            <asp:Button ID="btnCancel" runat="server" CssClass="btn btn-default" Text="Back to the list" CausesValidation="false" OnClick="btnCancel_Click" />
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>
