-- Core rows the site needs to run: the setup row, the modules with their control paths (the recIds
-- of the first eight are the values of framework_business.pNums.Module), the landing ("home")
-- canvas and a second canvas holding the sign-in module, the e-mail templates of the account jobs
-- of Core.master, the terms and privacy texts, and one administrator.

-- The site's setup (handler.ReturnSetup reads the active row). An empty securePath keeps the
-- sign-in redirects on this site and lets a registration sign in at once.
insert into pal_Setup (recId, code, customer, tradingAs, communicationEmail, sendingEmailName,
    isWebsite, licenceKey, logoUploaded, securePath, theme, vatRate, vatRegistered,
    saleQTEPrefix, saleQTENumLength, saleINVPrefix, saleINVNumLength,
    saleCRNPrefix, saleCRNNumLength, saleRCTPrefix, saleRCTNumLength,
    emailSubjectQuote, emailSubjectInvoice, emailSubjectReceipt, emailSubjectCreditNote, emailSubjectStatement,
    isActive)
values (1, 'DEMO-1', 'Demo Company', '', 'noreply@example.com', 'Demo Company',
    1, '', '', '', '', 15, 1,
    'QTE', 5, 'INV', 5,
    'CRN', 5, 'RCT', 5,
    'Quote', 'Invoice', 'Receipt', 'Credit Note', 'Statement',
    1);
do $$ begin perform setval(pg_get_serial_sequence('pal_setup', 'recid'), (select max(recId) from pal_Setup)); end $$;

-- Modules: control is the path under ~/controls/. 1-8 = pNums.Module (Setup = SetupModule = 6).
-- "Surface", "Products and Services" and "Tasks" are looked up by these names.
insert into pal_Module (recId, module, control, objectName, isActive, isPicklist, isSurfaceField, valueField, displayField) values
    (1, 'Surface', 'surface/surface.ascx', '', 1, 0, 0, '', ''),
    (2, 'Content', 'module/content.ascx', '', 1, 0, 0, '', ''),
    (3, 'Content Management', '', '', 1, 0, 0, '', ''),
    (4, 'Sales', 'module/sales.ascx', '', 1, 0, 0, '', ''),
    (5, 'Products', 'module/featuredProducts.ascx', '', 1, 0, 0, '', ''),
    (6, 'Setup', 'admin/setup.ascx', '', 1, 0, 0, '', ''),
    (7, 'Tasks', '', '', 0, 0, 0, '', ''),
    (8, 'MIOMS MAS', 'surface/surface.ascx', '', 0, 0, 0, '', ''),
    (9, 'Products and Services', 'sales/items.ascx', '', 1, 0, 0, '', ''),
    (10, 'Sign In', 'module/signin.ascx', '', 1, 0, 0, '', ''),
    (11, 'Unsubscribe', 'module/unsubscribe.ascx', '', 1, 0, 0, '', ''),
    (12, 'Calendar', 'module/calendar.ascx', '', 1, 0, 0, '', ''),
    (13, 'Cart', 'module/cart.ascx', '', 1, 0, 0, '', ''),
    (14, 'Debtors Reports', 'module/debtorsReports.ascx', '', 1, 0, 0, '', ''),
    (15, 'Health Symptoms', 'module/healthSymptoms.ascx', 'healthSymptoms', 1, 0, 1, '', ''),
    (16, 'Health History', 'module/healthHistory.ascx', 'healthHistory', 1, 0, 1, '', ''),
    (17, 'Health Listings', 'module/healthListings.ascx', 'healthListings', 1, 0, 1, '', ''),
    (18, 'Health Subjectives', 'module/healthSubjectives.ascx', 'healthSubjectives', 1, 0, 1, '', '');
do $$ begin perform setval(pg_get_serial_sequence('pal_module', 'recid'), (select max(recId) from pal_Module)); end $$;

-- Canvases: "home" (the landing canvas; the menus link Home themselves, so it is not listed) and
-- "sign-in" with the sign-in module, in the top menu and the footer.
insert into pal_Canvas (recId, name, display, externalPath, seoTitle, seoKeywords, seoDescription,
    isActive, isVisible, isVisibleFooter, isRightAligned, isPanelShown, isAccessible, isComposite,
    isDefaultToForm, isExternal, hideNavigation, isSecureLandingPage, parentId, sequence) values
    (1, 'home', 'Home', '', 'Home', '', '', 1, 0, 0, 0, 1, 1, 0, 0, 0, 0, 0, 0, 1),
    (2, 'sign-in', 'Sign In', '', 'Sign In', '', '', 1, 1, 1, 0, 1, 1, 0, 0, 0, 0, 0, 0, 2);
