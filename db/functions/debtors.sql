-- Debtors: the views and functions behind the debtors reports (controls/module/debtorsReports.ascx)
-- and the statements of framework_library/xDebtors.cs.
--
-- The debtors ledger is pal_Account: one row a transaction line of a patient's account (oAccount),
-- grouped by patientNumber. Its columns are read as follows:
--   procedureType  the transaction type, the codes of pal_Sales.itemType: TI tax invoice, DN debit note,
--                  CN credit note, PM receipt (payment), PR payment reversal; any other code is an adjustment.
--   invoiceNo      the number of the document the line belongs to (invoice, note or receipt number).
--   dateOfService  the transaction date; amount the signed amount incl. VAT (invoices and debit notes
--                  positive, credit notes and receipts negative, a reversal positive), so the balance of
--                  an account is the plain sum of its lines.
--   liableMed / liablePat  the medical scheme's and the patient's part of an invoice line.
--   modifier1 0008 or 0009 marks an assistant's fee line; modifier2 is then the assistant's practice
--                  number and modifier3 the assistant's name (as MediSwitch.cs sends them).
--   procedureDescription on a receipt line: the payment method.
-- VAT: the amounts include VAT at pal_Setup.vatRate (a percentage) when pal_Setup.vatRegistered is set.
--
-- Payments are matched to what is owed the way a balance-forward account is settled: the credits of
-- an account (receipts, credit notes) pay its debit documents (invoices, debit notes, reversals) oldest
-- first. A debit document's part that is still unpaid is an open item; open items are aged by their date
-- into 0-29 days (Current), 30-59 (d30), 60-89 (d60), 90-119 (d90) and 120 days and more (d120).

-- The VAT rate in force (0 when the practice is not registered for VAT).
create or replace function debtors_vat_rate()
returns numeric as $$
    select coalesce((select case when coalesce(s.vatRegistered, 0) = 1 then coalesce(s.vatRate, 0) else 0 end
                     from pal_Setup s
                     order by coalesce(s.isActive, 0) desc, s.recId
                     limit 1), 0);
$$ language sql stable;

-- The VAT part of an amount that includes VAT at the given rate.
create or replace function debtors_vat_of(amount numeric, rate numeric)
returns numeric as $$
    select case when rate > 0 then round(amount * rate / (100 + rate), 2) else 0 end;
$$ language sql immutable;

-- Who an account is: its patient and the main member who pays it, from the newest invoice line of
-- the patient (the newest line of any kind when there is no invoice).
create or replace view v_DebtorsPatient as
select distinct on (coalesce(a.patientNumber, 0))
       coalesce(a.patientNumber, 0) as patientNumber,
       coalesce(a.surfaceItemId, 0) as surfaceItemId,
       coalesce(nullif(a.surname, ''), a.patientSurname, '') as surname,
       coalesce(nullif(a.name, ''), a.patientName, '') as name,
       trim(coalesce(a.title, '') || ' ' || coalesce(a.initials, '') || ' ' || coalesce(a.surname, '')) as mainMember,
       trim(coalesce(a.patientName, '') || ' ' || coalesce(a.patientSurname, '')) as patient,
       coalesce(a.medAidName, '') as medicalAid,
       coalesce(a.medAidNumber, '') as medicalAidNo,
       coalesce(a.email, '') as email
from pal_Account a
order by coalesce(a.patientNumber, 0),
         (upper(coalesce(a.procedureType, '')) = 'TI') desc,
         a.dateOfService desc nulls last, a.sequence desc nulls last, a.recId desc;

-- The documents of the ledger: the lines of one document (type + number) of a patient added up. A line
-- without a document number stands alone.
create or replace view v_DebtorsDocument as
select coalesce(a.patientNumber, 0) as patientNumber,
       upper(coalesce(a.procedureType, '')) as transactionType,
       coalesce(nullif(a.invoiceNo, ''), '#' || a.recId) as documentKey,
       coalesce(a.invoiceNo, '') as documentNo,
       min(a.dateOfService) as documentDate,
       min(a.recId) as firstRecId,
       sum(coalesce(a.amount, 0)) as amount,
       sum(coalesce(a.liableMed, 0)) as liableMed,
       sum(coalesce(a.liablePat, 0)) as liablePat,
       sum(case when coalesce(a.modifier1, '') in ('0008', '0009') then coalesce(a.amount, 0) else 0 end) as assistantFee,
       max(coalesce(a.procedureDescription, '')) filter (where upper(coalesce(a.procedureType, '')) in ('PM', 'PR')) as paymentMethod
