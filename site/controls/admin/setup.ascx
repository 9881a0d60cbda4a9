<%@ Control Language="C#" Inherits="controls_admin_setup" %>
<p><asp:Label ID="lblResult" runat="server" Visible="false" /></p>
<asp:Panel ID="pnlSetup" runat="server">
    <asp:Panel ID="pnlCompanyDetails" runat="server">
        <h3>My Company Details</h3>
        <table>
            <tr><td><asp:Label ID="lblCustomer" runat="server" AssociatedControlID="txtCustomer" Text="Company" /></td><td><asp:TextBox ID="txtCustomer" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblTradingAs" runat="server" AssociatedControlID="txtTradingAs" Text="Trading as" /></td><td><asp:TextBox ID="txtTradingAs" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblCommunicationEmail" runat="server" AssociatedControlID="txtCommunicationEmail" Text="E-mails are sent from" /></td><td><asp:TextBox ID="txtCommunicationEmail" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblSendingEmailName" runat="server" AssociatedControlID="txtSendingEmailName" Text="Sender name" /></td><td><asp:TextBox ID="txtSendingEmailName" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblSecurePath" runat="server" AssociatedControlID="txtSecurePath" Text="Secure address" /></td><td><asp:TextBox ID="txtSecurePath" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblTheme" runat="server" AssociatedControlID="txtTheme" Text="Theme" /></td><td><asp:TextBox ID="txtTheme" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblLogoCaption" runat="server" AssociatedControlID="fuLogo" Text="Logo" /></td><td><asp:Label ID="lblLogo" runat="server" /> <asp:FileUpload ID="fuLogo" runat="server" /></td></tr>
            <tr><td></td><td><asp:CheckBox ID="chkIsWebsite" runat="server" Text="Website" /></td></tr>
            <tr><td></td><td><asp:CheckBox ID="chkVatRegistered" runat="server" Text="VAT registered" /></td></tr>
            <tr><td><asp:Label ID="lblVatRate" runat="server" AssociatedControlID="txtVatRate" Text="VAT rate (%)" /></td><td><asp:TextBox ID="txtVatRate" runat="server" /></td></tr>
        </table>
        <h4>Numbering</h4>
        <table>
            <tr><th></th><th>Prefix</th><th>Digits</th><th>Next number</th></tr>
            <tr><td>Quotes</td><td><asp:TextBox ID="txtSaleQTEPrefix" runat="server" /></td><td><asp:TextBox ID="txtSaleQTENumLength" runat="server" /></td><td><asp:TextBox ID="txtSaleQTENextNum" runat="server" /></td></tr>
            <tr><td>Invoices</td><td><asp:TextBox ID="txtSaleINVPrefix" runat="server" /></td><td><asp:TextBox ID="txtSaleINVNumLength" runat="server" /></td><td><asp:TextBox ID="txtSaleINVNextNum" runat="server" /></td></tr>
            <tr><td>Credit notes</td><td><asp:TextBox ID="txtSaleCRNPrefix" runat="server" /></td><td><asp:TextBox ID="txtSaleCRNNumLength" runat="server" /></td><td><asp:TextBox ID="txtSaleCRNNextNum" runat="server" /></td></tr>
            <tr><td>Receipts</td><td><asp:TextBox ID="txtSaleRCTPrefix" runat="server" /></td><td><asp:TextBox ID="txtSaleRCTNumLength" runat="server" /></td><td><asp:TextBox ID="txtSaleRCTNextNum" runat="server" /></td></tr>
        </table>
    </asp:Panel>
    <asp:Panel ID="pnlEmailTemplates" runat="server">
        <h3>E-mail subjects</h3>
        <table>
            <tr><td><asp:Label ID="lblEmailSubjectQuote" runat="server" AssociatedControlID="txtEmailSubjectQuote" Text="Quote" /></td><td><asp:TextBox ID="txtEmailSubjectQuote" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblEmailSubjectInvoice" runat="server" AssociatedControlID="txtEmailSubjectInvoice" Text="Invoice" /></td><td><asp:TextBox ID="txtEmailSubjectInvoice" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblEmailSubjectReceipt" runat="server" AssociatedControlID="txtEmailSubjectReceipt" Text="Receipt" /></td><td><asp:TextBox ID="txtEmailSubjectReceipt" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblEmailSubjectCreditNote" runat="server" AssociatedControlID="txtEmailSubjectCreditNote" Text="Credit note" /></td><td><asp:TextBox ID="txtEmailSubjectCreditNote" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblEmailSubjectStatement" runat="server" AssociatedControlID="txtEmailSubjectStatement" Text="Statement" /></td><td><asp:TextBox ID="txtEmailSubjectStatement" runat="server" /></td></tr>
        </table>
    </asp:Panel>
    <asp:Panel ID="pnlLicenseInformation" runat="server">
        <h3>License Information</h3>
        <table>
            <tr><td>Customer code</td><td><asp:Label ID="lblCode" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblLicenceKey" runat="server" AssociatedControlID="txtLicenceKey" Text="Licence key" /></td><td><asp:TextBox ID="txtLicenceKey" runat="server" /></td></tr>
        </table>
    </asp:Panel>
    <asp:Button ID="btnSave" runat="server" Text="Save" CausesValidation="false" OnClick="btnSave_Click" />
</asp:Panel>
