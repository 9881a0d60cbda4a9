<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_sales_items" %>
<%-- The products and services of the sales documents: the list, a new or edited item, and one item's view. --%>
<style type="text/css">
    .noShowSurfaceAdd { display: none; }
    tr.draft td { font-style: italic; color: #888; }
</style>
<div class="sales-items">
    <asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <h3><asp:Label ID="lblPanelHeading" runat="server" Text="Products and Services" /></h3>
            <asp:LinkButton ID="btnNewItem" runat="server" CssClass="btn btn-default" Text="New item" CausesValidation="false" OnClick="btnNewItem_Click" />
            <asp:LinkButton ID="btnEditItem" runat="server" CssClass="btn btn-default noShowSurfaceAdd" Text="Edit item" CausesValidation="false" OnClick="lnkEdit_Click" />
        </ContentTemplate>
    </asp:UpdatePanel>

    <asp:UpdatePanel ID="upItems" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Panel ID="pnlResult" runat="server" Visible="false" CssClass="alert alert-info">
                <asp:Label ID="lblResult" runat="server" />
            </asp:Panel>

            <%-- the list --%>
            <asp:Panel ID="pnlItemList" runat="server">
                <asp:Repeater ID="rptItems" runat="server" OnItemDataBound="rptItems_ItemDataBound">
                    <HeaderTemplate>
                        <table class="table">
                            <thead>
                                <tr><th>Code</th><th>Description</th><th>Type</th><th>Unit</th><th>Price excl.</th><th>Price incl.</th><th></th></tr>
                            </thead>
                            <tbody>
                    </HeaderTemplate>
                    <ItemTemplate>
                        <tr id="trID" runat="server">
                            <td><%# HttpUtility.HtmlEncode(Eval("code")) %></td>
                            <td><%# HttpUtility.HtmlEncode(Eval("description")) %></td>
                            <td><%# HttpUtility.HtmlEncode(Eval("itemTypeDescription")) %></td>
                            <td><%# HttpUtility.HtmlEncode(Eval("unitMeasure")) %></td>
                            <td><%# Eval("SellPriceExcl", "{0:N2}") %></td>
                            <td><%# Eval("SellPriceIncl", "{0:N2}") %></td>
                            <td>
                                <%-- flags are 0/1 in the table; the code marks inactive (draft) items by "False" --%>
                                <asp:HiddenField ID="hfActive" runat="server" Value='<%# Convert.ToInt32(Eval("isActive") == DBNull.Value ? 0 : Eval("isActive")) != 0 %>' />
                                <asp:LinkButton ID="lnkView" runat="server" Text="View" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkView_Click" />
                                <asp:LinkButton ID="lnkEdit" runat="server" Text="Edit" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkEdit_Click" />
                                <asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CausesValidation="false" CommandArgument='<%# Eval("recId") %>' OnClick="lnkRemove_Click"
                                    OnClientClick="return confirm('Remove this item?');" />
                            </td>
                        </tr>
                    </ItemTemplate>
                    <FooterTemplate>
                            </tbody>
                        </table>
                    </FooterTemplate>
                </asp:Repeater>
            </asp:Panel>

            <%-- a new or edited item --%>
            <asp:Panel ID="pnlItemPage" runat="server" Visible="false">
                <asp:ValidationSummary ID="ValidationSummary6" runat="server" ValidationGroup="item" CssClass="alert alert-danger" />
                <p>
                    <label>Code</label>
                    <input type="text" id="txtCode" runat="server" class="form-control" maxlength="50" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="txtCode" ValidationGroup="item" Display="Dynamic" Text="*" ErrorMessage="Enter the item's code." />
                </p>
                <p>
                    <label>Description</label>
                    <input type="text" id="txtDescription" runat="server" class="form-control" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtDescription" ValidationGroup="item" Display="Dynamic" Text="*" ErrorMessage="Enter the item's description." />
                </p>
                <p>
                    <label>Detailed description</label>
                    <textarea id="txtComments" runat="server" class="form-control" rows="3"></textarea>
                </p>
                <p>
                    <label>Unit of measure</label>
                    <input type="text" id="txtUnitMeasure" runat="server" class="form-control" />
                </p>
                <p>
                    <label>Item type</label>
                    <asp:DropDownList ID="ddItemTypes" runat="server" CssClass="form-control" />
                </p>
                <p>
                    <label>Buy price (excl. VAT)</label>
                    <input type="text" id="txtBuyPrice" runat="server" class="form-control" />
                </p>
                <p>
                    <label>Sell price (excl. VAT)</label>
                    <asp:TextBox ID="txtSellPriceExcl" runat="server" CssClass="form-control" AutoPostBack="true" OnTextChanged="txtSellPriceExcl_TextChanged" />
                </p>
                <p>
                    <label>Sell price (incl. VAT)</label>
                    <asp:TextBox ID="txtSellPriceIncl" runat="server" CssClass="form-control" AutoPostBack="true" OnTextChanged="txtSellPriceIncl_TextChanged" />
                </p>
                <p>
                    <asp:Button ID="btnSave" runat="server" CssClass="btn btn-primary" Text="Save" ValidationGroup="item" OnClick="btnSave_Click" />
                    <asp:LinkButton ID="btnSaveBack" runat="server" CssClass="btn btn-default" Text="Save and back" ValidationGroup="item" OnClick="btnSave_Click" />
                    <asp:LinkButton ID="btnSaveAndNew" runat="server" CssClass="btn btn-default" Text="Save and new" ValidationGroup="item" OnClick="btnSave_Click" />
                    <asp:LinkButton ID="btnSaveDraft" runat="server" CssClass="btn btn-default" Text="Save as draft" ValidationGroup="item" OnClick="btnSave_Click" />
                    <asp:Button ID="btnCancel" runat="server" CssClass="btn btn-default" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" />
                </p>
            </asp:Panel>

            <%-- one item --%>
            <asp:Panel ID="pnlItemView" runat="server" Visible="false">
                <dl>
                    <dt>Code</dt><dd><asp:Label ID="lblvItemCode" runat="server" /></dd>
                    <dt>Description</dt><dd><asp:Label ID="lblvItemDescription" runat="server" /></dd>
                    <dt>Detailed description</dt><dd><asp:Label ID="lblvDetailedDescription" runat="server" /></dd>
                    <dt>Unit of measure</dt><dd><asp:Label ID="lblvUnitOfMeasure" runat="server" /></dd>
                    <dt>Item type</dt><dd><asp:Label ID="lblvItemType" runat="server" /></dd>
                    <dt>Buy price (excl. VAT)</dt><dd><asp:Label ID="lblvBuyPrice" runat="server" /></dd>
                    <dt>Sell price (excl. VAT)</dt><dd><asp:Label ID="lblvSellPriceEx" runat="server" /></dd>
                    <dt>Sell price (incl. VAT)</dt><dd><asp:Label ID="lblvSellPriceIn" runat="server" /></dd>
                </dl>
                <asp:Button ID="btnCancelView" runat="server" CssClass="btn btn-default" Text="Back to the list" CausesValidation="false" OnClick="btnCancel_Click" />
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
</div>
