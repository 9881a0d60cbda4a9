<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_sales" %>
<%@ Register Assembly="Telerik.Web.UI" Namespace="Telerik.Web.UI" TagPrefix="telerik" %>
<%--
    The sales module: the documents of the contacts (quotes, invoices, receipts, credit notes) with
    their figures, and the dialogs (div.modal, opened by the code's startup scripts) to write a
    document, add and edit its lines, view one, send one by e-mail and prepare a statement.
    Row actions carry "surfaceItemId;itemType;invoiceNo;receiptNo" as their command argument.
    The panels the code refreshes itself are Conditional; the others (view, send, balance) Always.
--%>
<div class="sales">
    <asp:UpdatePanel ID="upSales" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <p>
                <asp:LinkButton ID="lnkBack" runat="server" Visible="false" CausesValidation="false" Text="Back" OnClientClick="history.back(); return false;" />
            </p>
            <div id="divActions" runat="server" class="sales-actions">
                <asp:LinkButton ID="lnkNewQuote" runat="server" CssClass="btn btn-default" CausesValidation="false" Text="New quote" OnClick="lnkNewQuote_Click" />
                <asp:LinkButton ID="lnkNewInvoice" runat="server" CssClass="btn btn-default" CausesValidation="false" Text="New invoice" OnClick="lnkNewInvoice_Click" />
                <asp:LinkButton ID="lnkNewReceipt" runat="server" CssClass="btn btn-default" CausesValidation="false" Text="New receipt" OnClick="lnkNewReceipt_Click" />
                <asp:LinkButton ID="lnkNewCreditNote" runat="server" CssClass="btn btn-default" CausesValidation="false" Text="New credit note" OnClick="lnkNewCreditNote_Click" />
                <asp:LinkButton ID="lnkStatement" runat="server" CssClass="btn btn-default" CausesValidation="false" Text="Statement" OnClick="lnkStatement_Click" />
            </div>
            <asp:ValidationSummary ID="ValidationSummary6" runat="server" ValidationGroup="sales" CssClass="alert alert-danger" />
            <asp:Panel ID="pnlResult" runat="server" Visible="false" CssClass="alert alert-info">
                <asp:Label ID="lblResult" runat="server" />
            </asp:Panel>

            <%-- the chosen contact --%>
            <asp:Panel ID="pnlContactSpecific" runat="server" Visible="false" CssClass="sales-contact">
                <input type="text" id="txtTitle" runat="server" readonly="readonly" placeholder="Title" />
                <input type="text" id="txtInitials" runat="server" readonly="readonly" placeholder="Initials" />
                <input type="text" id="txtName" runat="server" readonly="readonly" placeholder="Name" />
                <input type="text" id="txtSurname" runat="server" readonly="readonly" placeholder="Surname" />
                <asp:UpdatePanel ID="upBalance" runat="server" UpdateMode="Always">
                    <ContentTemplate>
                        Balance <input type="text" id="txtAccBalance" runat="server" readonly="readonly" />
                    </ContentTemplate>
                </asp:UpdatePanel>
            </asp:Panel>

            <%-- filters --%>
            <div class="sales-filter">
                <p>
                    <label>Contact</label>
                    <asp:DropDownList ID="ddFilterContact" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddFilterContact_SelectedIndexChanged" />
                </p>
                <p>
                    <label>Type</label>
                    <asp:ListBox ID="ddFilterType" runat="server" SelectionMode="Multiple" Rows="4" AutoPostBack="true" OnSelectedIndexChanged="ddFilterType_SelectedIndexChanged">
                        <asp:ListItem Value="QT" Text="Quotes" />
                        <asp:ListItem Value="TI" Text="Invoices" />
                        <asp:ListItem Value="PM" Text="Receipts" />
                        <asp:ListItem Value="CN" Text="Credit Notes" />
                    </asp:ListBox>
                    <label>Status</label>
                    <asp:ListBox ID="lstSatuses" runat="server" SelectionMode="Multiple" Rows="4" />
                </p>
                <p>
                    <label>From</label>
                    <input type="text" id="txtFilterDateFrom" runat="server" class="palette-datepicker" placeholder="dd/mm/yyyy" />
                    <label>To</label>
                    <input type="text" id="txtFilterDateTo" runat="server" class="palette-datepicker" placeholder="dd/mm/yyyy" />
                    <label>Number</label>
                    <input type="text" id="txtFilterNumber" runat="server" />
                    <asp:Button ID="btnFilter" runat="server" Text="Filter" CausesValidation="false" OnClick="btnFilter_Click" />
                </p>
            </div>

            <%-- the financial summary --%>
            <p class="sales-summary">
                Quoted <asp:Label ID="lblSummaryQuotes" runat="server" CssClass="label label-info" Text="0.00" />
                Invoiced <asp:Label ID="lblSummaryInvoiced" runat="server" CssClass="label label-primary" Text="0.00" />
                Received <asp:Label ID="lblSummaryPayments" runat="server" CssClass="label label-success" Text="0.00" />
                Credited <asp:Label ID="lblSummaryCreditNotes" runat="server" CssClass="label label-warning" Text="0.00" />
                Balance <asp:Label ID="lblSummaryBalance" runat="server" CssClass="label label-danger" Text="0.00" />
            </p>

            <%-- the documents --%>
            <h4><asp:Label ID="lblActivityHeading" runat="server" Text="Activity View" /></h4>
            <asp:LinkButton ID="lnkToggleFinancial" runat="server" CausesValidation="false" OnClick="lnkToggleFinancial_Click" Text="View Financial" />
            <asp:Panel ID="pnlActivity" runat="server">
                <asp:Repeater ID="rptActivity" runat="server" OnItemDataBound="rptActivity_ItemDataBound">
                    <HeaderTemplate>
                        <table class="table sales-activity">
                            <thead>
                                <tr><th></th><th>Type</th><th>Date</th><th>Number</th><th>Contact</th><th>Reference</th><th>Quoted</th><th>Invoiced</th><th>Received</th><th>Amount</th><th>Due</th><th>Status</th><th></th></tr>
                            </thead>
                            <tbody>
                    </HeaderTemplate>
                    <ItemTemplate>
                        <tr>
                            <td>
                                <asp:HiddenField ID="hfType" runat="server" Value='<%# Eval("itemType") %>' />
                                <asp:HiddenField ID="hfAllocated" runat="server" Value='<%# Eval("allocated", "{0:0.00}") %>' />
                                <asp:HiddenField ID="hfReceipt" runat="server" Value='<%# Eval("receiptNo") %>' />
                                <asp:HiddenField ID="hfStatus" runat="server" Value='<%# Eval("saleStatus") %>' />
                                <asp:HiddenField ID="hfEmailSent" runat="server" Value='<%# Eval("emailSent") %>' />
                                <asp:LinkButton ID="btnOptions" runat="server" CssClass="dropdown-toggle" CausesValidation="false" OnClientClick="return false;" />
                            </td>
                            <td><asp:Label ID="lblActivityType" runat="server" /></td>
                            <td><%# Eval("dateOfService", "{0:dd/MM/yyyy}") %></td>
                            <td><%# HttpUtility.HtmlEncode(Eval("itemNo")) %></td>
                            <td><%# HttpUtility.HtmlEncode(Eval("contactName")) %></td>
                            <td><%# HttpUtility.HtmlEncode(Eval("reference")) %></td>
                            <td><asp:Label ID="lblQuoted" runat="server" Text='<%# Eval("Quoted", "{0:0.00}") %>' /></td>
                            <td><asp:Label ID="lblInvoiced" runat="server" Text='<%# Eval("Invoiced", "{0:0.00}") %>' /></td>
                            <td><asp:Label ID="lblReceived" runat="server" Text='<%# Eval("Received", "{0:0.00}") %>' /></td>
                            <td><asp:Label ID="lblAmount" runat="server" Text='<%# Eval("amount", "{0:0.00}") %>' /></td>
                            <td><asp:Label ID="lblDue" runat="server" Text='<%# Eval("Due", "{0:0.00}") %>' /></td>
                            <td><%# HttpUtility.HtmlEncode(Eval("saleStatus")) %> <asp:Label ID="lblSentStatus" runat="server" /></td>
                            <td class="sales-row-actions">
                                <asp:LinkButton ID="btnView" runat="server" CausesValidation="false" Text="View" OnClick="btnView_Click"
                                    CommandArgument='<%# Eval("surfaceItemId") + ";" + Eval("itemType") + ";" + Eval("invoiceNo") + ";" + Eval("receiptNo") %>' />
                                <asp:LinkButton ID="btnEdit" runat="server" CausesValidation="false" Text="Edit" OnClick="btnEdit_Click"
                                    CommandArgument='<%# Eval("surfaceItemId") + ";" + Eval("itemType") + ";" + Eval("invoiceNo") + ";" + Eval("receiptNo") %>' />
                                <asp:LinkButton ID="btnCopy" runat="server" Visible="false" CausesValidation="false" Text="Copy" OnClick="btnCopy_Click"
                                    CommandArgument='<%# Eval("surfaceItemId") + ";" + Eval("itemType") + ";" + Eval("invoiceNo") + ";" + Eval("receiptNo") %>' />
                                <asp:LinkButton ID="btnAccept" runat="server" Visible="false" CausesValidation="false" Text="Accept" OnClick="btnAccept_Click"
                                    CommandArgument='<%# Eval("surfaceItemId") + ";" + Eval("itemType") + ";" + Eval("invoiceNo") + ";" + Eval("receiptNo") %>' />
                                <asp:LinkButton ID="btnAcceptAndInvoice" runat="server" Visible="false" CausesValidation="false" Text="Accept and invoice" OnClick="btnAcceptAndInvoice_Click"
                                    CommandArgument='<%# Eval("surfaceItemId") + ";" + Eval("itemType") + ";" + Eval("invoiceNo") + ";" + Eval("receiptNo") %>' />
                                <asp:LinkButton ID="btnCreateInvoiceFromQuote" runat="server" Visible="false" CausesValidation="false" Text="Create invoice" OnClick="btnCreateInvoiceFromQuote_Click"
                                    CommandArgument='<%# Eval("surfaceItemId") + ";" + Eval("itemType") + ";" + Eval("invoiceNo") + ";" + Eval("receiptNo") %>' />
                                <asp:LinkButton ID="btnDecline" runat="server" Visible="false" CausesValidation="false" Text="Decline" OnClick="btnDecline_Click"
                                    CommandArgument='<%# Eval("surfaceItemId") + ";" + Eval("itemType") + ";" + Eval("invoiceNo") + ";" + Eval("receiptNo") %>' />
                                <asp:LinkButton ID="btnAddReceipt" runat="server" Visible="false" CausesValidation="false" Text="Add receipt" OnClick="btnAddReceipt_Click"
                                    CommandArgument='<%# Eval("surfaceItemId") + ";" + Eval("itemType") + ";" + Eval("invoiceNo") + ";" + Eval("receiptNo") %>' />
                                <asp:LinkButton ID="btnAllocate" runat="server" Visible="false" CausesValidation="false" Text="Allocate" OnClick="btnAllocate_Click"
                                    CommandArgument='<%# Eval("surfaceItemId") + ";" + Eval("itemType") + ";" + Eval("invoiceNo") + ";" + Eval("receiptNo") %>' />
                                <asp:LinkButton ID="btnUnAllocate" runat="server" Visible="false" CausesValidation="false" Text="Unallocate" OnClick="btnUnAllocate_Click"
                                    CommandArgument='<%# Eval("surfaceItemId") + ";" + Eval("itemType") + ";" + Eval("invoiceNo") + ";" + Eval("receiptNo") %>' />
                                <asp:LinkButton ID="btnSend" runat="server" Visible="false" CausesValidation="false" Text="Send" OnClick="btnSend_Click"
                                    CommandArgument='<%# Eval("surfaceItemId") + ";" + Eval("itemType") + ";" + Eval("invoiceNo") + ";" + Eval("receiptNo") %>' />
                                <asp:LinkButton ID="btnPrint" runat="server" Visible="false" CausesValidation="false" Text="Print" OnClick="btnPrint_Click"
                                    CommandArgument='<%# Eval("surfaceItemId") + ";" + Eval("itemType") + ";" + Eval("invoiceNo") + ";" + Eval("receiptNo") %>' />
                                <asp:LinkButton ID="lnkReverseReceipt" runat="server" CausesValidation="false" Text="Reverse" OnClick="lnkReverseReceipt_Click"
                                    Visible='<%# Eval("itemType").ToString() == "PM" && Eval("saleStatus").ToString() != "Draft" %>'
                                    CommandArgument='<%# Eval("receiptNo") %>' OnClientClick="return confirm('Reverse this receipt?');" />
                                <asp:LinkButton ID="btnDelete" runat="server" CausesValidation="false" Text="Delete" OnClick="btnDelete_Click"
                                    CommandArgument='<%# Eval("surfaceItemId") + ";" + Eval("itemType") + ";" + Eval("invoiceNo") + ";" + Eval("receiptNo") %>'
                                    OnClientClick="return confirm('Delete this document?');" />
                            </td>
                        </tr>
                    </ItemTemplate>
                    <FooterTemplate>
                            </tbody>
                        </table>
                    </FooterTemplate>
                </asp:Repeater>
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>

    <%-- one document --%>
    <div id="modViewTransaction" class="modal">
        <asp:UpdatePanel ID="upViewTransaction" runat="server" UpdateMode="Always">
            <ContentTemplate>
                <h3><asp:Label ID="lblViewHeading" runat="server" /></h3>
                <p>Contact <input type="text" id="txtViewContactName" runat="server" readonly="readonly" /></p>
                <p>Number <input type="text" id="txtViewNumber" runat="server" readonly="readonly" /></p>
                <p>Date <input type="text" id="txtViewDate" runat="server" readonly="readonly" /></p>
                <asp:Panel ID="pnlViewRelatedTo" runat="server">
                    <p>Related to <input type="text" id="txtViewRelatedTo" runat="server" readonly="readonly" /></p>
                </asp:Panel>
                <asp:Panel ID="pnlViewPaymentMethod" runat="server">
                    <p>Payment method <input type="text" id="txtViewPaymentMethod" runat="server" readonly="readonly" /></p>
                </asp:Panel>
                <asp:Panel ID="pnlViewDueDate" runat="server">
                    <p><asp:Label ID="lblViewDueDateLabel" runat="server" Text="Due Date:" /> <input type="text" id="txtViewDueDate" runat="server" readonly="readonly" /></p>
                </asp:Panel>
                <p>Reference <input type="text" id="txtViewReference" runat="server" readonly="readonly" /></p>
                <asp:Panel ID="pnlViewAmount" runat="server">
                    <p>Amount <input type="text" id="txtViewAmount" runat="server" readonly="readonly" /></p>
                </asp:Panel>
                <asp:Repeater ID="rptViewTransactionLines" runat="server" OnItemDataBound="rptViewTransactionLines_ItemDataBound">
                    <HeaderTemplate>
                        <table class="table">
                            <thead><tr><th>Date</th><th>Code</th><th>Description</th><th>Qty</th><th>Unit price</th><th>Amount</th><th></th></tr></thead>
                            <tbody>
                    </HeaderTemplate>
                    <ItemTemplate>
                        <tr>
                            <td><%# Eval("dateOfService", "{0:dd/MM/yyyy}") %></td>
                            <td><%# HttpUtility.HtmlEncode(Eval("itemCode")) %></td>
                            <td><%# HttpUtility.HtmlEncode(Eval("itemDescription")) %></td>
                            <td><%# Eval("qty", "{0:0.##}") %></td>
                            <td><asp:Label ID="lblViewUnitFee" runat="server" Text='<%# Eval("unitFee", "{0:0.00}") %>' /></td>
                            <td><asp:Label ID="lblViewAmount" runat="server" Text='<%# Eval("amount", "{0:0.00}") %>' /></td>
                            <td>
                                <asp:HiddenField ID="hfVatRate" runat="server" Value='<%# Eval("vatRate") %>' />
                                <asp:LinkButton ID="lnkEditFinal" runat="server" CausesValidation="false" Text="Edit line" OnClick="lnkEditFinal_Click"
                                    CommandArgument='<%# Eval("recId") %>' Visible='<%# Convert.ToInt32(Eval("recId")) > 0 %>' />
                            </td>
                        </tr>
                    </ItemTemplate>
                    <FooterTemplate>
                            </tbody>
                        </table>
                    </FooterTemplate>
                </asp:Repeater>
                <div id="hsubView" runat="server">Sub total <asp:Label ID="lblTransactionSubTotalView" runat="server" /></div>
                <div id="hvatView" runat="server">VAT<asp:Label ID="lblTransactionVATPctView" runat="server" /> <asp:Label ID="lblTransactionVATView" runat="server" /></div>
                <div>Total <asp:Label ID="lblTransactionTotalView" runat="server" /></div>
                <p class="sales-view-actions">
                    <asp:LinkButton ID="btnViewAccept" runat="server" CausesValidation="false" Text="Accept" OnClick="btnAccept_Click" />
                    <asp:LinkButton ID="btnViewAcceptAndInvoice" runat="server" CausesValidation="false" Text="Accept and invoice" OnClick="btnAcceptAndInvoice_Click" />
                    <asp:LinkButton ID="btnViewCreateInvoiceFromQuote" runat="server" CausesValidation="false" Text="Create invoice" OnClick="btnCreateInvoiceFromQuote_Click" />
                    <asp:LinkButton ID="btnViewDecline" runat="server" CausesValidation="false" Text="Decline" OnClick="btnDecline_Click" />
                    <asp:LinkButton ID="btnViewAddReceipt" runat="server" CausesValidation="false" Text="Add receipt" OnClick="btnAddReceipt_Click" />
                    <asp:LinkButton ID="btnViewAllocate" runat="server" CausesValidation="false" Text="Allocate" OnClick="btnAllocate_Click" />
                    <asp:LinkButton ID="btnViewUnAllocate" runat="server" CausesValidation="false" Text="Unallocate" OnClick="btnUnAllocate_Click" />
                    <asp:LinkButton ID="btnViewSend" runat="server" CausesValidation="false" Text="Send" OnClick="btnSend_Click" />
                    <asp:LinkButton ID="btnViewEdit" runat="server" CausesValidation="false" Text="Edit" OnClick="btnEdit_Click" />
                    <asp:LinkButton ID="btnViewPrint" runat="server" CausesValidation="false" Text="Print" OnClick="btnPrint_Click" />
                    <asp:LinkButton ID="btnViewCopy" runat="server" CausesValidation="false" Text="Copy" OnClick="btnCopy_Click" />
                    <%-- both take the receipts and the credit notes off the invoice: they share its allocation list --%>
                    <asp:LinkButton ID="btnViewRemoveReceipt" runat="server" CausesValidation="false" Text="Remove receipts" OnClick="btnViewRemoveReceipt_Click"
                        OnClientClick="return confirm('Take the receipts off this invoice?');" />
                    <asp:LinkButton ID="btnViewAddCreditNote" runat="server" CausesValidation="false" Text="Add credit note" OnClick="btnAddCreditNote_Click" />
                    <asp:LinkButton ID="btnViewRemoveCreditNote" runat="server" CausesValidation="false" Text="Remove credit notes" OnClick="btnViewRemoveReceipt_Click"
                        OnClientClick="return confirm('Take the credit notes off this invoice?');" />
                    <asp:LinkButton ID="btnViewDelete" runat="server" CausesValidation="false" Text="Delete" OnClick="btnDelete_Click"
                        OnClientClick="return confirm('Delete this document?');" />
                    <a href="#">Close</a>
                </p>
            </ContentTemplate>
            <Triggers>
                <asp:PostBackTrigger ControlID="btnViewPrint" />
            </Triggers>
        </asp:UpdatePanel>
    </div>

    <%-- a new or edited document --%>
    <div id="modTransaction" class="modal">
        <asp:UpdatePanel ID="upTransaction" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <h3><asp:Label ID="lblType" runat="server" Text="Invoice:" /></h3>
                <asp:ValidationSummary ID="ValidationSummary1" runat="server" ValidationGroup="billing" CssClass="alert alert-danger" />
                <asp:Panel ID="pnlResultBilling" runat="server" Visible="false" CssClass="alert alert-info">
                    <asp:Label ID="lblResultBilling" runat="server" />
                </asp:Panel>
                <p>
                    <label>Contact</label>
                    <telerik:RadComboBox ID="rcbSalesContacts" runat="server" AutoPostBack="true" EmptyMessage="Select" OnSelectedIndexChanged="rcbSalesContacts_SelectedIndexChanged" />
                    <asp:CompareValidator ID="comSalesContacts" runat="server" ControlToValidate="rcbSalesContacts" Operator="NotEqual" ValueToCompare="Select"
                        ValidationGroup="billing" Display="Dynamic" Text="*" ErrorMessage="Select a contact." />
                    <asp:LinkButton ID="btnAddContact" runat="server" CausesValidation="false" Text="New contact" OnClick="btnAddContact_Click" />
                </p>
                <asp:Panel ID="pnlTypeField" runat="server">
                    <p>
                        <label>Type</label>
                        <asp:DropDownList ID="ddTransactionType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddTransactionType_SelectedIndexChanged">
                            <asp:ListItem Value="QT" Text="Quote" />
                            <asp:ListItem Value="TI" Text="Invoice" />
                            <asp:ListItem Value="PM" Text="Receipt" />
                            <asp:ListItem Value="CN" Text="Credit Note" />
                            <asp:ListItem Value="A" Text="Receipt Allocation" />
                            <asp:ListItem Value="AC" Text="Credit Note Allocation" />
                        </asp:DropDownList>
                    </p>
                </asp:Panel>
                <p>
                    <label>Number</label> <input type="text" id="txtNumber" runat="server" readonly="readonly" />
                    <label>Date</label> <input type="text" id="txtTransactionDate" runat="server" class="palette-datepicker" placeholder="dd/mm/yyyy" />
                </p>
                <asp:Panel ID="pnlPaymentMethods" runat="server">
                    <p>
                        <label>Payment method</label>
                        <asp:DropDownList ID="ddPaymentMethod" runat="server">
                            <asp:ListItem Value="EFT" Text="EFT" />
                            <asp:ListItem Value="CASH" Text="Cash" />
                            <asp:ListItem Value="CARD" Text="Card" />
                            <asp:ListItem Value="CHQ" Text="Cheque" />
                        </asp:DropDownList>
                    </p>
                </asp:Panel>
                <asp:Panel ID="pnlRelatedTo" runat="server">
                    <p>
                        <label>Related to</label>
                        <asp:DropDownList ID="ddRelatedTo" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddRelatedTo_SelectedIndexChanged" />
                        <asp:ListBox ID="lstRelatedTo" runat="server" SelectionMode="Multiple" Rows="4" AutoPostBack="true" OnSelectedIndexChanged="lstRelatedTo_SelectedIndexChanged" />
                        <asp:DropDownList ID="lstRelatedToEmpty" runat="server" Enabled="false">
                            <asp:ListItem Value="0" Text="no open invoices" />
                        </asp:DropDownList>
                    </p>
                </asp:Panel>
                <asp:Panel ID="pnlDueDate" runat="server">
                    <p>
                        <asp:Label ID="lblDueDate" runat="server" Text="Due Date:" />
                        <input type="text" id="txtTransactionDueDate" runat="server" class="palette-datepicker" placeholder="dd/mm/yyyy" />
                    </p>
                </asp:Panel>
                <p><label>Reference</label> <input type="text" id="txtReference" runat="server" /></p>
                <asp:Panel ID="pnlPaymentAmount" runat="server">
                    <p>
                        <label>Amount</label>
                        <input type="text" id="txtPaymentAmount" runat="server" value="0.00" />
                        <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtPaymentAmount" ValidationGroup="billing"
                            Display="Dynamic" Text="*" ErrorMessage="Enter the amount." />
                    </p>
                </asp:Panel>
                <asp:Panel ID="pnlAddItems" runat="server">
                    <p><asp:Button ID="btnAddItems" runat="server" Text="Add a line" CausesValidation="false" OnClick="btnAddItems_Click" /></p>
                </asp:Panel>

                <%-- the lines of a quote, invoice or credit note --%>
                <asp:Repeater ID="rptBillingAccounts" runat="server" OnItemDataBound="rptBillingAccounts_ItemDataBound">
                    <HeaderTemplate>
                        <table class="table">
                            <thead>
                                <tr><th>Date</th><th>Code</th><th>Description</th><th>Qty</th><th>Unit price</th><th>Amount</th>
                                    <th id="thBillingAccountsEdit" runat="server"></th><th id="thBillingAccountsDelete" runat="server"></th></tr>
                            </thead>
                            <tbody>
                    </HeaderTemplate>
                    <ItemTemplate>
                        <tr>
                            <td><%# Eval("dateOfService", "{0:dd/MM/yyyy}") %></td>
                            <td><%# HttpUtility.HtmlEncode(Eval("itemCode")) %></td>
                            <td><asp:Label ID="lblItemDescription" runat="server" Text='<%# Eval("itemDescription") %>' /></td>
                            <td><%# Eval("qty", "{0:0.##}") %></td>
                            <td><asp:Label ID="lblUnitFee" runat="server" Text='<%# Eval("unitFee", "{0:0.00}") %>' /></td>
                            <td>
                                <asp:Label ID="lblAmount" runat="server" Text='<%# Eval("amount", "{0:0.00}") %>' />
                                <asp:HiddenField ID="hfVatRate" runat="server" Value='<%# Eval("vatRate") %>' />
                                <asp:HiddenField ID="hfAllocated" runat="server" Value='<%# Eval("allocated", "{0:0.00}") %>' />
                                <asp:HiddenField ID="hfRecId" runat="server" Value='<%# Eval("recId") %>' />
                            </td>
                            <td id="tdBillingAccountsEdit" runat="server"><asp:LinkButton ID="lnkEdit" runat="server" CausesValidation="false" Text="Edit" CommandArgument='<%# Eval("recId") %>' OnClick="lnkEdit_Click" /></td>
                            <td id="tdBillingAccountsDelete" runat="server"><asp:LinkButton ID="lnkRemoveBilling" runat="server" CausesValidation="false" Text="Remove" CommandArgument='<%# Eval("recId") %>' OnClick="lnkRemoveBilling_Click" /></td>
                        </tr>
                    </ItemTemplate>
                    <FooterTemplate>
                            </tbody>
                        </table>
                    </FooterTemplate>
                </asp:Repeater>

                <%-- the invoices a receipt is allocated to --%>
                <asp:Repeater ID="rptInvoiceLines" runat="server" OnItemDataBound="rptInvoiceLines_ItemDataBound">
                    <HeaderTemplate>
                        <table class="table">
                            <thead><tr><th>Invoice</th><th>Date</th><th>Amount</th><th>Due</th><th>Allocate</th></tr></thead>
                            <tbody>
                    </HeaderTemplate>
                    <ItemTemplate>
                        <tr>
                            <td>
                                <%# HttpUtility.HtmlEncode(Eval("itemNo")) %> <asp:Label ID="lblSentStatus" runat="server" />
                                <asp:HiddenField ID="hfType" runat="server" Value='<%# Eval("itemType") %>' />
                                <asp:HiddenField ID="hfInvoice" runat="server" Value='<%# Eval("invoiceNo") %>' />
                                <asp:HiddenField ID="hfAllocated" runat="server" Value='<%# Eval("allocated", "{0:0.00}") %>' />
                                <asp:HiddenField ID="hfReceipt" runat="server" Value='<%# Eval("receiptNo") %>' />
                                <asp:HiddenField ID="hfStatus" runat="server" Value='<%# Eval("saleStatus") %>' />
                                <asp:HiddenField ID="hfEmailSent" runat="server" Value='<%# Eval("emailSent") %>' />
                            </td>
                            <td><%# Eval("dateOfService", "{0:dd/MM/yyyy}") %></td>
                            <td><asp:Label ID="lblAmount" runat="server" Text='<%# Eval("amount", "{0:0.00}") %>' /></td>
                            <td><asp:Label ID="lblDue" runat="server" Text='<%# Eval("Due", "{0:0.00}") %>' /></td>
                            <td><asp:TextBox ID="txbAllocateAmount" runat="server" AutoPostBack="true" OnTextChanged="txbAllocateAmount_TextChanged" /></td>
                        </tr>
                    </ItemTemplate>
                    <FooterTemplate>
                            </tbody>
                        </table>
                    </FooterTemplate>
                </asp:Repeater>

                <div id="hsub" runat="server">Sub total <asp:Label ID="lblTransactionSubTotal" runat="server" /></div>
                <div id="hvat" runat="server">VAT<asp:Label ID="lblTransactionVATPct" runat="server" /> <asp:Label ID="lblTransactionVAT" runat="server" /></div>
                <div>Total <asp:Label ID="lblTransactionTotal" runat="server" /></div>
                <p>
                    <label>Extra note</label>
                    <asp:TextBox ID="txtExtraNote" runat="server" TextMode="MultiLine" Rows="3" />
                </p>
                <p>
                    <asp:Button ID="btnFinaliseBill" runat="server" Text="Save" ValidationGroup="billing" OnClick="btnFinaliseBill_Click" />
                    <asp:LinkButton ID="btnSaveDraft" runat="server" Text="Save as draft" ValidationGroup="billing" OnClick="btnSaveDraft_Click" />
                    <asp:LinkButton ID="lnkSaveAndSend" runat="server" Text="Save and send" ValidationGroup="billing" OnClick="btnSaveSend_Click" />
                    <a href="#">Close</a>
                </p>
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>

    <%-- edit one line --%>
    <div id="modEdit" class="modal">
        <asp:UpdatePanel ID="upEdit" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <h3>Edit line</h3>
                <asp:ValidationSummary ID="ValidationSummary4" runat="server" ValidationGroup="editline" CssClass="alert alert-danger" />
                <asp:Panel ID="pnlResultEditLine" runat="server" Visible="false" CssClass="alert alert-info">
                    <asp:Label ID="lblResultEditLine" runat="server" />
                </asp:Panel>
                <p><label>Date</label> <input type="text" id="txtEditLineDate" runat="server" class="palette-datepicker" placeholder="dd/mm/yyyy" /></p>
                <p>
                    <label>Item</label>
                    <telerik:RadComboBox ID="rcbEditLineDescription" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rcbDescription_SelectedIndexChanged" />
                    <asp:LinkButton ID="btnNewItemEdit" runat="server" CausesValidation="false" Text="New item" OnClick="btnNewItem_Click" />
                </p>
                <p>
                    <label>Code</label>
                    <asp:TextBox ID="txtEditLineCode" runat="server" AutoPostBack="true" OnTextChanged="txtBillingCode_TextChanged" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtEditLineCode" ValidationGroup="editline"
                        Display="Dynamic" Text="*" ErrorMessage="Enter the item's code." />
                </p>
                <p><label>Details</label> <asp:TextBox ID="txtEditDetails" runat="server" TextMode="MultiLine" Rows="2" /></p>
                <p>
                    <label>Qty</label>
                    <asp:TextBox ID="txtEditLineQty" runat="server" AutoPostBack="true" OnTextChanged="txtBillingQty_TextChanged" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="txtEditLineQty" ValidationGroup="editline"
                        Display="Dynamic" Text="*" ErrorMessage="Enter the quantity." />
                </p>
                <p><label>Unit price</label> <asp:TextBox ID="txtEditLineUnitPrice" runat="server" AutoPostBack="true" OnTextChanged="txtBillingUnitPrice_TextChanged" /></p>
                <p><label>Total</label> <input type="text" id="txtEditLineTotal" runat="server" readonly="readonly" /></p>
                <p>
                    <asp:Button ID="btnSaveEdit" runat="server" Text="Apply" ValidationGroup="editline" OnClick="btnSaveEdit_Click" />
                    <a href="#modTransaction">Back</a>
                </p>
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>

    <%-- add one line --%>
    <div id="modItem" class="modal">
        <asp:UpdatePanel ID="upItem" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <h3>Add a line</h3>
                <asp:ValidationSummary ID="ValidationSummary8" runat="server" ValidationGroup="billingline" CssClass="alert alert-danger" />
                <asp:Panel ID="pnlResultItem" runat="server" Visible="false" CssClass="alert alert-info">
                    <asp:Label ID="lblResultItem" runat="server" />
                </asp:Panel>
                <p>
                    <label>Item</label>
                    <telerik:RadComboBox ID="rcbBillingDescription" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rcbDescription_SelectedIndexChanged" />
                    <asp:LinkButton ID="btnNewItem" runat="server" CausesValidation="false" Text="New item" OnClick="btnNewItem_Click" />
                </p>
                <p>
                    <label>Code</label>
                    <asp:TextBox ID="txtBillingCode" runat="server" AutoPostBack="true" OnTextChanged="txtBillingCode_TextChanged" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="txtBillingCode" ValidationGroup="billingline"
                        Display="Dynamic" Text="*" ErrorMessage="Enter the item's code." />
                </p>
                <p><label>Details</label> <asp:TextBox ID="txtDetails" runat="server" TextMode="MultiLine" Rows="2" /></p>
                <p>
                    <label>Qty</label>
                    <asp:TextBox ID="txtBillingQty" runat="server" Text="1" AutoPostBack="true" OnTextChanged="txtBillingQty_TextChanged" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtBillingQty" ValidationGroup="billingline"
                        Display="Dynamic" Text="*" ErrorMessage="Enter the quantity." />
                </p>
                <p><label>Unit price</label> <asp:TextBox ID="txtBillingUnitPrice" runat="server" Text="0.00" AutoPostBack="true" OnTextChanged="txtBillingUnitPrice_TextChanged" /></p>
                <p><label>Total</label> <input type="text" id="txtBillingTotal" runat="server" readonly="readonly" value="0.00" /></p>
                <p>
                    <asp:Button ID="btnAddItem" runat="server" Text="Add" ValidationGroup="billingline" OnClick="btnAddItem_Click" />
                    <a href="#modTransaction">Back</a>
                </p>
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>

    <%-- a statement --%>
    <div id="modStatement" class="modal">
        <asp:UpdatePanel ID="upStatement" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <h3>Statement</h3>
                <asp:ValidationSummary ID="ValidationSummary3" runat="server" ValidationGroup="statement" CssClass="alert alert-danger" />
                <asp:Panel ID="pnlResultStatement" runat="server" Visible="false" CssClass="alert alert-info">
                    <asp:Label ID="lblResultStatement" runat="server" />
                </asp:Panel>
                <p>
                    <label>Contact</label>
                    <asp:DropDownList ID="ddStatementContacts" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddStatementContacts_SelectedIndexChanged" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator7" runat="server" ControlToValidate="ddStatementContacts" InitialValue="0" ValidationGroup="statement"
                        Display="Dynamic" Text="*" ErrorMessage="Select a contact." />
                </p>
                <p>
                    <asp:RadioButtonList ID="rblStatementAction" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="rblStatementAction_SelectedIndexChanged">
                        <asp:ListItem Value="Print" Text="Print" Selected="True" />
                        <asp:ListItem Value="Email" Text="E-mail" />
                    </asp:RadioButtonList>
                </p>
                <p>
                    <label>From</label> <input type="text" id="txtStatementDateFrom" runat="server" class="palette-datepicker" placeholder="dd/mm/yyyy" />
                    <label>To</label> <input type="text" id="txtStatementDateTo" runat="server" class="palette-datepicker" placeholder="dd/mm/yyyy" />
                </p>
                <asp:Panel ID="pnlEmailStatement" runat="server" Visible="false">
                    <p><label>Subject</label> <input type="text" id="txtStatementEmailSubject" runat="server" /></p>
                    <p><label>To</label> <input type="text" id="txtStatementEmailTo" runat="server" /></p>
                    <p><label>Cc</label> <input type="text" id="txtStatementEmailCc" runat="server" /></p>
                    <p><label>Bcc</label> <input type="text" id="txtStatementEmailBcc" runat="server" /></p>
                    <telerik:RadEditor ID="edStatementEmailBody" runat="server" />
                </asp:Panel>
                <p>
                    <asp:Button ID="btnCreateStatement" runat="server" Text="Create statement" ValidationGroup="statement" OnClick="btnCreateStatement_Click" />
                    <asp:Button ID="btnEmailStatement" runat="server" Text="E-mail statement" ValidationGroup="statement" Visible="false" OnClick="btnEmailStatement_Click" />
                    <asp:Button ID="btnCloseStatement" runat="server" Text="Close" CausesValidation="false" UseSubmitBehavior="false" OnClientClick="location.hash = ''; return false;" />
                </p>
            </ContentTemplate>
            <Triggers>
                <asp:PostBackTrigger ControlID="btnCreateStatement" />
            </Triggers>
        </asp:UpdatePanel>
    </div>

    <%-- send a document --%>
    <div id="modSendDocument" class="modal">
        <asp:UpdatePanel ID="upSendDocument" runat="server" UpdateMode="Always">
            <ContentTemplate>
                <h3><asp:Label ID="lblSendDocumentTitle" runat="server" /></h3>
                <asp:ValidationSummary ID="ValidationSummary9" runat="server" ValidationGroup="send" CssClass="alert alert-danger" />
                <asp:Panel ID="pnlSendDocumentResult" runat="server" Visible="false" CssClass="alert alert-info">
                    <asp:Label ID="lblSendDocumentResult" runat="server" />
                </asp:Panel>
                <p><label>Subject</label> <asp:TextBox ID="txtDocumentEmailSubject" runat="server" /></p>
                <p><label>To</label> <input type="text" id="txtDocumentEmailTo" runat="server" /></p>
                <p><label>Cc</label> <input type="text" id="txtDocumentEmailCc" runat="server" /></p>
                <p><label>Bcc</label> <input type="text" id="txtDocumentEmailBcc" runat="server" /></p>
                <asp:Panel ID="pnlEmailBody" runat="server">
                    <telerik:RadEditor ID="edEmailBody" runat="server" />
                </asp:Panel>
                <p>
                    <asp:Button ID="btnSendDocument" runat="server" Text="Send" ValidationGroup="send" OnClick="btnSendDocument_Click" />
                    <asp:Button ID="btnCloseSendDocument" runat="server" Text="Close" CausesValidation="false" UseSubmitBehavior="false" OnClientClick="location.hash = ''; return false;" />
                </p>
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>

    <%-- a new product or service (controls/sales/items.ascx, loaded by the code) --%>
    <div id="modAddNewItem" class="modal">
        <asp:UpdatePanel ID="upAddNewItem" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <asp:PlaceHolder ID="plcAddNewItem" runat="server" />
                <asp:Button ID="btnCloseAddNewItem" runat="server" Text="Close" CausesValidation="false" UseSubmitBehavior="false" OnClientClick="location.hash = 'modItem'; return false;" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>

    <%-- a new contact (the Contacts surface, loaded by the code) --%>
    <div id="modAddNewContact" class="modal">
        <asp:UpdatePanel ID="upAddNewContact" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <asp:PlaceHolder ID="plcAddNewContact" runat="server" />
                <asp:Button ID="btnAddNewContact" runat="server" Text="Close" CausesValidation="false" UseSubmitBehavior="false" OnClientClick="location.hash = 'modTransaction'; return false;" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>
</div>
