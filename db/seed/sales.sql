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

-- Document templates (no template type: xSales finds them by name, and the mail lookups by type pass them by): the HTML documents xSales.CreateSalesDocument writes.
insert into pal_Template (templateName, templateTypeId, templateContent) values
('Sales Invoice Document Template', 0,
 '<html><head><meta charset="utf-8" /><title>{Document Type} {Document Number}</title><style>body{font-family:Arial,sans-serif;font-size:13px} table{border-collapse:collapse;width:100%} th,td{border-bottom:1px solid #ccc;padding:4px;text-align:left} .amount{text-align:right}</style></head><body>'
 || '<div>{Logo}</div><h1>{Document Type} {Document Number}</h1>'
 || '<p><strong>{Company Name}</strong><br/>{Company Email}</p>'
 || '<p>To: <strong>{Contact Name}</strong><br/>{Contact Address}<br/>VAT number: {Contact VAT Number}<br/>Account: {Account Number}</p>'
 || '<p>Date: {Document Date}<br/>Due date: {Due Date}<br/>Reference: {Reference}</p>'
 || '<table><thead><tr><th>Date</th><th>Code</th><th>Description</th><th class="amount">Qty</th><th class="amount">Unit price</th><th class="amount">Amount</th></tr></thead><tbody>{Lines}</tbody></table>'
 || '<p class="amount">Sub total: R {Sub Total}<br/>VAT @ {VAT Rate}%: R {VAT}<br/><strong>Total: R {Total}</strong><br/>Paid: R {Allocated}<br/><strong>Amount due: R {Amount Due}</strong></p>'
 || '<p>{Extra Note}</p></body></html>'),
('Sales Quote Document Template', 0,
 '<html><head><meta charset="utf-8" /><title>{Document Type} {Document Number}</title><style>body{font-family:Arial,sans-serif;font-size:13px} table{border-collapse:collapse;width:100%} th,td{border-bottom:1px solid #ccc;padding:4px;text-align:left} .amount{text-align:right}</style></head><body>'
 || '<div>{Logo}</div><h1>{Document Type} {Document Number}</h1>'
 || '<p><strong>{Company Name}</strong><br/>{Company Email}</p>'
 || '<p>To: <strong>{Contact Name}</strong><br/>{Contact Address}</p>'
 || '<p>Date: {Document Date}<br/>Valid until: {Due Date}<br/>Reference: {Reference}</p>'
 || '<table><thead><tr><th>Date</th><th>Code</th><th>Description</th><th class="amount">Qty</th><th class="amount">Unit price</th><th class="amount">Amount</th></tr></thead><tbody>{Lines}</tbody></table>'
 || '<p class="amount">Sub total: R {Sub Total}<br/>VAT @ {VAT Rate}%: R {VAT}<br/><strong>Total: R {Total}</strong></p>'
 || '<p>{Extra Note}</p></body></html>'),
('Sales Receipt Document Template', 0,
 '<html><head><meta charset="utf-8" /><title>{Document Type} {Document Number}</title><style>body{font-family:Arial,sans-serif;font-size:13px} table{border-collapse:collapse;width:100%} th,td{border-bottom:1px solid #ccc;padding:4px;text-align:left} .amount{text-align:right}</style></head><body>'
 || '<div>{Logo}</div><h1>{Document Type} {Document Number}</h1>'
 || '<p><strong>{Company Name}</strong><br/>{Company Email}</p>'
 || '<p>Received from: <strong>{Contact Name}</strong><br/>{Contact Address}</p>'
 || '<p>Date: {Document Date}<br/>Reference: {Reference}</p>'
 || '<table><thead><tr><th>Date</th><th>Description</th><th class="amount">Amount</th></tr></thead><tbody>{Lines}</tbody></table>'
 || '<p class="amount"><strong>Received: R {Total}</strong><br/>Allocated: R {Allocated}<br/>Unallocated: R {Amount Due}</p>'
 || '<p>Balance of your account: R {Balance}</p><p>{Extra Note}</p></body></html>'),
('Sales Credit Note Document Template', 0,
 '<html><head><meta charset="utf-8" /><title>{Document Type} {Document Number}</title><style>body{font-family:Arial,sans-serif;font-size:13px} table{border-collapse:collapse;width:100%} th,td{border-bottom:1px solid #ccc;padding:4px;text-align:left} .amount{text-align:right}</style></head><body>'
 || '<div>{Logo}</div><h1>{Document Type} {Document Number}</h1>'
 || '<p><strong>{Company Name}</strong><br/>{Company Email}</p>'
 || '<p>To: <strong>{Contact Name}</strong><br/>{Contact Address}<br/>VAT number: {Contact VAT Number}</p>'
 || '<p>Date: {Document Date}<br/>Reference: {Reference}</p>'
 || '<table><thead><tr><th>Date</th><th>Description</th><th class="amount">Amount</th></tr></thead><tbody>{Lines}</tbody></table>'
 || '<p class="amount">Sub total: R {Sub Total}<br/>VAT @ {VAT Rate}%: R {VAT}<br/><strong>Credit: R {Total}</strong><br/>Allocated: R {Allocated}<br/>Unallocated: R {Amount Due}</p>'
 || '<p>{Extra Note}</p></body></html>'),