do $$ begin perform setval(pg_get_serial_sequence('pal_canvas', 'recid'), (select max(recId) from pal_Canvas)); end $$;

insert into pal_CanvasMetaData (canvasId, entityId, moduleId, isActive, sequence) values
    (2, 0, 10, 1, 1);

-- E-mail templates (pNums.TemplateType.Email = 1) of Core.master: found by a word of their name.
-- "Registration" comes before "Secure Registration": the plain registration mail takes the first
-- name containing "registration".
insert into pal_Template (templateName, templateTypeId, templateContent) values
    ('Registration', 1,
     '<p>Dear {name} {surname},</p><p>Thank you for registering. You can now log in with your e-mail address {email}.</p>'),
    ('Secure Registration', 1,
     '<p>Dear {name} {surname},</p><p>Thank you for registering. Please confirm your e-mail address by opening this link: <a href="{secureAuth}">{secureAuth}</a></p>'),
    ('Password Reset', 1,
     '<p>We received a request to reset your password.</p><p>Open this link within 12 hours to choose a new password: <a href="{WebAddress}/reset-me?q={encCode}">{WebAddress}/reset-me</a></p><p>If you did not ask for this, ignore this e-mail.</p>'),
    ('Contact Enquiry', 1,
     '<p>Enquiry from {ContactName} ({ContactFromEmail}):</p><p>{ContactMessageBody}</p>');

-- Texts of the terms modal (Core.master shows the active content whose title has "terms" or "privacy").
insert into pal_Content (title, contentHTML, isActive, sequence) values
    ('Terms and Conditions', '<p>These are the terms and conditions of using this site. Replace this text with your own terms.</p>', 1, 10),
    ('Privacy Policy', '<p>This is the privacy policy of this site. Replace this text with your own policy.</p>', 1, 11);

-- The administrator (pNums.UserType.Administrator = 6, set-up account). password is
-- framework_library.encryption("<encryption-key>").encryptValue(password), as the sign-in code compares it.
insert into pal_User (name, surname, email, tel, password, customerCode, userType, isActive, isSetup,
    isTermsAccepted, isReset, resetCode, cookieId, dateCreated, dateUpdated)
values ('Site', 'Administrator', 'admin@example.com', '', 'dSkFiMW0s8gj4GTfsy1N3oelxd9A0vIRIHRteKEdUd8=', 'DEMO-1', 6, 1, 1,
    1, 0, '', '', now(), now());

-- ---- calendar ----
-- Calendar: the event types an event is booked as (an event needs one) and a room to hold it in.
insert into pal_CalendarEventType (colour, name, isActive) values
    ('#3a87ad', 'Appointment', 1),
    ('#468847', 'Meeting', 1);
insert into pal_CalendarRoom (calendarEventTypes, isActive, name, sequence) values
    ('', 1, 'Consulting Room', 1);

-- ---- debtors ----
-- Debtors: a canvas on /pages/debtors-reports that holds the debtors reports module
-- (pal_Module 14, module/debtorsReports.ascx), for signed-in users.
insert into pal_Canvas (name, display, externalPath, seoTitle, seoKeywords, seoDescription,
    isActive, isVisible, isVisibleFooter, isRightAligned, isPanelShown, isAccessible, isComposite,
    isDefaultToForm, isExternal, hideNavigation, isSecureLandingPage, parentId, sequence)
select 'debtors-reports', 'Debtors Reports', '', 'Debtors Reports', '', '', 1, 0, 0, 0, 1, 1, 0, 0, 0, 0, 1, 0, 12
where not exists (select 1 from pal_Canvas where name = 'debtors-reports');
insert into pal_CanvasMetaData (canvasId, entityId, moduleId, isActive, sequence)
select c.recId, 0, 14, 1, 1 from pal_Canvas c
where c.name = 'debtors-reports'
  and not exists (select 1 from pal_CanvasMetaData m where m.canvasId = c.recId and m.moduleId = 14);

-- ---- medical ----
-- Medical: symptom types (recId = pNums.PatientType), the conditions of the health history by
-- pNums.ConditionType (1 Specified, 2 PastCurrent, 3 Social), symptoms, a medical scheme and a
-- tariff plan.
insert into pal_MedicalSymptomType (recId, symptomType) values
    (1, 'Child'),
    (2, 'Adult');
do $$ begin perform setval(pg_get_serial_sequence('pal_medicalsymptomtype', 'recid'), (select max(recId) from pal_MedicalSymptomType)); end $$;

