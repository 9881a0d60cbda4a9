-- The calendars a user may open (controls/module/calendar.ascx fills its calendar list with them):
-- every active calendar that is not restricted, and each restricted one whose access list
-- (pal_CalendarUser) holds the user or that the user created; by sequence, then name.
create or replace function sp_CalendarAccess(userId integer)
returns setof pal_Calendar as $$
    select c.*
    from pal_Calendar c
    where coalesce(c.isActive, 0) = 1
      and (coalesce(c.isAccessRestricted, 0) = 0
           or c.userIdSaved = sp_CalendarAccess.userId
           or exists (select 1 from pal_CalendarUser u
                      where u.calendarId = c.recId and u.userId = sp_CalendarAccess.userId))
    order by c.sequence, c.name;
$$ language sql stable;