('Sales Statement Document Template', 0,
 '<html><head><meta charset="utf-8" /><title>{Document Type} {Contact Name}</title><style>body{font-family:Arial,sans-serif;font-size:13px} table{border-collapse:collapse;width:100%} th,td{border-bottom:1px solid #ccc;padding:4px;text-align:left} .amount{text-align:right}</style></head><body>'
 || '<div>{Logo}</div><h1>{Document Type}</h1>'
 || '<p><strong>{Company Name}</strong><br/>{Company Email}</p>'
 || '<p>To: <strong>{Contact Name}</strong><br/>{Contact Address}<br/>Account: {Account Number}</p>'
 || '<p>Period: {Date From} to {Date To}<br/>Prepared: {Prepared Date}</p>'
 || '<table><thead><tr><th>Date</th><th>Number</th><th>Description</th><th class="amount">Debit</th><th class="amount">Credit</th><th class="amount">Balance</th></tr></thead><tbody>{Lines}</tbody></table>'
 || '<p class="amount">Balance brought forward: R {Opening Balance}<br/><strong>Balance due: R {Closing Balance}</strong></p></body></html>');

-- The Contacts surface app the sales module takes its contacts from (controls_module_sales,
-- xSales.SetSalesContact): a tab, a group and the text fields whose names end in the words the code
-- looks for (tab_group_field, as the surface designer names them), and one contact.
insert into pal_Surface (name, surface, isActive, isPublished, dateCreated) values ('Contacts', 'Contacts', 1, 1, now());
insert into pal_SurfaceField (surfaceId, parentId, surfaceFieldTypeId, surfaceFieldName, surfaceFieldDisplay, sequence, isActive, isGrid, length, lookupCategory, surfaceDateTypeId)
select s.recId, 0, 1, 'Contact', 'Contact', 1, 1, 0, 0, 0, 0 from pal_Surface s where s.name = 'Contacts';
insert into pal_SurfaceField (surfaceId, parentId, surfaceFieldTypeId, surfaceFieldName, surfaceFieldDisplay, sequence, isActive, isGrid, length, lookupCategory, surfaceDateTypeId)
select f.surfaceId, f.recId, 2, 'Contact_Details', 'Details', 2, 1, 0, 0, 0, 0
from pal_SurfaceField f join pal_Surface s on s.recId = f.surfaceId where s.name = 'Contacts' and f.surfaceFieldName = 'Contact';
insert into pal_SurfaceField (surfaceId, parentId, surfaceFieldTypeId, surfaceFieldName, surfaceFieldDisplay, sequence, isActive, isGrid, length, lookupCategory, surfaceDateTypeId)
select g.surfaceId, g.recId, 3, 'Contact_Details_' || v.name, v.display, v.seq, 1, 1, 100, 0, 0
from pal_SurfaceField g join pal_Surface s on s.recId = g.surfaceId
cross join (values ('ContactName', 'Contact Name', 3), ('Title', 'Title', 4), ('Initials', 'Initials', 5), ('Surname', 'Surname', 6),
    ('EmailAddress', 'Email Address', 7), ('EmailCC', 'Email CC', 8), ('PostalAddress', 'Postal Address', 9),
    ('VATNumber', 'VAT Number', 10), ('AccountNumber', 'Account Number', 11)) as v(name, display, seq)
where s.name = 'Contacts' and g.surfaceFieldName = 'Contact_Details';

insert into pal_SurfaceItem (surfaceId, isActive, isDeleted, isWizardCompleted, lastTabCompleted, createdBy, updatedBy, userLink, dateCreated, dateUpdated)
select recId, 1, 0, 1, 0, 0, 0, 0, now(), now() from pal_Surface where name = 'Contacts';
insert into pal_SurfaceFieldData (surfaceId, surfaceItemId, surfaceFieldId, surfaceFieldValueChar)
select f.surfaceId, i.recId, f.recId, v.value
from pal_SurfaceField f join pal_Surface s on s.recId = f.surfaceId join pal_SurfaceItem i on i.surfaceId = s.recId
join (values ('ContactName', 'Demo Contact'), ('Title', 'Mr'), ('Initials', 'D'), ('Surname', 'Contact'),
    ('EmailAddress', 'contact@example.com'), ('PostalAddress', '1 Main Road, Cape Town'),
    ('VATNumber', '4000000001'), ('AccountNumber', 'ACC001')) as v(name, value) on f.surfaceFieldName = 'Contact_Details_' || v.name
where s.name = 'Contacts';

-- Canvases on /pages/NAME: the sales module (pNums.Module.Sales = 4) and the products and services
-- list (module 9), both for signed-in users.
insert into pal_Canvas (name, display, externalPath, seoTitle, seoKeywords, seoDescription,
    isActive, isVisible, isVisibleFooter, isRightAligned, isPanelShown, isAccessible, isComposite,
    isDefaultToForm, isExternal, hideNavigation, isSecureLandingPage, parentId, sequence) values
    ('sales', 'Sales', '', 'Sales', '', '', 1, 0, 0, 0, 1, 1, 0, 0, 0, 0, 1, 0, 10),
    ('products-and-services', 'Products and Services', '', 'Products and Services', '', '', 1, 0, 0, 0, 1, 1, 0, 0, 0, 0, 1, 0, 11);
insert into pal_CanvasMetaData (canvasId, entityId, moduleId, isActive, sequence)
select recId, 0, case name when 'sales' then 4 else 9 end, 1, 1 from pal_Canvas where name in ('sales', 'products-and-services');