insert into pal_MedicalSymptom (isActive, symptom, symptomType) values
    (1, 'Fever', 1),
    (1, 'Cough', 1),
    (1, 'Ear ache', 1),
    (1, 'Headache', 2),
    (1, 'Back pain', 2);

insert into pal_MedicalCondition (condition, conditionType, isActive, sequence) values
    ('Asthma', 1, 1, 1),
    ('Diabetes', 1, 1, 2),
    ('High blood pressure', 1, 1, 3),
    ('Heart disease', 1, 1, 4),
    ('Depression', 2, 1, 1),
    ('Back injury', 2, 1, 2),
    ('Smoking', 3, 1, 1),
    ('Alcohol', 3, 1, 2),
    ('Exercise', 3, 1, 3);

insert into pal_MedicalScheme (msDestinationCode, name, code) values
    ('DC001', 'General Medical Scheme', 'GMS');

insert into pal_TariffPlan (code, name) values
    ('STD', 'Standard');

-- ---- mediswitch ----
-- MediSwitch (site/MediSwitch.cs): the one setup row every gateway call and payload header reads
-- (the switch login, the practice's PCNS number and name, the name of this software), and the two e-mail
-- templates the class mails with (pNums.TemplateType.EMAIL = 1): the scheme list changes (a name with
-- "509", {changeTable}) and a queued claim answer processed later ("email queued response").
-- The gateway stand-in (stubs/MediswitchGateway) does not check the login; the password is a placeholder.
insert into pal_MSSetup (bpName, bpPCNS, package, passwd, softwareName, "user") values
    ('Demo Practice', '0123456', 'PAL', 'MEDISWITCH_PASSWORD_PLACEHOLDER', 'PAL Practice', 'PALPRACTICE');

insert into pal_Template (templateContent, templateName, templateTypeId) values
    ('<p>The medical scheme list downloaded from MediSwitch (509) changed. Changed values are red, with the old value beside them:</p>{changeTable}',
     'MediSwitch 509 Medical Scheme Update', 1),
    ('<p>MediSwitch has answered the queued claim of invoice {invoiceNo} for {patientName} {patientSurname}; the claim lines are updated.</p>',
     'MediSwitch Email Queued Response', 1);

-- ---- sales ----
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

-- ---- shop ----
-- Shop and content: a product category with two products (one featured), the picture type the
-- content pictures use (recId = pNums.PictureType), and a content row shown on the first canvas
-- through a CONTENT (pNums.Module.CONTENT = 2) entry of its meta data.
insert into pal_PictureType (recId, type) values
    (1, 'content');
do $$ begin perform setval(pg_get_serial_sequence('pal_picturetype', 'recid'), (select max(recId) from pal_PictureType)); end $$;

insert into pal_ProductCategory (category, name, isActive, parentId, sequence) values
    ('Gift Vouchers', 'vouchers', 1, 0, 1);

insert into pal_Product (productCategoryId, name, description, fileName, price, isActive, isFeatured)
select recId, 'Voucher 100', 'A gift voucher to the value of 100.', 'voucher100.png', 100, 1, 1
from pal_ProductCategory where name = 'vouchers';
insert into pal_Product (productCategoryId, name, description, fileName, price, isActive, isFeatured)
select recId, 'Voucher 250', 'A gift voucher to the value of 250.', 'voucher250.png', 250, 1, 0
from pal_ProductCategory where name = 'vouchers';

insert into pal_Content (contentHTML, title, isActive, sequence) values
    ('<h2>Welcome</h2><p>Find us at <a href="{WebAddress}/home">{WebAddress}</a>.</p>', 'Welcome', 1, 1);

insert into pal_CanvasMetaData (canvasId, entityId, moduleId, isActive, sequence)
select c.recId, (select max(recId) from pal_Content where title = 'Welcome'), 2, 1, 1
from pal_Canvas c
where not exists (select 1 from pal_CanvasMetaData m where m.canvasId = c.recId and m.moduleId = 2)
order by c.recId
limit 1;

-- The cart's quote request mails, found by "quote" in their name: pNums.TemplateType.User (2) goes
-- to the office, pNums.TemplateType.Custom (3) to the customer. {orderItems} is the table of the
-- order's lines; the other codes are fields of the user and the order.
insert into pal_Template (templateName, templateTypeId, templateContent) values
    ('Quote Request', 2,
     '<p>Quote request {orderRef} from {name} {surname} ({email}, {tel}):</p>{orderItems}<p>Total: {orderTotal}</p>'),
    ('Quote Request Received', 3,
     '<p>Dear {name},</p><p>Thank you for your quote request {orderRef}. We will be in touch shortly.</p>{orderItems}<p>Total: {orderTotal}</p>');

-- ---- surface ----
-- Surface apps: the field types (recId = the value of framework_business.pNums.FieldType, see
-- framework_business/pNums/surface.cs), the date types (pNums.SurfaceDateType), the actions a field
-- can run (the code matches them by their text: VAT, Age, Gender, Copy), a few picklists, and the
-- Surface module (pNums.Module.Surface) whose control is the template of every surface app.
insert into pal_SurfaceFieldType (recId, surfaceFieldType, isActive) values
    (1, 'Tab', 1),
    (2, 'Group', 1),
    (3, 'Text', 1),
    (4, 'Number (counter)', 1),
    (5, 'Decimal number', 1),
    (6, 'Picklist', 1),
    (7, 'Date', 1),
    (8, 'Button', 1),
    (9, 'Radio buttons', 1),
    (10, 'Text label', 1),
    (11, 'Surface grid', 1),
    (12, 'Calculation', 1),
    (13, 'Relational field', 1),
    (14, 'Hyperlink', 1),
    (15, 'Checkbox list', 1),
    (16, 'Action group', 1),
    (17, 'Checkbox', 1),
    (18, 'Content', 1),
    (19, 'Currency', 1),
    (20, 'Text area', 1),
    (21, 'Checkbox list across', 1),
    (22, 'Map', 1),
    (23, 'Mediswitch MSV', 1),
    (24, 'Composite', 1),
    (25, 'Picture upload', 1),
    (26, 'Address', 1),
    (27, 'Map location', 1),
    (28, 'Controls field', 1),
    (29, 'Label value', 1);
do $$ begin perform setval(pg_get_serial_sequence('pal_surfacefieldtype', 'recid'), (select max(recId) from pal_SurfaceFieldType)); end $$;

insert into pal_SurfaceDateType (recId, surfaceDateType, isActive) values
    (1, 'Date (dd/mm/yyyy)', 1),
    (2, 'Month and year', 1);
do $$ begin perform setval(pg_get_serial_sequence('pal_surfacedatetype', 'recid'), (select max(recId) from pal_SurfaceDateType)); end $$;

insert into pal_SurfaceActionType (recId, actionType, isActive) values
    (1, 'Calculate', 1),
    (2, 'Copy', 1);
do $$ begin perform setval(pg_get_serial_sequence('pal_surfaceactiontype', 'recid'), (select max(recId) from pal_SurfaceActionType)); end $$;

insert into pal_SurfaceAction (recId, action, actionType, isActive) values
    (1, 'VAT', 1, 1),
    (2, 'Age', 1, 1),
    (3, 'Gender', 1, 1),
    (4, 'Copy', 2, 1);
do $$ begin perform setval(pg_get_serial_sequence('pal_surfaceaction', 'recid'), (select max(recId) from pal_SurfaceAction)); end $$;

insert into pal_SurfaceLookupCategory (recId, lookupCategory, isActive) values
    (1, 'Yes / No', 1),
    (2, 'Title', 1),
    (3, 'Gender', 1);
do $$ begin perform setval(pg_get_serial_sequence('pal_surfacelookupcategory', 'recid'), (select max(recId) from pal_SurfaceLookupCategory)); end $$;

insert into pal_SurfaceLookup (categoryId, display, wantsReason) values
    (1, 'Yes', 0),
    (1, 'No', 0),
    (2, 'Mr', 0),
    (2, 'Mrs', 0),
    (2, 'Ms', 0),
    (2, 'Dr', 0),
    (2, 'Other', 1),
    (3, 'Male', 0),
    (3, 'Female', 0);

-- The Surface module (db/seed.sql has it too; this keeps the surface apps working on their own).
insert into pal_Module (recId, module, control, objectName, isActive, isPicklist, isSurfaceField, valueField, displayField)
values (1, 'Surface', 'surface/surface.ascx', '', 1, 0, 0, '', '')
on conflict (recId) do nothing;

-- The mail the administrator gets when a user who registered on the site saves a surface item
-- (controls/surface/surface.ascx SendRegistrationEmail fills these tokens).
insert into pal_Template (templateName, templateTypeId, templateContent) values
    ('Patient Registration Notification', 1,
     '<p>A new patient has registered on {WebAddress}:</p><p>{FirstName} {Surname}<br/>E-mail: {Email}<br/>Patient number: {PatientNumber}<br/>Contact number: {ContactNumber}<br/>Registered: {RegistrationDate}</p>');
