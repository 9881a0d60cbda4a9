-- Sales: the item types of the products and services list (controls/sales/items.ascx), the VAT and
-- document numbering of the setup row, and the e-mail and document templates that
-- framework_library/xSales.cs fills (their {placeholders} are listed there).

insert into pal_SalesItemType (itemType, isActive) values
    ('Product', 1),
    ('Service', 1);

-- The sales module and the items list read the VAT rate and the registration from the active setup
-- row; the document numbers take their prefix and length from it.
update pal_Setup set
    vatRate = 15, vatRegistered = 1,
    saleINVPrefix = 'INV', saleINVNumLength = 5,
    saleQTEPrefix = 'QTE', saleQTENumLength = 5,
    saleRCTPrefix = 'RCT', saleRCTNumLength = 5,
    saleCRNPrefix = 'CRN', saleCRNNumLength = 5
where isActive = 1;

-- E-mail templates (pNums.TemplateType.Email): the body the send dialogs open with.
insert into pal_Template (templateName, templateTypeId, templateContent) values
('Sales Quote E-mail Template', 1,
 '<p>Dear {Contact Name},</p><p>Please find attached our quote {Document Number} of {Document Date} for R {Amount}, valid until {Due Date}.</p><p>Kind regards,<br/>{Company Name}<br/>{Company Email}</p>'),
('Sales Invoice E-mail Template', 1,
 '<p>Dear {Contact Name},</p><p>Please find attached tax invoice {Document Number} of {Document Date} for R {Amount}, due on {Due Date}.</p><p>The balance of your account is R {Balance}.</p><p>Kind regards,<br/>{Company Name}<br/>{Company Email}</p>'),
('Sales Receipt E-mail Template', 1,
 '<p>Dear {Contact Name},</p><p>Thank you for your payment of R {Amount}. Please find attached receipt {Document Number} of {Document Date}.</p><p>The balance of your account is R {Balance}.</p><p>Kind regards,<br/>{Company Name}<br/>{Company Email}</p>'),
('Sales Credit Note E-mail Template', 1,
 '<p>Dear {Contact Name},</p><p>Please find attached credit note {Document Number} of {Document Date} for R {Amount}.</p><p>The balance of your account is R {Balance}.</p><p>Kind regards,<br/>{Company Name}<br/>{Company Email}</p>'),
('Sales Statement E-mail Template', 1,
 '<p>Dear {Contact Name},</p><p>Please find attached the statement of your account with {Company Name}. The balance of your account is R {Balance}.</p><p>Kind regards,<br/>{Company Name}<br/>{Company Email}</p>');

-- Document templates (pNums.TemplateType.Custom): the HTML documents xSales.CreateSalesDocument writes.
insert into pal_Template (templateName, templateTypeId, templateContent) values
('Sales Invoice Document Template', 3,
 '<html><head><meta charset="utf-8" /><title>{Document Type} {Document Number}</title><style>body{font-family:Arial,sans-serif;font-size:13px} table{border-collapse:collapse;width:100%} th,td{border-bottom:1px solid #ccc;padding:4px;text-align:left} .amount{text-align:right}</style></head><body>'
 || '<div>{Logo}</div><h1>{Document Type} {Document Number}</h1>'
 || '<p><strong>{Company Name}</strong><br/>{Company Email}</p>'
 || '<p>To: <strong>{Contact Name}</strong><br/>{Contact Address}<br/>VAT number: {Contact VAT Number}<br/>Account: {Account Number}</p>'
 || '<p>Date: {Document Date}<br/>Due date: {Due Date}<br/>Reference: {Reference}</p>'
 || '<table><thead><tr><th>Date</th><th>Code</th><th>Description</th><th class="amount">Qty</th><th class="amount">Unit price</th><th class="amount">Amount</th></tr></thead><tbody>{Lines}</tbody></table>'
 || '<p class="amount">Sub total: R {Sub Total}<br/>VAT @ {VAT Rate}%: R {VAT}<br/><strong>Total: R {Total}</strong><br/>Paid: R {Allocated}<br/><strong>Amount due: R {Amount Due}</strong></p>'
 || '<p>{Extra Note}</p></body></html>'),