from pal_Account a
group by coalesce(a.patientNumber, 0), upper(coalesce(a.procedureType, '')),
         coalesce(nullif(a.invoiceNo, ''), '#' || a.recId), coalesce(a.invoiceNo, '');

-- Each debit document dated on or before ageDate with the part of it the credits up to that date have
-- not paid (outstanding) and its age in days at ageDate.
create or replace function debtors_open_items(ageDate timestamp)
returns table (patientNumber integer, transactionType text, documentKey text, documentNo text, documentDate timestamp,
               amount numeric, outstanding numeric, liableMed numeric, liablePat numeric,
               assistantFee numeric, days integer) as $$
    with d as (
        select * from v_DebtorsDocument x where x.documentDate < (ageDate::date + 1)
    ),
    credit as (
        select x.patientNumber, -sum(x.amount) as total from d x where x.amount < 0 group by x.patientNumber
    ),
    debit as (
        select x.*, sum(x.amount) over (partition by x.patientNumber order by x.documentDate, x.firstRecId
                                        rows between unbounded preceding and current row) as cumulative
        from d x where x.amount > 0
    )
    select b.patientNumber, b.transactionType, b.documentKey, b.documentNo, b.documentDate, b.amount,
           greatest(0, least(b.amount, b.cumulative - coalesce(c.total, 0))),
           b.liableMed, b.liablePat, b.assistantFee,
           (ageDate::date - b.documentDate::date)
    from debit b left join credit c on c.patientNumber = b.patientNumber;
$$ language sql stable;

-- The age analysis of every account at ageDate: what was invoiced and paid up to then, the balance (Due),
-- the open items by age, the part of them the scheme (LiableS) and the patient (LiableP) owe, and the
-- credits that no debit was left to take (Unallocated).
create or replace function debtors_age_analysis(ageDate timestamp)
returns table ("PatientNum" integer, "Surname" text, "Name" text, "MainMember" text, "Patient" text,
               "MedicalAid" text, "MedicalAidNo" text, "Email" text,
               "LiableP" numeric, "LiableS" numeric, "Unallocated" numeric,
               "Invoiced" numeric, "Paid" numeric, "Due" numeric,
               "Current" numeric, "d30" numeric, "d60" numeric, "d90" numeric, "d120" numeric) as $$
    with d as (
        select * from v_DebtorsDocument x where x.documentDate < (ageDate::date + 1)
    ),
    totals as (
        select x.patientNumber,
               sum(case when x.transactionType in ('PM', 'PR') then 0 else x.amount end) as invoiced,
               -sum(case when x.transactionType in ('PM', 'PR') then x.amount else 0 end) as paid,
               sum(x.amount) as due,
               greatest(0, -sum(x.amount)) as unallocated
        from d x group by x.patientNumber
    ),
    items as (
        select i.patientNumber,
               sum(case when i.liableMed + i.liablePat > 0
                        then round(i.outstanding * i.liableMed / (i.liableMed + i.liablePat), 2) else 0 end) as liableS,
               sum(i.outstanding) as outstanding,
               sum(case when i.days < 30 then i.outstanding else 0 end) as d0,
               sum(case when i.days >= 30 and i.days < 60 then i.outstanding else 0 end) as d30,
               sum(case when i.days >= 60 and i.days < 90 then i.outstanding else 0 end) as d60,
               sum(case when i.days >= 90 and i.days < 120 then i.outstanding else 0 end) as d90,
               sum(case when i.days >= 120 then i.outstanding else 0 end) as d120
        from debtors_open_items(ageDate) i group by i.patientNumber
    )
    select t.patientNumber, coalesce(p.surname, ''), coalesce(p.name, ''), coalesce(p.mainMember, ''),
           coalesce(p.patient, ''), coalesce(p.medicalAid, ''), coalesce(p.medicalAidNo, ''), coalesce(p.email, ''),
           coalesce(i.outstanding, 0) - coalesce(i.liableS, 0), coalesce(i.liableS, 0), t.unallocated,
           t.invoiced, t.paid, t.due,
           coalesce(i.d0, 0), coalesce(i.d30, 0), coalesce(i.d60, 0), coalesce(i.d90, 0), coalesce(i.d120, 0)
    from totals t
    left join items i on i.patientNumber = t.patientNumber
    left join v_DebtorsPatient p on p.patientNumber = t.patientNumber
    order by coalesce(p.surname, ''), coalesce(p.name, ''), t.patientNumber;
