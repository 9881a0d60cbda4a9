<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_cart" %>
<div class="cart">
    <h2>My cart</h2>
    <asp:UpdatePanel ID="upCart" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Panel ID="pnlResultOrder" runat="server" Visible="false" CssClass="alert alert-success">
                Thank you: your quote request was sent. We will be in touch shortly.
            </asp:Panel>
            <asp:Label ID="lblCartResult" runat="server" Visible="false" CssClass="alert alert-warning" />
            <table class="table">
                <thead>
                    <tr><th></th><th>Name</th><th>Price</th><th>Qty</th><th>Total</th><th></th></tr>
                </thead>
                <tbody>
                    <asp:Repeater ID="rptOrder" runat="server" OnItemDataBound="rptOrder_ItemDataBound">
                        <ItemTemplate>
                            <tr>
                                <td><img src='/upload/products/thumb/<%# Eval("fileName") %>' alt="" width="100" height="69" /></td>
                                <td><%# Eval("name") %></td>
                                <td><%# Eval("priceDisplay") %></td>
                                <td class="form-inline">
                                    <asp:TextBox ID="txbQty" runat="server" CssClass="form-control" Columns="3" MaxLength="5" Text='<%# Eval("qty") %>' />
                                    <asp:Button ID="btnUpdate" runat="server" CssClass="btn btn-default" Text="Update" CausesValidation="false"
                                        CommandArgument='<%# Eval("recId") %>' OnClick="btnUpdate_Click" />
                                </td>
                                <td><%# Eval("totalDisplay") %></td>
                                <td><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CausesValidation="false"
                                    CommandArgument='<%# Eval("recId") %>' OnClick="lnkRemove_Click" /></td>
                            </tr>
                        </ItemTemplate>
                    </asp:Repeater>
                </tbody>
                <tfoot>
                    <tr><th colspan="4">Total</th><th><asp:Label ID="lblTotal" runat="server" Text="0.00" /></th><th></th></tr>
                </tfoot>
            </table>
            <h3>Your details</h3>
            <asp:ValidationSummary ID="vsCart" runat="server" ValidationGroup="cart" CssClass="text-danger" />
            <div class="form-group">
                <label>Name</label>
                <asp:TextBox ID="txbCartName" runat="server" CssClass="form-control" MaxLength="100" />
                <asp:RequiredFieldValidator ID="rfvCartName" runat="server" ControlToValidate="txbCartName" ValidationGroup="cart"
                    ErrorMessage="Enter your name." Text="*" Display="Dynamic" />
            </div>
            <div class="form-group">
                <label>Surname</label>
                <asp:TextBox ID="txbCartLastName" runat="server" CssClass="form-control" MaxLength="100" />
            </div>
            <div class="form-group">
                <label>E-mail</label>
                <asp:TextBox ID="txbCartEmail" runat="server" CssClass="form-control" MaxLength="200" />
                <asp:RequiredFieldValidator ID="rfvCartEmail" runat="server" ControlToValidate="txbCartEmail" ValidationGroup="cart"
                    ErrorMessage="Enter your e-mail address." Text="*" Display="Dynamic" />
                <asp:RegularExpressionValidator ID="revCartEmail" runat="server" ControlToValidate="txbCartEmail" ValidationGroup="cart"
                    ValidationExpression="^[^@\s]+@[^@\s]+\.[^@\s]+$" ErrorMessage="Enter a valid e-mail address." Text="*" Display="Dynamic" />
            </div>
            <div class="form-group">
                <label>Telephone</label>
                <asp:TextBox ID="txbCartTelephone" runat="server" CssClass="form-control" MaxLength="30" />
            </div>
            <div class="checkbox">
                <asp:CheckBox ID="chkCartRememberMe" runat="server" Text="Remember me on this computer" />
            </div>
            <div class="checkbox">
                <asp:CheckBox ID="chkTerms" runat="server" Text="I accept the terms and conditions" AutoPostBack="true" OnCheckedChanged="chkTerms_CheckedChanged" />
            </div>
            <asp:Button ID="btnContinue" runat="server" CssClass="btn btn-default" Text="Continue shopping" CausesValidation="false" OnClick="btnContinue_Click" />
            <asp:Button ID="btnSubmit" runat="server" CssClass="btn" Text="Request a quote" Enabled="false" ValidationGroup="cart" OnClick="btnSubmit_Click" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div>
