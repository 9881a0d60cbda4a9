<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_debtorsReports" %>
<%-- Debtors reports: pick a report, its dates, then show it (Generate) or export it to Excel. The
     month-end statement run lists the accounts that owe something and e-mails the selected ones their
     statement. Exports and the statement history are downloads, so this control stays out of an
     UpdatePanel (a download needs a full postback). --%>
<div class="debtors-reports">
    <div class="form-inline report-selection">
        <div class="form-group">
            <label for="<%= ddReportType.ClientID %>">Report</label>
            <asp:DropDownList ID="ddReportType" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddReportType_SelectedIndexChanged">
            <asp:ListItem Text="-- Select a report --" Value="" />
            <asp:ListItem Text="Debtors Age Report" Value="Debtors Age Report" />
            <asp:ListItem Text="Debtors Age Summary Report" Value="Debtors Age Summary Report" />
            <asp:ListItem Text="Month End Statement Run" Value="Month End Statement Run" />
            <asp:ListItem Text="Assistant Report" Value="Assistant Report" />
            <asp:ListItem Text="Assistant Summary Report" Value="Assistant Summary Report" />
            <asp:ListItem Text="Statement History" Value="Statement History" />
            <asp:ListItem Text="Listings - Invoices" Value="Listings - Invoices" />
            <asp:ListItem Text="Listings - Debit Notes" Value="Listings - Debit Notes" />
            <asp:ListItem Text="Listings - Credit Notes" Value="Listings - Credit Notes" />
            <asp:ListItem Text="Listings - Receipts" Value="Listings - Receipts" />
            <asp:ListItem Text="Recon" Value="Recon" />
            </asp:DropDownList>
        </div>
        <div class="form-group" id="divFromDate" runat="server" visible="false">
            <label>Date / From</label>
            <input type="text" id="txtFromDate" runat="server" class="form-control datepicker" placeholder="dd/mm/yyyy" maxlength="10" />
        </div>
        <div class="form-group" id="divToDate" runat="server" visible="false">
            <label>To</label>
            <input type="text" id="txtToDate" runat="server" class="form-control datepicker" placeholder="dd/mm/yyyy" maxlength="10" />
        </div>
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" CssClass="btn btn-primary" OnClick="btnGenerate_Click" />
        <asp:LinkButton ID="lnkExportToExcel" runat="server" Visible="false" CssClass="btn btn-default" OnClick="lnkExportToExcel_Click">Export to Excel</asp:LinkButton>
        <asp:LinkButton ID="lnkEmailStatements" runat="server" Visible="false" CssClass="btn btn-default" OnClick="lnkEmailStatements_Click">E-mail statements</asp:LinkButton>
    </div>
    <div class="report-shortcuts">
        <asp:LinkButton ID="lnkDebtorsAgeReportToGrid" runat="server" OnClick="lnkDebtorsAgeReportToGrid_Click">Age report</asp:LinkButton> |
        <asp:LinkButton ID="btnDebtorsAgeReport" runat="server" OnClick="btnDebtorsAgeReport_Click">Age report to Excel</asp:LinkButton> |
        <asp:LinkButton ID="lnkDebtorsAssistedReportToGrid" runat="server" OnClick="lnkDebtorsAssistedReportToGrid_Click">Assistant report</asp:LinkButton> |
        <asp:LinkButton ID="lnkDebtorsAssistedReportToFile" runat="server" OnClick="lnkDebtorsAssistedReportToFile_Click">Assistant report to Excel</asp:LinkButton> |
        <asp:LinkButton ID="lnkStatementHistory" runat="server" OnClick="lnkStatementHistory_Click">Statement history</asp:LinkButton>
    </div>
    <asp:Panel ID="pnlResultSelection" runat="server" Visible="false" CssClass="alert alert-info">
        <asp:Label ID="lblResultSelection" runat="server" />
    </asp:Panel>
    <asp:Repeater ID="rptDebtorsAgeReport" runat="server" Visible="false" OnItemDataBound="rptDebtorsAgeReport_ItemDataBound">
        <HeaderTemplate>
            <div class="table-responsive"><table class="table table-striped table-condensed report-table">
            <thead><tr><th>Patient No.</th><th>Surname</th><th>Name</th><th>Medical Aid</th><th>Liable Patient</th><th>Liable Scheme</th><th>Unallocated</th><th>Invoiced</th><th>Paid</th><th>Due</th><th>0-30 Days</th><th>30-60 Days</th><th>60-90 Days</th><th>90-120 Days</th><th>120+ Days</th></tr></thead><tbody>
        </HeaderTemplate>
        <ItemTemplate>
            <tr><td><%# Eval("PatientNum") %></td><td><%# Eval("Surname") %></td><td><%# Eval("Name") %></td><td><%# Eval("MedicalAid") %></td><td class="text-right"><%# Eval("LiableP", "{0:N2}") %></td><td class="text-right"><%# Eval("LiableS", "{0:N2}") %></td><td class="text-right"><%# Eval("Unallocated", "{0:N2}") %></td><td class="text-right"><%# Eval("Invoiced", "{0:N2}") %></td><td class="text-right"><%# Eval("Paid", "{0:N2}") %></td><td class="text-right"><%# Eval("Due", "{0:N2}") %></td><td class="text-right"><%# Eval("Current", "{0:N2}") %></td><td class="text-right"><%# Eval("d30", "{0:N2}") %></td><td class="text-right"><%# Eval("d60", "{0:N2}") %></td><td class="text-right"><%# Eval("d90", "{0:N2}") %></td><td class="text-right"><%# Eval("d120", "{0:N2}") %></td></tr>
        </ItemTemplate>
        <FooterTemplate>
            </tbody>
            <tfoot><tr><td colspan="3"><asp:Label ID="lblFooterPatients" runat="server" /></td><td colspan="4">Totals:</td><td class="text-right"><asp:Label ID="lblFooterInvoiced" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterPaid" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterDue" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterCurrent" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooter30" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooter60" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooter90" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooter120" runat="server" /></td></tr></tfoot>
            </table></div>
        </FooterTemplate>
    </asp:Repeater>
    <asp:Repeater ID="rptDebtorsAgeSummaryReport" runat="server" Visible="false" OnItemDataBound="rptDebtorsAgeSummaryReport_ItemDataBound">
        <HeaderTemplate>
            <div class="table-responsive"><table class="table table-striped table-condensed report-table">
            <thead><tr><th>Patient No.</th><th>Surname</th><th>Name</th><th>Invoiced</th><th>Paid</th><th>Due</th><th>0-30 Days</th><th>30-60 Days</th><th>60-90 Days</th><th>90-120 Days</th><th>120+ Days</th></tr></thead><tbody>
        </HeaderTemplate>
        <ItemTemplate>
            <tr><td><%# Eval("PatientNum") %></td><td><%# Eval("Surname") %></td><td><%# Eval("Name") %></td><td class="text-right"><%# Eval("Invoiced", "{0:N2}") %></td><td class="text-right"><%# Eval("Paid", "{0:N2}") %></td><td class="text-right"><%# Eval("Due", "{0:N2}") %></td><td class="text-right"><%# Eval("Current", "{0:N2}") %></td><td class="text-right"><%# Eval("d30", "{0:N2}") %></td><td class="text-right"><%# Eval("d60", "{0:N2}") %></td><td class="text-right"><%# Eval("d90", "{0:N2}") %></td><td class="text-right"><%# Eval("d120", "{0:N2}") %></td></tr>
        </ItemTemplate>
        <FooterTemplate>
            </tbody>
            <tfoot><tr><td colspan="2"><asp:Label ID="lblFooterPatients" runat="server" /></td><td>Totals:</td><td class="text-right"><asp:Label ID="lblFooterInvoiced" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterPaid" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterDue" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterCurrent" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooter30" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooter60" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooter90" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooter120" runat="server" /></td></tr></tfoot>
            </table></div>
        </FooterTemplate>
    </asp:Repeater>
    <asp:Repeater ID="rptMonthEndStatementRun" runat="server" Visible="false" OnItemDataBound="rptMonthEndStatementRun_ItemDataBound">
        <HeaderTemplate>
            <div class="table-responsive"><table class="table table-striped table-condensed report-table">
            <thead><tr><th><asp:CheckBox ID="chkAll" runat="server" AutoPostBack="true" OnCheckedChanged="chkAll_CheckedChanged" ToolTip="Select all" /></th><th>Patient No.</th><th>Surname</th><th>Name</th><th>E-mail</th><th>Invoiced</th><th>Paid</th><th>Due</th><th>0-30 Days</th><th>30-60 Days</th><th>60-90 Days</th><th>90-120 Days</th><th>120+ Days</th></tr></thead><tbody>
        </HeaderTemplate>
        <ItemTemplate>
            <tr><td><asp:CheckBox ID="chkSelected" runat="server" /></td><td><asp:Label ID="lblPatientNumber" runat="server" Text='<%# Eval("PatientNum") %>' /></td><td><%# Eval("Surname") %></td><td><%# Eval("Name") %></td><td><%# Eval("Email") %></td><td class="text-right"><%# Eval("Invoiced", "{0:N2}") %></td><td class="text-right"><%# Eval("Paid", "{0:N2}") %></td><td class="text-right"><%# Eval("Due", "{0:N2}") %></td><td class="text-right"><%# Eval("Current", "{0:N2}") %></td><td class="text-right"><%# Eval("d30", "{0:N2}") %></td><td class="text-right"><%# Eval("d60", "{0:N2}") %></td><td class="text-right"><%# Eval("d90", "{0:N2}") %></td><td class="text-right"><%# Eval("d120", "{0:N2}") %></td></tr>
        </ItemTemplate>
        <FooterTemplate>
            </tbody>
            <tfoot><tr><td></td><td colspan="2"><asp:Label ID="lblFooterPatients" runat="server" /></td><td colspan="2">Totals:</td><td class="text-right"><asp:Label ID="lblFooterInvoiced" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterPaid" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterDue" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterCurrent" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooter30" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooter60" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooter90" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooter120" runat="server" /></td></tr></tfoot>
            </table></div>
        </FooterTemplate>
    </asp:Repeater>
    <asp:Repeater ID="rptDebtorsAssistedReport" runat="server" Visible="false" OnItemDataBound="rptDebtorsAssistedReport_ItemDataBound">
        <HeaderTemplate>
            <div class="table-responsive"><table class="table table-striped table-condensed report-table">
            <thead><tr><th>Patient No.</th><th>Main Member</th><th>Patient</th><th>Invoice</th><th>Invoice Date</th><th>Assistant / Specialist</th><th>Due</th><th>Due to Assistant (Incl. VAT)</th><th>VAT Amount</th><th>Due to Assistant (Excl. VAT)</th><th>Payable to Assistant</th></tr></thead><tbody>
        </HeaderTemplate>
        <ItemTemplate>
            <tr><td><%# Eval("PatientNum") %></td><td><%# Eval("MainMember") %></td><td><%# Eval("Patient") %></td><td><%# Eval("InvoiceNo") %></td><td><%# Eval("InvoiceDate", "{0:dd/MM/yyyy}") %></td><td><%# Eval("Assistant_Specialist") %></td><td class="text-right"><%# Eval("Due", "{0:N2}") %></td><td class="text-right"><%# Eval("DueToAssistantIncl", "{0:N2}") %></td><td class="text-right"><%# Eval("VAT", "{0:N2}") %></td><td class="text-right"><%# Eval("DueToAssistantExcl", "{0:N2}") %></td><td class="text-right"><%# Eval("PayableToAssistant", "{0:N2}") %></td></tr>
        </ItemTemplate>
        <FooterTemplate>
            </tbody>
            <tfoot><tr><td colspan="7"><asp:Label ID="lblFooterAssTotals" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterDueAssistantIncl" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterVAT" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterDueAssistantExcl" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterPayAssistant" runat="server" /></td></tr></tfoot>
            </table></div>
        </FooterTemplate>
    </asp:Repeater>
    <asp:Repeater ID="rptDebtorsAssistedReportSummary" runat="server" Visible="false" OnItemDataBound="rptDebtorsAssistedReportSummary_ItemDataBound">
        <HeaderTemplate>
            <div class="table-responsive"><table class="table table-striped table-condensed report-table">
            <thead><tr><th>Assistant / Specialist</th><th>Practice No.</th><th>Invoices</th><th>Due to Assistant (Incl. VAT)</th><th>VAT Amount</th><th>Due to Assistant (Excl. VAT)</th><th>Payable to Assistant</th></tr></thead><tbody>
        </HeaderTemplate>
        <ItemTemplate>
            <tr><td><%# Eval("Assistant_Specialist") %></td><td><%# Eval("AssistantPracticeNo") %></td><td><%# Eval("Invoices") %></td><td class="text-right"><%# Eval("DueToAssistantIncl", "{0:N2}") %></td><td class="text-right"><%# Eval("VAT", "{0:N2}") %></td><td class="text-right"><%# Eval("DueToAssistantExcl", "{0:N2}") %></td><td class="text-right"><%# Eval("PayableToAssistant", "{0:N2}") %></td></tr>
        </ItemTemplate>
        <FooterTemplate>
            </tbody>
            <tfoot><tr><td colspan="3">Totals:</td><td class="text-right"><asp:Label ID="lblFooterDueAssistantIncl" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterVAT" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterDueAssistantExcl" runat="server" /></td><td class="text-right"><asp:Label ID="lblFooterPayAssistant" runat="server" /></td></tr></tfoot>
            </table></div>
        </FooterTemplate>
    </asp:Repeater>
    <asp:Repeater ID="rptInvoicingListings" runat="server" Visible="false">
        <HeaderTemplate>
            <div class="table-responsive"><table class="table table-striped table-condensed report-table">
            <thead><tr><th>Invoice</th><th>Date</th><th>Patient No.</th><th>Patient</th><th>Medical Aid</th><th>Nett Amount</th><th>Assistant Fee</th><th>VAT Amount</th><th>Total Billing</th></tr></thead><tbody>
        </HeaderTemplate>
        <ItemTemplate>
            <tr><td><%# Eval("InvoiceNumber") %></td><td><%# Eval("InvoiceDate", "{0:dd/MM/yyyy}") %></td><td><%# Eval("PatientNumber") %></td><td><%# Eval("Patient") %></td><td><%# Eval("MedicalAid") %></td><td class="text-right"><%# Eval("NettAmount", "{0:N2}") %></td><td class="text-right"><%# Eval("AssistantFee", "{0:N2}") %></td><td class="text-right"><%# Eval("VatAmount", "{0:N2}") %></td><td class="text-right"><%# Eval("TotalBilling", "{0:N2}") %></td></tr>
        </ItemTemplate>
        <FooterTemplate>
            </tbody>
            </table></div>
        </FooterTemplate>
    </asp:Repeater>
    <asp:Repeater ID="rptReceiptListings" runat="server" Visible="false">
        <HeaderTemplate>
            <div class="table-responsive"><table class="table table-striped table-condensed report-table">
            <thead><tr><th>Receipt</th><th>Date</th><th>Patient No.</th><th>Patient</th><th>Medical Aid</th><th>Payment Method</th><th>Total Receipted</th><th>Paid to Assistant Fees</th></tr></thead><tbody>
        </HeaderTemplate>
        <ItemTemplate>
            <tr><td><%# Eval("ReceiptNumber") %></td><td><%# Eval("ReceiptDate", "{0:dd/MM/yyyy}") %></td><td><%# Eval("PatientNumber") %></td><td><%# Eval("Patient") %></td><td><%# Eval("MedicalAid") %></td><td><%# Eval("PaymentMethod") %></td><td class="text-right"><%# Eval("TotalReceiptedAmount", "{0:N2}") %></td><td class="text-right"><%# Eval("AmountPaidToAssistantFee", "{0:N2}") %></td></tr>
        </ItemTemplate>
        <FooterTemplate>
            </tbody>
            </table></div>
        </FooterTemplate>
    </asp:Repeater>
    <asp:Repeater ID="rptDebitListings" runat="server" Visible="false">
        <HeaderTemplate>
            <div class="table-responsive"><table class="table table-striped table-condensed report-table">
            <thead><tr><th>Debit Note</th><th>Date</th><th>Patient No.</th><th>Patient</th><th>Medical Aid</th><th>Nett Amount</th><th>VAT Amount</th><th>Total</th></tr></thead><tbody>
        </HeaderTemplate>
        <ItemTemplate>
            <tr><td><%# Eval("DebitNoteNumber") %></td><td><%# Eval("DebitNoteDate", "{0:dd/MM/yyyy}") %></td><td><%# Eval("PatientNumber") %></td><td><%# Eval("Patient") %></td><td><%# Eval("MedicalAid") %></td><td class="text-right"><%# Eval("NettAmount", "{0:N2}") %></td><td class="text-right"><%# Eval("VatAmount", "{0:N2}") %></td><td class="text-right"><%# Eval("TotalDebitNoteAmount", "{0:N2}") %></td></tr>
        </ItemTemplate>
        <FooterTemplate>
            </tbody>
            </table></div>
        </FooterTemplate>
    </asp:Repeater>
    <asp:Repeater ID="rptCreditListings" runat="server" Visible="false">
        <HeaderTemplate>
            <div class="table-responsive"><table class="table table-striped table-condensed report-table">
            <thead><tr><th>Credit Note</th><th>Date</th><th>Patient No.</th><th>Patient</th><th>Medical Aid</th><th>Nett Amount</th><th>VAT Amount</th><th>Total</th></tr></thead><tbody>
        </HeaderTemplate>
        <ItemTemplate>
            <tr><td><%# Eval("CreditNoteNumber") %></td><td><%# Eval("CreditNoteDate", "{0:dd/MM/yyyy}") %></td><td><%# Eval("PatientNumber") %></td><td><%# Eval("Patient") %></td><td><%# Eval("MedicalAid") %></td><td class="text-right"><%# Eval("NettAmount", "{0:N2}") %></td><td class="text-right"><%# Eval("VatAmount", "{0:N2}") %></td><td class="text-right"><%# Eval("TotalCreditNoteAmount", "{0:N2}") %></td></tr>
        </ItemTemplate>
        <FooterTemplate>
            </tbody>
            </table></div>
        </FooterTemplate>
    </asp:Repeater>
    <asp:Repeater ID="rptRecon" runat="server" Visible="false">
        <HeaderTemplate>
            <div class="table-responsive"><table class="table table-striped table-condensed report-table">
            <thead><tr><th>Fiscal Period</th><th>Period End</th><th>Opening Balance</th><th>Invoices</th><th>Debit Notes</th><th>Credit Notes</th><th>Receipts</th><th>Adjustments</th><th>Closing Balance</th></tr></thead><tbody>
        </HeaderTemplate>
        <ItemTemplate>
            <tr><td><%# Eval("FiscalPeriod") %></td><td><%# Eval("CalendarDate") %></td><td class="text-right"><%# Eval("OpeningBalance", "{0:N2}") %></td><td class="text-right"><%# Eval("Invoices", "{0:N2}") %></td><td class="text-right"><%# Eval("DebitNotes", "{0:N2}") %></td><td class="text-right"><%# Eval("CreditNotes", "{0:N2}") %></td><td class="text-right"><%# Eval("Receipts", "{0:N2}") %></td><td class="text-right"><%# Eval("Adjustments", "{0:N2}") %></td><td class="text-right"><%# Eval("ClosingBalance", "{0:N2}") %></td></tr>
        </ItemTemplate>
        <FooterTemplate>
            </tbody>
            </table></div>
        </FooterTemplate>
    </asp:Repeater>

    <div id="modEmailStatements" class="modal fade" tabindex="-1" role="dialog">
        <div class="modal-dialog" role="document">
            <div class="modal-content">
                <div class="modal-header">
                    <button type="button" class="close" data-dismiss="modal" aria-label="Close"><span aria-hidden="true">&times;</span></button>
                    <h4 class="modal-title">E-mail statements</h4>
                </div>
                <div class="modal-body">
                    <p>Each selected account is sent its statement at today's date.</p>
                    <div class="form-group">
                        <label>Message</label>
                        <textarea id="txtEmailBodyMessage" runat="server" class="form-control" rows="5"></textarea>
                    </div>
                    <asp:Panel ID="pnlEmailModalResult" runat="server" Visible="false" CssClass="alert alert-info">
                        <asp:Label ID="lblEmailModalResult" runat="server" />
                    </asp:Panel>
                </div>
                <div class="modal-footer">
                    <button type="button" class="btn btn-default" data-dismiss="modal">Close</button>
                    <asp:Button ID="btnModalEmailStatements" runat="server" Text="Send" CssClass="btn btn-primary" OnClick="btnModalEmailStatements_Click" />
                </div>
            </div>
        </div>
    </div>
</div>
