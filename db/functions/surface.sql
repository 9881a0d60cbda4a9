-- Surface apps. A child surface (a surface shown inside an item of another surface) lists the items
-- whose "ParentSurfaceItemId" field holds the parent item's recId. The rows are its field data, a
-- row per item and field as in pal_SurfaceFieldData, with the item's isActive flag (drafts are 0);
-- the surface control turns them into its grid (xData.PivotSurfaceData). Deleted items are left out.
create or replace function sp_GetChildSurfaceData(SurfaceID integer, ParentSurfaceItemId integer)
returns table (
    recId integer,
    surfaceFieldID integer,
    surfaceFieldLookupID integer,
    surfaceFieldValueBool smallint,
    surfaceFieldValueChar text,
    surfaceFieldValueDate timestamp,
    surfaceFieldValueDecimal numeric(18,4),
    surfaceFieldValueNum integer,
    surfaceItemId integer,
    isActive smallint
) as $$
    select d.recId, d.surfaceFieldID, d.surfaceFieldLookupID, d.surfaceFieldValueBool, d.surfaceFieldValueChar,
           d.surfaceFieldValueDate, d.surfaceFieldValueDecimal, d.surfaceFieldValueNum, i.recId, coalesce(i.isActive, 0)::smallint
    from pal_SurfaceItem i
    join pal_SurfaceFieldData d on d.surfaceItemId = i.recId
    where i.surfaceId = sp_GetChildSurfaceData.SurfaceID
      and coalesce(i.isDeleted, 0) = 0
      and exists (select 1
                  from pal_SurfaceFieldData p
                  join pal_SurfaceField f on f.recId = p.surfaceFieldID
                  where p.surfaceItemId = i.recId
                    and f.surfaceId = i.surfaceId
                    and f.surfaceFieldName = 'ParentSurfaceItemId'
                    and p.surfaceFieldValueNum = sp_GetChildSurfaceData.ParentSurfaceItemId)
    order by i.recId, d.recId;
$$ language sql stable;
