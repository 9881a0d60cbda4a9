-- Calendar: the event types an event is booked as (an event needs one) and a room to hold it in.
insert into pal_CalendarEventType (colour, name, isActive) values
    ('#3a87ad', 'Appointment', 1),
    ('#468847', 'Meeting', 1);
insert into pal_CalendarRoom (calendarEventTypes, isActive, name, sequence) values
    ('', 1, 'Consulting Room', 1);
