-- MediSwitch (010_part/src/MediSwitch.cs): the one setup row every gateway call and payload header reads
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
