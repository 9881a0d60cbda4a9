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
