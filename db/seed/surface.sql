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