('Sales Quote Document Template', 3,
 '<html><head><meta charset="utf-8" /><title>{Document Type} {Document Number}</title><style>body{font-family:Arial,sans-serif;font-size:13px} table{border-collapse:collapse;width:100%} th,td{border-bottom:1px solid #ccc;padding:4px;text-align:left} .amount{text-align:right}</style></head><body>'
 || '<div>{Logo}</div><h1>{Document Type} {Document Number}</h1>'
 || '<p><strong>{Company Name}</strong><br/>{Company Email}</p>'
 || '<p>To: <strong>{Contact Name}</strong><br/>{Contact Address}</p>'
 || '<p>Date: {Document Date}<br/>Valid until: {Due Date}<br/>Reference: {Reference}</p>'
 || '<table><thead><tr><th>Date</th><th>Code</th><th>Description</th><th class="amount">Qty</th><th class="amount">Unit price</th><th class="amount">Amount</th></tr></thead><tbody>{Lines}</tbody></table>'
 || '<p class="amount">Sub total: R {Sub Total}<br/>VAT @ {VAT Rate}%: R {VAT}<br/><strong>Total: R {Total}</strong></p>'
 || '<p>{Extra Note}</p></body></html>'),
('Sales Receipt Document Template', 3,
 '<html><head><meta charset="utf-8" /><title>{Document Type} {Document Number}</title><style>body{font-family:Arial,sans-serif;font-size:13px} table{border-collapse:collapse;width:100%} th,td{border-bottom:1px solid #ccc;padding:4px;text-align:left} .amount{text-align:right}</style></head><body>'
 || '<div>{Logo}</div><h1>{Document Type} {Document Number}</h1>'
 || '<p><strong>{Company Name}</strong><br/>{Company Email}</p>'
 || '<p>Received from: <strong>{Contact Name}</strong><br/>{Contact Address}</p>'
 || '<p>Date: {Document Date}<br/>Reference: {Reference}</p>'
 || '<table><thead><tr><th>Date</th><th>Description</th><th class="amount">Amount</th></tr></thead><tbody>{Lines}</tbody></table>'
 || '<p class="amount"><strong>Received: R {Total}</strong><br/>Allocated: R {Allocated}<br/>Unallocated: R {Amount Due}</p>'
 || '<p>Balance of your account: R {Balance}</p><p>{Extra Note}</p></body></html>'),
('Sales Credit Note Document Template', 3,
 '<html><head><meta charset="utf-8" /><title>{Document Type} {Document Number}</title><style>body{font-family:Arial,sans-serif;font-size:13px} table{border-collapse:collapse;width:100%} th,td{border-bottom:1px solid #ccc;padding:4px;text-align:left} .amount{text-align:right}</style></head><body>'
 || '<div>{Logo}</div><h1>{Document Type} {Document Number}</h1>'
 || '<p><strong>{Company Name}</strong><br/>{Company Email}</p>'
 || '<p>To: <strong>{Contact Name}</strong><br/>{Contact Address}<br/>VAT number: {Contact VAT Number}</p>'
 || '<p>Date: {Document Date}<br/>Reference: {Reference}</p>'
 || '<table><thead><tr><th>Date</th><th>Description</th><th class="amount">Amount</th></tr></thead><tbody>{Lines}</tbody></table>'
 || '<p class="amount">Sub total: R {Sub Total}<br/>VAT @ {VAT Rate}%: R {VAT}<br/><strong>Credit: R {Total}</strong><br/>Allocated: R {Allocated}<br/>Unallocated: R {Amount Due}</p>'
 || '<p>{Extra Note}</p></body></html>'),
('Sales Statement Document Template', 3,
 '<html><head><meta charset="utf-8" /><title>{Document Type} {Contact Name}</title><style>body{font-family:Arial,sans-serif;font-size:13px} table{border-collapse:collapse;width:100%} th,td{border-bottom:1px solid #ccc;padding:4px;text-align:left} .amount{text-align:right}</style></head><body>'
 || '<div>{Logo}</div><h1>{Document Type}</h1>'
 || '<p><strong>{Company Name}</strong><br/>{Company Email}</p>'
 || '<p>To: <strong>{Contact Name}</strong><br/>{Contact Address}<br/>Account: {Account Number}</p>'
 || '<p>Period: {Date From} to {Date To}<br/>Prepared: {Prepared Date}</p>'
 || '<table><thead><tr><th>Date</th><th>Number</th><th>Description</th><th class="amount">Debit</th><th class="amount">Credit</th><th class="amount">Balance</th></tr></thead><tbody>{Lines}</tbody></table>'
 || '<p class="amount">Balance brought forward: R {Opening Balance}<br/><strong>Balance due: R {Closing Balance}</strong></p></body></html>');
