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
    (15, 'Health Symptoms', 'module/healthSymptoms.ascx', '', 1, 0, 0, '', ''),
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
