/*
 * Exercises surface apps end to end: the designer builds an app, rows inserted straight into
 * pal_Canvas and pal_CanvasMetaData place it on a page, and a signed-in client adds, edits, views,
 * removes, imports and steps through items as a browser would. The checks read the pal_Surface*
 * tables and the generated .ascx files. Field, NewApp, Canvas and SaveItem form a chain: NewApp
 * needs a client signed in as an administrator, Field only works while the designer shows the app
 * being built, and each call posts the page the previous call left. Unique names keep apps,
 * canvases and items apart on the shared database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;
using static tests.SiteClient;

namespace tests
{
    /// <summary>The surface apps through the running site: the designer on /Admin_Surface.aspx builds an app
    /// (~/controls/surface/NAME.ascx from the template controls_surface_surface), a canvas shows it on /pages/NAME.</summary>
    public class SurfaceTests
    {
        /// <summary>Posts the last page's form (with a file under the field file, when given) and returns the raw answer,
        /// leaving the client on that page (SiteClient posts url-encoded text only).</summary>
        private static byte[] Raw(SiteClient site, string eventTarget, string file = null, byte[] content = null)
        {
            // A multipart body is needed to carry the uploaded workbook, which SiteClient's
            // url-encoded posts cannot carry.
            MultipartFormDataContent form = new MultipartFormDataContent();
            Dictionary<string, string> fields = site.FormFields();
            // Only the link's target is used; __EVENTARGUMENT stays empty, as FormFields set it.
            fields["__EVENTTARGET"] = site.Link(eventTarget)[0];
            foreach (KeyValuePair<string, string> field in fields) form.Add(new StringContent(field.Value), field.Key);
            // The file part goes under the upload control's full field name, with a fixed file
            // name.
            if (file != null) form.Add(new ByteArrayContent(content), site.Name(file), "data.xlsx");
            // Reads the client's private HttpClient so the post carries the same cookie session.
            HttpClient http = (HttpClient)typeof(SiteClient).GetField("http", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(site);
            // The answer is not put into site.Html, so a second Raw call still posts the same
            // page's form.
            return http.PostAsync(site.Url, form).Result.Content.ReadAsByteArrayAsync().Result;
        }

        /// <summary>A field of the app in the designer: type, then parent, display and the rest, saved.</summary>
        private static void Field(SiteClient site, int type, string parent, string display, Dictionary<string, string> more = null)
        {
            site.Click("btnNewField");
            // The type is posted on its own first, because the form shows the inputs that belong
            // to that type only after this postback.
            site.Post(Fields("ddFieldTypes", type.ToString()), null, "ddFieldTypes");
            Dictionary<string, string> fields = more ?? new Dictionary<string, string>();
            if (parent != null)
                fields["ddParentFields"] = Regex.Match(site.Html, "<option[^>]*value=\"(\\d+)\">" + parent + "<").Groups[1].Value;
            fields["txtDisplay"] = display;
            fields["chkActiveField"] = "on";
            // The caller's extra fields go out together with display and active in the save
            // postback.
            Assert.Contains("your surface field was created successfully.", site.Click("btnSaveSurfaceField", fields: fields));
            // Closes the field form so the next Field call finds btnNewField again.
            site.Click("btnCancelSurfaceField");
        }

        /// <summary>An app named name with a tab, a group and a text, a date and a drop-down (Title picklist) field,
        /// saved (built) through the designer; its recId.</summary>
        private static int NewApp(SiteClient site, string name, bool required = false, Action<SiteClient> more = null)
        {
            site.Get("/Admin_Surface.aspx");
            site.Click("btnNewSurface");
            site.Post(Fields("txtSurface", name));
            // Each field names as parent a field made before it, so this order is required: the
            // parent must already be listed in ddParentFields.
            Field(site, 1, null, "Main");
            Field(site, 2, "Main", "Details");
            Dictionary<string, string> text = Fields("chkGridActive", "on");
            if (required) text["chkRequired"] = "on";
            // The display "Full Name" turns into the control ID Main_Details_FullName (tab, group
            // and display joined), which SaveItem and the assertions rely on.
            Field(site, 3, "Details", "Full Name", text);
            Field(site, 7, "Details", "Born", Fields("ddSurfaceDateType", "1"));
            Field(site, 6, "Details", "Title", Fields("ddLookupCategory", "2"));
            // Extra fields are added before the save, so they are built into the same generated
            // control.
            if (more != null) more(site);
            // Active and published are sent with the save.
            Assert.Contains("your changes were updated successfully.", site.Click("btnSave", fields: Fields("chkActive", "on", "chkPublished", "on")));
            return (int)Scalar("select recId from pal_Surface where name = @p0", name);
        }

        [Fact]
        public void AdministratorBuildsAnApp()
        {
            SiteClient site = SignInAsAdministrator();
            string name = Unique("App");
            int id = NewApp(site, name);
            // A tab, a group and three fields make 5 rows.
            Assert.Equal(5L, Scalar("select count(*) from pal_SurfaceField where surfaceId = @p0", id));
            // The save writes the app's control to disk under site/controls/surface, named after
            // the app.
            string ascx = File.ReadAllText(Path.Combine(TestDatabase.Root, "site", "controls", "surface", name + ".ascx"));
            Assert.Contains("<asp:TextBox ID=\"Main_Details_FullName\"", ascx);
            Assert.Contains("<asp:TextBox ID=\"Main_Details_Born\"", ascx);
            Assert.Contains("<asp:DropDownList ID=\"Main_Details_Title\"", ascx);
            site.Click("lnkPreview");
            // Only the text after the preview dialog's id is searched, so the app name must appear
            // inside the preview.
            Assert.Contains(name, site.Html.Substring(site.Html.IndexOf("id=\"modPreview\"", StringComparison.Ordinal)));
        }

        /// <summary>A canvas /pages/NAME holding the app (moduleId = pNums.Module.Surface, entityId = the app); NAME.</summary>
        private static string Canvas(int appId, int parentId = 0)
        {
            string name = Unique("c");
            // @p1 makes the canvas composite when appId is 0. Every canvas is inserted as a secure
            // landing page, so each test visits it signed in.
            Scalar("insert into pal_Canvas (name, display, externalPath, seoTitle, seoKeywords, seoDescription, isActive, isVisible, isVisibleFooter, " +
                "isRightAligned, isPanelShown, isAccessible, isComposite, isDefaultToForm, isExternal, hideNavigation, isSecureLandingPage, parentId, sequence) " +
                "values (@p0, @p0, '', @p0, '', '', 1, 0, 0, 0, 1, 1, @p1, 0, 0, 0, 1, @p2, 50)", name, appId == 0 ? 1 : 0, parentId);
            if (appId > 0)
                Scalar("insert into pal_CanvasMetaData (canvasId, entityId, moduleId, isActive, sequence) select recId, @p1, 1, 1, 1 from pal_Canvas where name = @p0", name, appId);
            return name;
        }

        private static void SaveItem(SiteClient site, string fullName, string born, string button = "ctl00$btnSaveBack", string at = "ctl00$")
        {
            // Fields are named with the prefix of the control that holds the form: "ctl00$" for an
            // app on its own canvas, or the child's container prefix. The title is sent as lookup
            // value 4 in every case.
            site.Click(button, fields: Fields(at + "Main_Details_FullName", fullName, at + "Main_Details_Born", born, at + "Main_Details_Title", "4"));
        }

        [Fact]
        public void ItemsOnACanvasAreAddedEditedViewedAndRemoved()
        {
            SiteClient site = SignInAsAdministrator();
            string app = Unique("App");
            site.Get("/pages/" + Canvas(NewApp(site, app)));
            site.Click("btnNew");
            SaveItem(site, "Ann Smith", "01/02/1980");
            site.Click("btnNew");
            SaveItem(site, "Bob Jones", "03/04/1990");
            Assert.Contains("Ann Smith", site.Html);
            Assert.Contains("Bob Jones", site.Html);
            // Link search starts at the text given in after, so this clicks the edit link in Ann
            // Smith's row and not in the first row.
            site.Click("lnkEdit", after: "Ann Smith");
            Assert.Contains("value=\"Ann Smith\"", site.Html);
            SaveItem(site, "Ann Brown", "01/02/1980");
            site.Click("lnkView", after: "Ann Brown");
            // Only the view labels from the full-name label on are searched, so the values must
            // come from the view.
            string view = site.Html.Substring(site.Html.IndexOf("lblvMain_Details_FullName", StringComparison.Ordinal));
            Assert.Contains("Ann Brown", view);
            Assert.Contains("01/02/1980", view);
            // The title sent as lookup 4 in SaveItem is expected to read "Mrs" here.
            Assert.Contains("Mrs", view);
            site.Click("btnClose");
            // The remove link after "Bob Jones" belongs to his row; Ann's row must survive.
            Assert.Contains("the selected item was deleted successfully.", site.Click("lnkRemove", after: "Bob Jones"));
            Assert.DoesNotContain("Bob Jones", site.Html);
            Assert.Contains("Ann Brown", site.Html);
        }

        /// <summary>The grid's Popup option (pal_SurfaceGridOptions, edit type 2): Edit turns the row into boxes, the text field's among them.</summary>
        [Fact]
        public void APopupRowEditSavesItsTextField()
        {
            SiteClient site = SignInAsAdministrator();
            int id = NewApp(site, Unique("App"));
            string canvas = Canvas(id);
            site.Get("/pages/" + canvas);
            site.Click("btnNew");
            SaveItem(site, "Ann Smith", "01/02/1980");
            // The grid option is inserted after the item exists, and the page is loaded again so
            // the grid reads it.
            Scalar("insert into pal_SurfaceGridOptions (surfaceId, surfaceGridEditTypeId, isTabbed) values (@p0, 2, 0)", id);
            site.Get("/pages/" + canvas);
            site.Click("lnkEdit", after: "Ann Smith");
            // The name is matched inside the grid repeater, so the box is the row's own input and
            // not the form's.
            Match box = Regex.Match(site.Html, "<input[^>]*name=\"([^\"]*rptSurfaceGrid[^\"]*Main_Details_FullName)\"[^>]*>");
            // The row's box must carry the saved value and must not be marked noShow.
            Assert.True(box.Value.Contains("value=\"Ann Smith\"") && !box.Value.Contains("noShow"));
            // The key is the box's full name; Name finds it because an exact match is accepted
            // too.
            site.Click("lnkSaveRow", fields: Fields(box.Groups[1].Value, "Ann Brown"));
            // One row holds the new value, so the grid save updated the field.
            Assert.Equal(1L, Scalar("select count(*) from pal_SurfaceFieldData where surfaceId = @p0 and surfaceFieldValueChar = 'Ann Brown'", id));
        }

        [Fact]
        public void APopupRowEditSavesAFieldAddedAfterTheItem()
        {
            SiteClient site = SignInAsAdministrator();
            string app = Unique("App");
            int id = NewApp(site, app);
            string canvas = Canvas(id);
            site.Get("/pages/" + canvas);
            site.Click("btnNew");
            SaveItem(site, "Ann Smith", "01/02/1980");
            site.Get("/Admin_Surface.aspx");
            // Reopens the app in the designer by its name in the list, to add a field the item
            // does not have yet.
            site.Click("lnkEdit", after: ">" + app + "<");
            Field(site, 3, "Details", "Nickname", Fields("chkGridActive", "on"));
            // Saving again rebuilds the app's template with the new field.
            site.Click("btnSave", fields: Fields("chkActive", "on", "chkPublished", "on"));
            Scalar("insert into pal_SurfaceGridOptions (surfaceId, surfaceGridEditTypeId, isTabbed) values (@p0, 2, 0)", id);
            // Mono notices the rebuilt template a moment after it is written.
            for (int tries = 0; !site.Get("/pages/" + canvas).Contains("Main_Details_Nickname") && tries < 20; tries++)
                System.Threading.Thread.Sleep(500);
            site.Click("lnkEdit", after: "Ann Smith");
            Match box = Regex.Match(site.Html, "<input[^>]*name=\"([^\"]*rptSurfaceGrid[^\"]*Main_Details_Nickname)\"[^>]*>");
            // The box for the new field has to exist in the row and be visible even though the
            // item has no value for it.
            Assert.True(box.Success && !box.Value.Contains("noShow"));
            site.Click("lnkSaveRow", fields: Fields(box.Groups[1].Value, "Annie"));
            Assert.Equal(1L, Scalar("select count(*) from pal_SurfaceFieldData where surfaceId = @p0 and surfaceFieldValueChar = 'Annie'", id));
        }

        [Fact]
        public void ALabelFieldKeepsItsSourceWhenEditedAndSavedAgain()
        {
            SiteClient site = SignInAsAdministrator();
            // Contacts is an app already on the database; the new field reads one of its fields.
            string contacts = Scalar("select recId from pal_Surface where name = 'Contacts'").ToString();
            // The source is the Contacts field with the lowest recId among its fields of type 3.
            string source = Scalar("select min(recId) from pal_SurfaceField where surfaceId = @p0 and surfaceFieldTypeId = 3", int.Parse(contacts)).ToString();
            string app = Unique("App");
            int id = NewApp(site, app, more: designer =>
            {
                designer.Click("btnNewField");
                // Choosing this type posts back so the form shows ddLabelSurface, and choosing the
                // surface posts back so it shows the source list.
                designer.Post(Fields("ddFieldTypes", "29"), null, "ddFieldTypes");
                designer.Post(Fields("ddLabelSurface", contacts), null, "ddLabelSurface");
                // The parent option is read from the page directly because this field is built by
                // hand and not through Field.
                string details = Regex.Match(designer.Html, "<option[^>]*value=\"(\\d+)\">Details<").Groups[1].Value;
                Assert.Contains("your surface field was created successfully.", designer.Click("btnSaveSurfaceField",
                    fields: Fields("ddParentFields", details, "txtDisplay", "Contact name", "chkActiveField", "on", "ddLabelSource", source)));
                designer.Click("btnCancelSurfaceField");
            });
            site.Get("/Admin_Surface.aspx");
            site.Click("lnkEdit", after: ">" + app + "<");
            // The field is opened and saved again without changes; its stored surface and source
            // must stay the same.
            site.Click("lnkEditField", after: ">Contact name<");
            Assert.Contains("your changes were updated successfully.", site.Click("btnSaveSurfaceField"));
            // Both columns are expected to hold the text of the two ids.
            Assert.Equal(new object[] { contacts, source }, new[] { Scalar("select relationalSurface from pal_SurfaceField where surfaceId = @p0 and surfaceFieldTypeId = 29", id),
                Scalar("select relationalFields from pal_SurfaceField where surfaceId = @p0 and surfaceFieldTypeId = 29", id) });

            // an item's view shows the field of the Contacts item linked to the same user
            string canvas = Canvas(id), contact = Unique("Contact");
            site.Get("/pages/" + canvas);
            site.Click("btnNew");
            SaveItem(site, "Ann Smith", "01/02/1980");
            // The user only links the two items; its rights are not used.
            int user = CalendarTests.NewAdministrator(Unique("l") + "@example.com");
            // Links the new app's item to the user.
            Scalar("update pal_SurfaceItem set userLink = @p1 where surfaceId = @p0", id, user);
            // A Contacts item for the same user, with a data row for the source field, is what the
            // label shows on view.
            int item = (int)Scalar("insert into pal_SurfaceItem (surfaceId, isActive, isDeleted, isWizardCompleted, lastTabCompleted, createdBy, updatedBy, userLink, dateCreated, dateUpdated)"
                + " values (@p0, 1, 0, 1, 0, 0, 0, @p1, now(), now()) returning recId", int.Parse(contacts), user);
            Scalar("insert into pal_SurfaceFieldData (surfaceId, surfaceItemId, surfaceFieldId, surfaceFieldValueChar) values (@p0, @p1, @p2, @p3)", int.Parse(contacts), item, int.Parse(source), contact);
            site.Get("/pages/" + canvas);
            site.Click("lnkView", after: "Ann Smith");
            Assert.Contains(contact, site.Html);
        }

        /// <summary>An item saved by a user who registered on the site sends the administrator the registration notice.</summary>
        [Fact]
        public void ARegisteredPatientsItemNotifiesTheAdministrator()
        {
            SiteClient admin = SignInAsAdministrator();
            string app = Unique("Reg"), first = Unique("Pat"), password = "Secret#" + Unique();
            admin.Get("/Admin_Surface.aspx");
            admin.Click("btnNewSurface");
            admin.Post(Fields("txtSurface", app));
            Field(admin, 1, null, "Patient Information");
            Field(admin, 2, "Patient Information", "Patient Details");
            Field(admin, 3, "Patient Details", "First Names", Fields("chkGridActive", "on"));
            Field(admin, 3, "Patient Details", "Surname");
            admin.Click("btnSave", fields: Fields("chkActive", "on", "chkPublished", "on"));
            // The canvas is a secure landing page, so the patient views it signed in.
            string canvas = Canvas((int)Scalar("select recId from pal_Surface where name = @p0", app));

            SiteClient patient = new SiteClient();
            AccountTests.SignIn(patient, AccountTests.Register(patient, password), password);
            // Taken before the save; MailsSince also accepts files written up to a second earlier.
            DateTime since = DateTime.Now;
            patient.Get("/pages/" + canvas);
            patient.Click("btnNew");
            // Field names are the tab, group and display joined without spaces.
            patient.Click("ctl00$btnSaveBack", fields: Fields("ctl00$PatientInformation_PatientDetails_FirstNames", first, "ctl00$PatientInformation_PatientDetails_Surname", "Tester"));
            // Passes when any mail written since then has a body that contains the patient's full
            // name.
            Assert.Contains(MailsSince(since), mail => MailBody(mail).Contains(first + " Tester"));
        }

        /// <summary>The form's RequiredFieldValidator is checked on the server too: the item is not stored.</summary>
        [Fact]
        public void ARequiredValueLeftEmptyIsRefused()
        {
            SiteClient site = SignInAsAdministrator();
            string app = Unique("App");
            // true marks Full Name required.
            int id = NewApp(site, app, true);
            site.Get("/pages/" + Canvas(id));
            site.Click("btnNew");
            SaveItem(site, string.Empty, "01/02/1980");
            Assert.Equal(0L, Scalar("select count(*) from pal_SurfaceItem where surfaceId = @p0", id));
            // The validation summary lists the missing field, so the form came back instead of
            // being saved.
            Assert.Matches("valSumSurface[^>]*>\\s*<ul><li>Full Name is required.</li>", site.Html);
        }

        [Fact]
        public void AChildAppShowsInsideItsParentsItem()
        {
            SiteClient site = SignInAsAdministrator();
            string child = Unique("Kid"), parent = Unique("Par");
            NewApp(site, child);
            // A field of type 11 embeds the child app, picked in ddSurfaceApps by its name.
            int parentId = NewApp(site, parent, false, s => Field(s, 11, "Details", "Children", Fields("ddSurfaceApps", child)));
            // The embedded child's controls are named with the child's name plus the embedding
            // field's recId, followed by $.
            string canvas = Canvas(parentId), inner = child + Scalar("select recId from pal_SurfaceField where surfaceId = @p0 and surfaceFieldTypeId = 11", parentId) + "$";
            site.Get("/pages/" + canvas);
            // The full name is given because the child's btnNew ends with $btnNew too.
            site.Click("ctl00$btnNew");
            // Saved with btnSave and not btnSaveBack, so the item's form stays open and the
            // child's grid is on the page.
            SaveItem(site, "Parent One", "01/02/1980", "ctl00$btnSave");
            site.Click(inner + "btnNew");
            SaveItem(site, "Child One", "05/06/2010", inner + "btnSaveBack", inner);
            site.Get("/pages/" + canvas);
            // The child item does not show in the parent's own list.
            Assert.DoesNotContain("Child One", site.Html);
            site.Click("lnkEdit", after: "Parent One");
            // Client ids use _ where names use $, so the trailing $ is removed; ctl01 is the first
            // row of the child's grid.
            Assert.Matches("id=\"[^\"]*" + inner.TrimEnd('$') + "_rptSurfaceGrid_ctl01_lblMain_Details_FullName[^\"]*\">Child One<", site.Html);
        }

        [Fact]
        public void ItemsAreExportedAndImportedAsXlsx()
        {
            SiteClient site = SignInAsAdministrator();
            string app = Unique("App");
            int id = NewApp(site, app);
            site.Get("/pages/" + Canvas(id));
            site.Click("btnNew");
            SaveItem(site, "Ann Smith", "01/02/1980");
            site.Get("/Admin_Surface.aspx");
            site.Click("lnkEdit", after: ">" + app + "<");
            // Export and upload both run from the app's page in the designer; Raw leaves the
            // client on that page.
            byte[] xlsx = Raw(site, "lnkExport");
            // An xlsx is a zip archive, and every zip starts with "PK".
            Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(xlsx, 0, 2));
            string answer = System.Text.Encoding.UTF8.GetString(Raw(site, "lnkUpload", "radDataUpload", xlsx));
            Assert.Contains("Data imported sucessfully.", answer);
            // The item read back from the workbook is a second item with the same values.
            foreach (string value in new[] { "FullName' and d.surfaceFieldValueChar = 'Ann Smith'", "Title' and d.surfaceFieldLookupID = 4", "Born' and d.surfaceFieldValueDate = '1980-02-01'" })
                Assert.Equal(2L, Scalar("select count(*) from pal_SurfaceFieldData d join pal_SurfaceField f on f.recId = d.surfaceFieldId " +
                    "where f.surfaceId = @p0 and f.surfaceFieldName = 'Main_Details_" + value, id));
        }

        [Fact]
        public void ACompositeCanvasShowsItsParts()
        {
            SiteClient site = SignInAsAdministrator();
            string first = Unique("App"), second = Unique("App");
            int firstId = NewApp(site, first), secondId = NewApp(site, second);
            // Canvas(0) is a composite with no app of its own; its parts are child canvases.
            string composite = Canvas(0);
            int canvasId = (int)Scalar("select recId from pal_Canvas where name = @p0", composite);
            // The pal_Composite row gives the composite canvas the heading "Both apps".
            Scalar("insert into pal_Composite (name, canvasId, composite) values (@p0, @p1, 'Both apps')", "k" + composite, canvasId);
            // Both part canvases are children of the composite through parentId.
            Canvas(firstId, canvasId);
            Canvas(secondId, canvasId);
            site.Get("/pages/" + composite);
            Assert.Contains("Both apps", site.Html);
            Assert.Contains("<h3 class=\"surface-title\">" + first + "</h3>", site.Html);
            Assert.Contains("<h3 class=\"surface-title\">" + second + "</h3>", site.Html);
            // A click inside a part posts back into the parts, which are there again.
            site.Click("btnNew");
            Assert.Contains("<h3 class=\"surface-title\">" + second + "</h3>", site.Html);
            // After the click the item form of a part is open too.
            Assert.Matches("<input[^>]*name=\"[^\"]*Main_Details_FullName\"", site.Html);
        }

        /// <summary>Whether the wizard shows the page (the group's li_f item carries no display: none).</summary>
        private static bool Shown(SiteClient site, string page)
        {
            // Matches the wizard's list item for the group of tab Main with this name; its style
            // says whether the page is hidden.
            Match item = Regex.Match(site.Html, "<li id=\"[^\"]*li_fMain_" + page + "\"[^>]*>");
            // A page with no item counts as not shown.
            return item.Success && !item.Value.Contains("display: none");
        }

        [Fact]
        public void AWizardIsSteppedThroughItsPagesToFinish()
        {
            SiteClient site = SignInAsAdministrator();
            string name = Unique("Wiz");
            site.Get("/Admin_Surface.aspx");
            site.Click("btnNewSurface");
            site.Post(Fields("txtSurface", name));
            Field(site, 1, null, "Main");
            foreach (string page in new[] { "One", "Two", "Three" })
            {
                Field(site, 2, "Main", page);
                // Only page One's text is required and shown in the grid.
                Field(site, 3, page, "Text" + page, page == "One" ? Fields("chkGridActive", "on", "chkRequired", "on") : null);
            }
            // chkIsWizzard makes the app step through its groups as wizard pages.
            site.Click("btnSave", fields: Fields("chkActive", "on", "chkPublished", "on", "chkIsWizzard", "on"));
            int id = (int)Scalar("select recId from pal_Surface where name = @p0", name);
            site.Get("/pages/" + Canvas(id));
            site.Click("btnNew");
            // A new item opens on page One alone.
            Assert.True(Shown(site, "One") && !Shown(site, "Two"));

            // Next checks the page shown: its required field left empty keeps the wizard there.
            site.Click("btnNext");
            Assert.True(Shown(site, "One") && !Shown(site, "Two"));
            // With the required text filled in, Next moves on to page Two.
            site.Click("btnNext", fields: Fields("ctl00$Main_One_TextOne", "Page one"));
            Assert.True(!Shown(site, "One") && Shown(site, "Two") && !Shown(site, "Three"));
            site.Click("btnNext", fields: Fields("ctl00$Main_Two_TextTwo", "Page two"));
            Assert.True(!Shown(site, "Two") && Shown(site, "Three"));
            site.Click("btnPrevious");
            Assert.True(Shown(site, "Two") && !Shown(site, "Three"));
            // Page Two's value is posted again from the form, so Next passes without new fields.
            site.Click("btnNext");
            Assert.True(Shown(site, "Three"));
            site.Click("btnFinish", fields: Fields("ctl00$Main_Three_TextThree", "Page three"));

            // Finish marks the item as completed.
            Assert.Equal(1L, Scalar("select count(*) from pal_SurfaceItem where surfaceId = @p0 and isWizardCompleted = 1", id));
            // All three page texts are stored, page Two's included after going back and forward.
            Assert.Equal(3L, Scalar("select count(*) from pal_SurfaceFieldData where surfaceId = @p0 and surfaceFieldValueChar like 'Page %'", id));
        }

        /// <summary>The health history (pal_Module 16) and health symptoms (15) modules as controls fields of an app:
        /// what a new patient enters is saved with the item on its first save (SaveControlData, one row shared by both),
        /// shown again when the item is opened (ReloadControl), and never on the next new patient's form.</summary>
        [Fact]
        public void HealthHistoriesOfTwoNewPatientsStayTheirOwn()
        {
            SiteClient site = SignInAsAdministrator();
            string app = Unique("App"), first = Unique("Asthma "), second = Unique("Gout ");
            int id = NewApp(site, app, false, s =>
            {
                // Fields of type 28 hold a module chosen in ddControls, here 16 and then 15.
                Field(s, 28, "Details", "History", Fields("ddControls", "16"));
                Field(s, 28, "Details", "Symptoms", Fields("ddControls", "15"));
            });
            string canvas = Canvas(id);
            site.Get("/pages/" + canvas);
            site.Click("btnNew");
            // The module's inputs are named without the ctl00$ prefix; Name finds them by the
            // ending of their full name. familyConditions$4 is one box of a checkbox list and
            // familyTreated a radio choice.
            site.Click("ctl00$btnSaveBack", fields: Fields("ctl00$Main_Details_FullName", "Pat One", "txtHistorySeriousConditions", first,
                "familyConditions$4", "Cancer", "familyTreated", "Yes", "txtDrugsTaken", "Aspirin"));
            site.Click("btnNew");
            // The second patient's form has to open empty and must not carry the first patient's
            // text.
            Assert.Matches("name=\"[^\"]*txtHistorySeriousConditions\"[^>]*value=\"\"", site.Html);
            site.Click("ctl00$btnSaveBack", fields: Fields("ctl00$Main_Details_FullName", "Pat Two", "txtHistorySeriousConditions", second));

            Assert.Equal(1L, Scalar("select count(*) from pal_MedicalPatientHistory h join pal_SurfaceItem i on i.recId = h.surfaceItemId " +
                "where i.surfaceId = @p0 and h.seriousConditions = @p1 and h.familyTreated = 'Yes' and h.drugsTaken = 'Aspirin'", id, first));
            // Two rows, one for each item: each new item saved its own history.
            Assert.Equal(2L, Scalar("select count(*) from pal_MedicalPatientHistory h join pal_SurfaceItem i on i.recId = h.surfaceItemId where i.surfaceId = @p0", id));
            site.Get("/pages/" + canvas);
            site.Click("lnkEdit", after: "Pat One");
            Assert.Matches("name=\"[^\"]*txtHistorySeriousConditions\"[^>]*value=\"" + first + "\"", site.Html);
            // The box and the Yes choice posted for Pat One show as checked again.
            Assert.Matches("<input[^>]*familyConditions_4\"[^>]*checked", site.Html);
            Assert.Matches("<input[^>]*familyTreated_0\"[^>]*checked", site.Html);
            site.Get("/pages/" + canvas);
            site.Click("lnkEdit", after: "Pat Two");
            // Pat Two's form shows that patient's own text.
            Assert.Matches("name=\"[^\"]*txtHistorySeriousConditions\"[^>]*value=\"" + second + "\"", site.Html);
        }
    }
}