$$ language sql stable;

-- How each credit document (receipt, credit note) was spent on the debit documents of its account, oldest
-- first on both sides: one row per credit and debit pair with the amount of the credit the debit took.
create or replace view v_DebtorsAllocation as
with debit as (
    select x.*, sum(x.amount) over w - x.amount as upFrom, sum(x.amount) over w as upTo
    from v_DebtorsDocument x where x.amount > 0
    window w as (partition by x.patientNumber order by x.documentDate, x.firstRecId rows between unbounded preceding and current row)
),
credit as (
    select x.*, sum(-x.amount) over w + x.amount as upFrom, sum(-x.amount) over w as upTo
    from v_DebtorsDocument x where x.amount < 0
    window w as (partition by x.patientNumber order by x.documentDate, x.firstRecId rows between unbounded preceding and current row)
)
select c.patientNumber, c.transactionType as creditType, c.documentKey as creditKey,
       b.transactionType as debitType, b.documentKey as debitKey,
       least(c.upTo, b.upTo) - greatest(c.upFrom, b.upFrom) as allocated,
       case when b.amount > 0 then b.assistantFee / b.amount else 0 end as assistantShare
from credit c
join debit b on b.patientNumber = c.patientNumber
            and least(c.upTo, b.upTo) > greatest(c.upFrom, b.upFrom);

-- Listings: one row a document.
create or replace view v_InvoiceListing as
select x.documentNo as "InvoiceNumber", x.documentDate as "InvoiceDate", x.patientNumber as "PatientNumber",
       coalesce(p.patient, '') as "Patient", coalesce(p.mainMember, '') as "MainMember",
       coalesce(p.medicalAid, '') as "MedicalAid",
       x.amount - x.assistantFee - debtors_vat_of(x.amount - x.assistantFee, debtors_vat_rate()) as "NettAmount",
       x.assistantFee as "AssistantFee",
       debtors_vat_of(x.amount - x.assistantFee, debtors_vat_rate()) as "VatAmount",
       x.amount as "TotalBilling"
from v_DebtorsDocument x
left join v_DebtorsPatient p on p.patientNumber = x.patientNumber
where x.transactionType = 'TI';

create or replace view v_ReceiptListing as
select x.documentNo as "ReceiptNumber", x.documentDate as "ReceiptDate", x.patientNumber as "PatientNumber",
       coalesce(p.patient, '') as "Patient", coalesce(p.mainMember, '') as "MainMember",
       coalesce(p.medicalAid, '') as "MedicalAid",
       coalesce(x.paymentMethod, '') as "PaymentMethod",
       -x.amount as "TotalReceiptedAmount",
       coalesce((select round(sum(al.allocated * al.assistantShare), 2) from v_DebtorsAllocation al
                 where al.patientNumber = x.patientNumber and al.creditKey = x.documentKey
                   and al.creditType = x.transactionType), 0) as "AmountPaidToAssistantFee"
from v_DebtorsDocument x
left join v_DebtorsPatient p on p.patientNumber = x.patientNumber
where x.transactionType = 'PM';

create or replace view v_DebitListing as
select x.documentNo as "DebitNoteNumber", x.documentDate as "DebitNoteDate", x.patientNumber as "PatientNumber",
       coalesce(p.patient, '') as "Patient", coalesce(p.mainMember, '') as "MainMember",
       coalesce(p.medicalAid, '') as "MedicalAid",
       x.amount - debtors_vat_of(x.amount, debtors_vat_rate()) as "NettAmount",
       debtors_vat_of(x.amount, debtors_vat_rate()) as "VatAmount",
       x.amount as "TotalDebitNoteAmount"
