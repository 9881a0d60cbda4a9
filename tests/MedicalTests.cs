using System;
using System.Collections.Generic;
using Xunit;

namespace tests
{
    /// <summary>The medical jobs through Medical_Doctors.aspx (practices, procedures) and Medical_Symptoms.aspx.</summary>
    public class MedicalTests
    {
        [Fact]
        public void PracticeIsAddedRenamedAndRemoved()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), email = "practice" + tag + "@example.com";
            SiteClient site = SitePage.SignIn();
            site.Get("/Medical_Doctors.aspx");
            SitePage.Click(site, "practices1$btnNewPractice");
            site.Post(SitePage.Fields("practices1$txtName", "Practice " + tag, "practices1$txtEmail", email, "practices1$txtPracNo", tag), "practices1$btnSave");
            Assert.Contains("your Practice was created successfully.", site.Html);
            Assert.Equal("Practice " + tag, SitePage.Scalar("select name from pal_MedicalPractice where email = @p0", email));

            site.Post(null, "practices1$btnCancel");
            SitePage.Click(site, "lnkEdit", after: "Practice " + tag);
            site.Post(SitePage.Fields("practices1$txtName", "Renamed " + tag), "practices1$btnSave");
            Assert.Contains("your changes were updated successfully.", site.Html);
            Assert.Equal("Renamed " + tag, SitePage.Scalar("select name from pal_MedicalPractice where email = @p0", email));
            Assert.Equal(tag, SitePage.Scalar("select practiceNo from pal_MedicalPractice where email = @p0", email));

            site.Post(null, "practices1$btnCancel");
            SitePage.Click(site, "lnkRemove", after: "Renamed " + tag);
            Assert.Contains("the selected Practice was deleted successfully.", site.Html);
            Assert.Equal(0L, SitePage.Scalar("select count(*) from pal_MedicalPractice where email = @p0", email));
        }

        [Fact]
        public void ProcedureIsAddedWithATariffRate()
        {
            string code = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
            SiteClient site = SitePage.SignIn();
            site.Get("/Medical_Doctors.aspx");
            SitePage.Click(site, "procedures1$btnNewProcedure");
            site.Post(SitePage.Fields("procedures1$txtCode", code, "procedures1$txtDescription", "Consultation " + code), "procedures1$btnSave");
            Assert.Contains("your Procedure was created successfully.", site.Html);
            site.Post(SitePage.Fields("txtRate", "123.45"), "btnApplyRate");
            Assert.Contains("Plan successfully updated.", site.Html);
            Assert.Equal(123.45m, SitePage.Scalar("select rate from pal_TariffRate where planCode = 'STD' and procedureCode = @p0", code));
        }

        [Fact]
        public void SymptomIsAddedWithItsType()
        {
            string symptom = "Symptom " + Guid.NewGuid().ToString("N").Substring(0, 8);
            SiteClient site = SitePage.SignIn();
            site.Get("/Medical_Symptoms.aspx");
            SitePage.Click(site, "btnNewSymptom");
            site.Post(SitePage.Fields("ddSymptomType", SitePage.Value(site, "Adult"), "txtSymptom", symptom, "chkActive", "on"), "btnSave");
            Assert.Contains("your Symptom was created successfully.", site.Html);
            Assert.Equal(2, SitePage.Scalar("select symptomType from pal_MedicalSymptom where symptom = @p0 and isActive = 1", symptom));
        }

        [Fact]
        public void PracticeWithoutNameIsRefused()
        {
            string email = "noname" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            SiteClient site = SitePage.SignIn();
            site.Get("/Medical_Doctors.aspx");
            SitePage.Click(site, "practices1$btnNewPractice");
            site.Post(SitePage.Fields("practices1$txtName", "", "practices1$txtEmail", email), "practices1$btnSave");
            Assert.Contains("Enter the practice", site.Html);
            Assert.DoesNotContain("your Practice was created successfully.", site.Html);
            Assert.Equal(0L, SitePage.Scalar("select count(*) from pal_MedicalPractice where email = @p0", email));
        }
    }
}
