<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_medical_practices" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<ajaxToolkit:UpdatePanelAnimationExtender ID="UpdatePanelAnimationExtender1" runat="server" TargetControlID="upAdministratators" />
<asp:UpdatePanel ID="upAdministratators" runat="server">
    <ContentTemplate>
    <h3>Practices</h3>
    <asp:Panel ID="pnlResult" runat="server" Visible="false" CssClass="alert alert-info">
        <asp:Label ID="lblResult" runat="server" />
    </asp:Panel>
    <asp:Panel ID="pnlPracticeList" runat="server">
        <asp:LinkButton ID="btnNewPractice" runat="server" CssClass="btn btn-default" Text="New practice" CausesValidation="false" OnClick="btnNewPractice_Click" />
        <table class="table">
            <thead>
                <tr><th>Practice</th><th>Practice no.</th><th>Telephone</th><th>E-mail</th><th></th></tr>
            </thead>
            <tbody>
                <asp:Repeater ID="rptPractices" runat="server">
                    <ItemTemplate>
                        <tr>
                            <td><%# Eval("name") %></td>
                            <td><%# Eval("practiceNo") %></td>
                            <td><%# Eval("tel") %></td>
                            <td><%# Eval("email") %></td>
                            <td>
                                <asp:LinkButton ID="lnkEdit" runat="server" Text="edit" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkEdit_Click" />
                                <asp:LinkButton ID="lnkRemove" runat="server" Text="remove" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkRemove_Click"
                                    OnClientClick="return confirm('Remove this practice?');" />
                            </td>
                        </tr>
                    </ItemTemplate>
                </asp:Repeater>
            </tbody>
        </table>
    </asp:Panel>
    <asp:Panel ID="pnlPracticePage" runat="server" Visible="false">
        <asp:ValidationSummary ID="ValidationSummary6" runat="server" ValidationGroup="practice" CssClass="text-danger" />
        <div class="form-group">
            <label>Name</label>
            <input type="text" id="txtName" runat="server" class="form-control" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtName" ValidationGroup="practice"
                ErrorMessage="Enter the practice's name." Text="*" Display="Dynamic" />
        </div>
        <div class="form-group">
            <label>Description</label>
            <input type="text" id="txtDescription" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>Qualifications</label>
            <input type="text" id="txtQualifications" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>Telephone</label>
            <input type="text" id="txtTel" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>Fax</label>
            <input type="text" id="txtFax" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>Mobile</label>
            <input type="text" id="txtMobile" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>E-mail</label>
            <input type="text" id="txtEmail" runat="server" class="form-control" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtEmail" ValidationGroup="practice"
                ErrorMessage="Enter the practice's e-mail address." Text="*" Display="Dynamic" />
            <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txtEmail" ValidationGroup="practice"
                ValidationExpression="^[^@\s]+@[^@\s]+\.[^@\s]+$" ErrorMessage="Enter a valid e-mail address." Text="*" Display="Dynamic" />
        </div>
        <div class="form-group">
            <label>Practice number</label>
            <input type="text" id="txtPracNo" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>HPCSA number</label>
            <input type="text" id="txtHPCSANo" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>Company registration number</label>
            <input type="text" id="txtIncNumber" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>Postal address</label>
            <input type="text" id="txtPostal1" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <input type="text" id="txtPostal2" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <input type="text" id="txtPostal3" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>Postal code</label>
            <input type="text" id="txtPostalCode" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>Bank</label>
            <input type="text" id="txtBank" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>Branch</label>
            <input type="text" id="txtBranch" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>Branch code</label>
            <input type="text" id="txtBranchCode" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>Account number</label>
            <input type="text" id="txtAccountNo" runat="server" class="form-control" />
        </div>
        <div class="form-group">
            <label>Account type</label>
            <input type="text" id="txtAccountType" runat="server" class="form-control" />
        </div>
        <asp:Button ID="btnSave" runat="server" CssClass="btn btn-primary" Text="Save" ValidationGroup="practice" OnClick="btnSave_Click" />
        <asp:Button ID="btnCancel" runat="server" CssClass="btn btn-default" Text="Back to the list" CausesValidation="false" OnClick="btnCancel_Click" />
    </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>