from v_DebtorsDocument x
left join v_DebtorsPatient p on p.patientNumber = x.patientNumber
where x.transactionType = 'DN';

-- Credit notes are listed as positive amounts (what was credited).
create or replace view v_CreditListing as
select x.documentNo as "CreditNoteNumber", x.documentDate as "CreditNoteDate", x.patientNumber as "PatientNumber",
       coalesce(p.patient, '') as "Patient", coalesce(p.mainMember, '') as "MainMember",
       coalesce(p.medicalAid, '') as "MedicalAid",
       -x.amount - debtors_vat_of(-x.amount, debtors_vat_rate()) as "NettAmount",
       debtors_vat_of(-x.amount, debtors_vat_rate()) as "VatAmount",
       -x.amount as "TotalCreditNoteAmount"
from v_DebtorsDocument x
left join v_DebtorsPatient p on p.patientNumber = x.patientNumber
where x.transactionType = 'CN';

-- The listings of the documents dated from dateFrom to dateTo (both days included).
create or replace function sp_InvoiceListingByDate(dateFrom timestamp, dateTo timestamp)
returns setof v_InvoiceListing as $$
    select * from v_InvoiceListing v
    where v."InvoiceDate" >= dateFrom::date and v."InvoiceDate" < (dateTo::date + 1)
    order by v."InvoiceDate", v."InvoiceNumber";
$$ language sql stable;

create or replace function sp_ReceiptListingByDate(dateFrom timestamp, dateTo timestamp)
returns setof v_ReceiptListing as $$
    select * from v_ReceiptListing v
    where v."ReceiptDate" >= dateFrom::date and v."ReceiptDate" < (dateTo::date + 1)
    order by v."ReceiptDate", v."ReceiptNumber";
$$ language sql stable;

create or replace function sp_DebitListingByDate(dateFrom timestamp, dateTo timestamp)
returns setof v_DebitListing as $$
    select * from v_DebitListing v
    where v."DebitNoteDate" >= dateFrom::date and v."DebitNoteDate" < (dateTo::date + 1)
    order by v."DebitNoteDate", v."DebitNoteNumber";
$$ language sql stable;

create or replace function sp_CreditListingByDate(dateFrom timestamp, dateTo timestamp)
returns setof v_CreditListing as $$
    select * from v_CreditListing v
    where v."CreditNoteDate" >= dateFrom::date and v."CreditNoteDate" < (dateTo::date + 1)
    order by v."CreditNoteDate", v."CreditNoteNumber";
$$ language sql stable;

-- The recon of the ledger by fiscal period (a calendar month, 'yyyy-MM'): the balance of all accounts
-- at the start of the period, what each kind of document added or took off in it, and the balance at
-- its end (CalendarDate, dd/MM/yyyy). Receipts are net of reversals; Adjustments are lines of any other type.
create or replace function sp_ReconByFiscalPeriod()
returns table ("FiscalPeriod" text, "CalendarDate" text, "OpeningBalance" numeric,
               "Invoices" numeric, "DebitNotes" numeric, "CreditNotes" numeric, "Receipts" numeric,
               "Adjustments" numeric, "ClosingBalance" numeric) as $$
    with m as (
        select date_trunc('month', a.dateOfService) as period,
               sum(case when upper(coalesce(a.procedureType, '')) = 'TI' then coalesce(a.amount, 0) else 0 end) as invoices,
               sum(case when upper(coalesce(a.procedureType, '')) = 'DN' then coalesce(a.amount, 0) else 0 end) as debitNotes,
               -sum(case when upper(coalesce(a.procedureType, '')) = 'CN' then coalesce(a.amount, 0) else 0 end) as creditNotes,
               -sum(case when upper(coalesce(a.procedureType, '')) in ('PM', 'PR') then coalesce(a.amount, 0) else 0 end) as receipts,
               sum(case when upper(coalesce(a.procedureType, '')) in ('TI', 'DN', 'CN', 'PM', 'PR') then 0 else coalesce(a.amount, 0) end) as adjustments,
               sum(coalesce(a.amount, 0)) as movement
        from pal_Account a
        where a.dateOfService is not null
        group by date_trunc('month', a.dateOfService)
    )
    select to_char(m.period, 'YYYY-MM'),
           to_char(m.period + interval '1 month' - interval '1 day', 'DD/MM/YYYY'),
           coalesce(sum(m.movement) over w - m.movement, 0),
           m.invoices, m.debitNotes, m.creditNotes, m.receipts, m.adjustments,
           sum(m.movement) over w
    from m
    window w as (order by m.period rows between unbounded preceding and current row)
    order by m.period;
