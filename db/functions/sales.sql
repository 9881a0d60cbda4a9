-- Sales (controls/module/sales.ascx, framework_business/xData.sales.cs, framework_library/xSales.cs).
-- pal_Sales holds one row a document line: quotes (itemType QT), tax invoices (TI) and credit notes
-- (CN) are numbered in invoiceNo, each type on its own; receipts (PM) and their reversals (PR) in
-- receiptNo. Amounts include VAT; receipts and credit notes are stored negative. allocated is the
-- part of a line settled by (or, for a receipt or credit note, placed on) other documents.

-- A document number as it is shown: the setup's prefix of the type, then the number padded with
-- zeros to the setup's length (TI: saleINVPrefix/saleINVNumLength, QT: saleQTE..., CN: saleCRN...,
-- PM and PR: saleRCT...). The setup row is read as jsonb, so a missing setting means no prefix
-- and no padding.
create or replace function sales_document_number(itemType text, num integer)
returns text as $$
    select coalesce(setup.j ->> (keys.k || 'prefix'), '')
        || lpad(num::text, greatest(coalesce(nullif(setup.j ->> (keys.k || 'numlength'), '')::integer, 0), length(num::text)), '0')
    from (select case sales_document_number.itemType when 'TI' then 'saleinv' when 'QT' then 'saleqte'
                 when 'CN' then 'salecrn' else 'salerct' end as k) keys
    left join (select to_jsonb(s) as j from pal_Setup s where coalesce(s.isActive, 0) = 1
               order by s.recId limit 1) setup on true;
$$ language sql stable;

-- The visible sales documents, one row a document (the lines of one type and number of one
-- contact), with the figures the sales list shows:
--   saleStatus  quotes: Draft, Pending, Accepted, Declined (statusId 3 and 4 of pNums.SalesSatus);
--               invoices: Draft, Paid (nothing due), Overdue (due date passed), Partially Paid, Unpaid;
--               receipts and credit notes: Draft, Unallocated, Partially Allocated, Allocated;
--               reversals: Reversed.
--   Quoted, Invoiced, Payments, CreditNotes  the document's total in its own column (receipts and
--               credit notes as positive amounts), 0 in the others; Received = Payments + CreditNotes.
--   Due         what is still open: invoices and quotes their total less what is allocated to them,
--               receipts and credit notes what of them is not yet allocated.
create or replace view v_SalesDocument as
select d.*,
    sales_document_number(d.itemType, case when d.itemType in ('PM', 'PR') then d.receiptNo else d.invoiceNo end) as itemNo,
    case
        when d.isDraft = 1 then 'Draft'
        when d.itemType = 'QT' then case d.statusId when 3 then 'Accepted' when 4 then 'Declined' else 'Pending' end
        when d.itemType = 'TI' then case
            when d.amount - d.allocated <= 0 then 'Paid'
            when d.dateDue > timestamp '1901-12-31' and d.dateDue < current_date then 'Overdue'
            when d.allocated > 0 then 'Partially Paid'
            else 'Unpaid' end
        when d.itemType in ('PM', 'CN') then case
            when d.allocated <= 0 then 'Unallocated'
            when d.allocated >= abs(d.amount) then 'Allocated'
            else 'Partially Allocated' end
        when d.itemType = 'PR' then 'Reversed'
        else '' end as saleStatus,
    case when d.itemType = 'QT' then d.amount else 0 end as Quoted,
    case when d.itemType = 'TI' then d.amount else 0 end as Invoiced,
    case when d.itemType = 'PM' then -d.amount else 0 end as Payments,
    case when d.itemType = 'CN' then -d.amount else 0 end as CreditNotes,
    case when d.itemType in ('PM', 'CN') then -d.amount else 0 end as Received,
    case when d.itemType in ('PM', 'CN') then -d.amount - d.allocated else d.amount - d.allocated end as Due,
    trim(both ' ' from concat_ws(' ', nullif(d.title, ''), nullif(d.name, ''), nullif(d.surname, ''))) as contactName
from (
    select min(l.recId) as recId,
        l.surfaceItemId, l.itemType, l.invoiceNo, l.receiptNo,
        coalesce(sum(l.amount), 0) as amount,
        coalesce(sum(l.allocated), 0) as allocated,
        count(*) as lineCount,
        min(l.dateOfService) as dateOfService,
        max(l.dateDue) as dateDue,
        min(l.dateOfCapture) as dateOfCapture,
        min(l.sequence) as sequence,
        coalesce(max(l.isDraft), 0) as isDraft,
        bool_or(coalesce(l.emailSent, 0) = 1) as emailSent,
        coalesce(max(l.statusId), 0) as statusId,
        max(l.vatRate) as vatRate,
        (array_agg(l.reference order by l.sequence, l.recId))[1] as reference,
        (array_agg(l.itemDescription order by l.sequence, l.recId))[1] as itemDescription,
        (array_agg(l.accountNo order by l.sequence, l.recId))[1] as accountNo,
        (array_agg(l.title order by l.sequence, l.recId))[1] as title,
        (array_agg(l.initials order by l.sequence, l.recId))[1] as initials,
        (array_agg(l.name order by l.sequence, l.recId))[1] as name,
        (array_agg(l.surname order by l.sequence, l.recId))[1] as surname,
        (array_agg(l.email order by l.sequence, l.recId))[1] as email,
        (array_agg(l.emailCC order by l.sequence, l.recId))[1] as emailCC,
        (array_agg(l.postalAddress order by l.sequence, l.recId))[1] as postalAddress,
        (array_agg(l.vatNum order by l.sequence, l.recId))[1] as vatNum,
        (array_agg(l.userId order by l.sequence, l.recId))[1] as userId
    from pal_Sales l
    where coalesce(l.isVisible, 0) = 1
    group by l.surfaceItemId, l.itemType, l.invoiceNo, l.receiptNo
) d;

