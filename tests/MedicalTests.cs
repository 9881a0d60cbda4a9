/*
 * Exercises the medical pages of the running site end to end. Each test signs in as the
 * administrator through SiteClient, drives the page by posting field values with a button or link
 * name, then checks both the page's message and the row in the database through Scalar. Every Post
 * and Click acts on the page returned by the request before it, so the order of steps within a
 * test matters. Each test builds its own values with Unique, so rows from earlier runs on the
 * shared database don't match its queries.
 */
using System;
using Xunit;
using static tests.SiteClient;

namespace tests
{
    /// <summary>The medical jobs through Medical_Doctors.aspx (practices, procedures) and Medical_Symptoms.aspx.</summary>
    public class MedicalTests
    {
        [Fact]
        public void PracticeIsAddedRenamedAndRemoved()
        {
            // The tag keys every later lookup: the email finds the row in pal_MedicalPractice, and
            // the name text finds the grid row to edit and remove.
            string tag = Unique(), email = "practice" + tag + "@example.com";
            SiteClient site = SignInAsAdministrator();
            site.Get("/Medical_Doctors.aspx");
            // The entry form only appears in site.Html after this postback, and the Post below
            // fills fields on that form.
            site.Click("practices1$btnNewPractice");
            site.Post(Fields("practices1$txtName", "Practice " + tag, "practices1$txtEmail", email, "practices1$txtPracNo", tag), "practices1$btnSave");
            Assert.Contains("your Practice was created successfully.", site.Html);
            Assert.Equal("Practice " + tag, Scalar("select name from pal_MedicalPractice where email = @p0", email));

            // Cancel goes back to the list. The lnkEdit search starts at the first place the
            // practice name appears, so the first lnkEdit after that text is the one clicked.
            site.Post(null, "practices1$btnCancel");
            site.Click("lnkEdit", after: "Practice " + tag);
            // Only the name is changed. The other fields keep the values the edit form was loaded
            // with, which the practiceNo check below confirms.
            site.Post(Fields("practices1$txtName", "Renamed " + tag), "practices1$btnSave");
            Assert.Contains("your changes were updated successfully.", site.Html);
            Assert.Equal("Renamed " + tag, Scalar("select name from pal_MedicalPractice where email = @p0", email));
            Assert.Equal(tag, Scalar("select practiceNo from pal_MedicalPractice where email = @p0", email));

            site.Post(null, "practices1$btnCancel");
            site.Click("lnkRemove", after: "Renamed " + tag);
            Assert.Contains("the selected Practice was deleted successfully.", site.Html);
            // count(*) comes back as a boxed 64-bit integer, hence 0L; a boxed int 0 would not
            // equal it.
            Assert.Equal(0L, Scalar("select count(*) from pal_MedicalPractice where email = @p0", email));
        }

        [Fact]
        public void ProcedureIsAddedWithATariffRate()
        {
            string code = "P" + Unique();
            SiteClient site = SignInAsAdministrator();
            site.Get("/Medical_Doctors.aspx");
            site.Click("procedures1$btnNewProcedure");
            site.Post(Fields("procedures1$txtCode", code, "procedures1$txtDescription", "Consultation " + code), "procedures1$btnSave");
            Assert.Contains("your Procedure was created successfully.", site.Html);
            // txtRate and btnApplyRate are looked up on the page that saving returned, so the rate
            // goes with the procedure just created. The check below reads it under plan STD.
            site.Post(Fields("txtRate", "123.45"), "btnApplyRate");
            Assert.Contains("Plan successfully updated.", site.Html);
            // The rate is compared as a decimal, so 123.45m must match the boxed value exactly.
            Assert.Equal(123.45m, Scalar("select rate from pal_TariffRate where planCode = 'STD' and procedureCode = @p0", code));
        }

        [Fact]
        public void SymptomIsAddedWithItsType()
        {
            string symptom = "Symptom " + Unique();
            SiteClient site = SignInAsAdministrator();
            site.Get("/Medical_Symptoms.aspx");
            site.Click("btnNewSymptom");
            // OptionValue takes the value behind the Adult option from the form itself rather than
            // a fixed number, and the assertion below pins that choice to symptomType 2. "on" is
            // what a ticked checkbox posts.
            site.Post(Fields("ddSymptomType", site.OptionValue("Adult"), "txtSymptom", symptom, "chkActive", "on"), "btnSave");
            Assert.Contains("your Symptom was created successfully.", site.Html);
            // Only an active row matches, so this also proves that chkActive was stored.
            Assert.Equal(2, Scalar("select symptomType from pal_MedicalSymptom where symptom = @p0 and isActive = 1", symptom));
        }

        [Fact]
        public void PracticeWithoutNameIsRefused()
        {
            string email = "noname" + Unique() + "@example.com";
            SiteClient site = SignInAsAdministrator();
            site.Get("/Medical_Doctors.aspx");
            site.Click("practices1$btnNewPractice");
            // The name is posted as an empty string, so the page's own validation is what refuses
            // the save.
            site.Post(Fields("practices1$txtName", "", "practices1$txtEmail", email), "practices1$btnSave");
            Assert.Contains("Enter the practice", site.Html);
            Assert.DoesNotContain("your Practice was created successfully.", site.Html);
            // The email exists only in this run, so a count of 0 shows that nothing was saved.
            Assert.Equal(0L, Scalar("select count(*) from pal_MedicalPractice where email = @p0", email));
        }
    }
}