$$ language sql stable;

-- The assistant report: each invoice that carries an assistant's fee, per assistant, at now: what the
-- account still owes on the invoice (Due), the assistant's fee on it with and without VAT, and the part
-- of that fee the receipts paid on the invoice have brought in (PayableToAssistant: each receipt's share
-- of the invoice in the proportion of the fee to the invoice, as the receipt listing counts it).
create or replace function debtors_assisted_report()
returns table ("PatientNum" integer, "MainMember" text, "Patient" text, "MedicalAid" text,
               "InvoiceNo" text, "InvoiceDate" timestamp, "Assistant_Specialist" text, "AssistantPracticeNo" text,
               "InvoiceAmount" numeric, "Due" numeric, "DueToAssistantIncl" numeric, "VAT" numeric,
               "DueToAssistantExcl" numeric, "PayableToAssistant" numeric) as $$
    with fee as (
        select coalesce(a.patientNumber, 0) as patientNumber, coalesce(nullif(a.invoiceNo, ''), '#' || a.recId) as documentKey,
               coalesce(a.modifier3, '') as assistant, coalesce(a.modifier2, '') as practiceNo,
               sum(coalesce(a.amount, 0)) as fee
        from pal_Account a
        where upper(coalesce(a.procedureType, '')) = 'TI' and coalesce(a.modifier1, '') in ('0008', '0009')
        group by 1, 2, 3, 4
    ),
    received as (
        select al.patientNumber, al.debitKey, sum(al.allocated) as allocated
        from v_DebtorsAllocation al
        where al.creditType = 'PM' and al.debitType = 'TI'
        group by al.patientNumber, al.debitKey
    )
    select f.patientNumber, coalesce(p.mainMember, ''), coalesce(p.patient, ''), coalesce(p.medicalAid, ''),
           i.documentNo, i.documentDate, f.assistant, f.practiceNo,
           i.amount, i.outstanding, f.fee, debtors_vat_of(f.fee, debtors_vat_rate()),
           f.fee - debtors_vat_of(f.fee, debtors_vat_rate()),
           case when i.amount > 0 then round(f.fee * coalesce(r.allocated, 0) / i.amount, 2) else 0 end
    from fee f
    join debtors_open_items(now()::timestamp) i
         on i.transactionType = 'TI' and i.patientNumber = f.patientNumber and i.documentKey = f.documentKey
    left join received r on r.patientNumber = f.patientNumber and r.debitKey = f.documentKey
    left join v_DebtorsPatient p on p.patientNumber = f.patientNumber
    where f.fee > 0
    order by f.assistant, i.documentDate, i.documentNo;
$$ language sql stable;

-- The assistant report added up per assistant.
create or replace function sp_DebtorsAssistedReportSummary()
returns table ("Assistant_Specialist" text, "AssistantPracticeNo" text, "Invoices" bigint,
               "DueToAssistantIncl" numeric, "VAT" numeric, "DueToAssistantExcl" numeric,
               "PayableToAssistant" numeric) as $$
    select r."Assistant_Specialist", r."AssistantPracticeNo", count(*),
           sum(r."DueToAssistantIncl"), sum(r."VAT"), sum(r."DueToAssistantExcl"), sum(r."PayableToAssistant")
    from debtors_assisted_report() r
    group by r."Assistant_Specialist", r."AssistantPracticeNo"
    order by r."Assistant_Specialist", r."AssistantPracticeNo";
$$ language sql stable;