-- The contact's final invoices that still have something due, for receipts and credit notes to be
-- allocated to (value invoiceNo, text Display). The text overload takes the id as the pages hold it
-- in a list value.
create or replace function sp_GetSalesInvoicesToAllocate(SurfaceItemID integer)
returns table (recId integer, itemType text, invoiceNo integer, amount numeric, allocated numeric, due numeric,
               dateOfService timestamp, dateDue timestamp, reference text, saleStatus text, display text) as $$
    select d.recId, d.itemType, d.invoiceNo, d.amount, d.allocated, d.Due, d.dateOfService, d.dateDue, d.reference, d.saleStatus,
        d.itemNo || ' - ' || to_char(d.dateOfService, 'DD/MM/YYYY') || ' - due ' || to_char(d.Due, 'FM999G999G999G990D00')
    from v_SalesDocument d
    where d.surfaceItemId = sp_GetSalesInvoicesToAllocate.SurfaceItemID
      and d.itemType = 'TI' and d.isDraft = 0 and d.Due > 0
    order by d.dateOfService, d.invoiceNo;
$$ language sql stable;

create or replace function sp_GetSalesInvoicesToAllocate(SurfaceItemID text)
returns table (recId integer, itemType text, invoiceNo integer, amount numeric, allocated numeric, due numeric,
               dateOfService timestamp, dateDue timestamp, reference text, saleStatus text, display text) as $$
    select * from sp_GetSalesInvoicesToAllocate(nullif(trim($1), '')::integer);
$$ language sql stable;

-- The contact's final quotes that are not declined (value quoteNo, text Display): with
-- includeAllocated 0 only those not yet turned into an invoice in full, with 1 all of them.
create or replace function sp_GetSalesQuotesToAllocate(SurfaceItemID integer, includeAllocated integer)
returns table (recId integer, itemType text, invoiceNo integer, quoteNo integer, amount numeric, allocated numeric,
               dateOfService timestamp, dateDue timestamp, reference text, saleStatus text, display text) as $$
    select d.recId, d.itemType, d.invoiceNo, d.invoiceNo, d.amount, d.allocated, d.dateOfService, d.dateDue, d.reference, d.saleStatus,
        d.itemNo || ' - ' || to_char(d.dateOfService, 'DD/MM/YYYY') || ' - ' || to_char(d.amount, 'FM999G999G999G990D00')
    from v_SalesDocument d
    where d.surfaceItemId = sp_GetSalesQuotesToAllocate.SurfaceItemID
      and d.itemType = 'QT' and d.isDraft = 0 and d.statusId <> 4
      and (coalesce(sp_GetSalesQuotesToAllocate.includeAllocated, 0) = 1 or d.allocated < d.amount)
    order by d.dateOfService, d.invoiceNo;
$$ language sql stable;

create or replace function sp_GetSalesQuotesToAllocate(SurfaceItemID text, includeAllocated integer)
returns table (recId integer, itemType text, invoiceNo integer, quoteNo integer, amount numeric, allocated numeric,
               dateOfService timestamp, dateDue timestamp, reference text, saleStatus text, display text) as $$
    select * from sp_GetSalesQuotesToAllocate(nullif(trim($1), '')::integer, $2);
$$ language sql stable;

-- The contact's final receipts (value receiptNo, text Display), with what of each is still unallocated.
create or replace function sp_GetSalesReceipts(SurfaceItemID integer)
returns table (recId integer, itemType text, receiptNo integer, amount numeric, allocated numeric, due numeric,
               dateOfService timestamp, reference text, saleStatus text, display text) as $$
    select d.recId, d.itemType, d.receiptNo, d.amount, d.allocated, d.Due, d.dateOfService, d.reference, d.saleStatus,
        d.itemNo || ' - ' || to_char(d.dateOfService, 'DD/MM/YYYY') || ' - ' || to_char(-d.amount, 'FM999G999G999G990D00')
    from v_SalesDocument d
    where d.surfaceItemId = sp_GetSalesReceipts.SurfaceItemID
      and d.itemType = 'PM' and d.isDraft = 0
    order by d.dateOfService, d.receiptNo;
$$ language sql stable;
