using System;
using framework_library;
using Xunit;

namespace tests
{
    /// <summary>The rules of the library calls that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void PasswordsAndCodesEncryptTheSameWayAndReadBackOnlyUnderTheirKey()
        {
            // Sign-in compares the stored cipher with the typed password's, so the same text gives the same cipher.
            Assert.Equal(new encryption("<encryption-key>").encryptValue("Pw#1"), new encryption("<encryption-key>").encryptValue("Pw#1"));
            string code = new encryption("<reset-key>").encryptValue("ABCDEF");
            Assert.Equal("ABCDEF", new encryption("<reset-key>").decryptData(code));
            Assert.NotEqual("ABCDEF", new encryption("<encryption-key>").decryptData(code));
        }

        [Fact]
        public void BirthdayAndGenderComeFromTheIdNumber()
        {
            Assert.Equal(new DateTime(1980, 1, 1), utils.FormatBirthdayFromID("8001015009087"));
            // A two-digit year that would lie in the future belongs to the century before.
            int nextYear = (DateTime.Today.Year + 1) % 100;
            Assert.Equal(DateTime.Today.Year + 1 - 100, utils.FormatBirthdayFromID(nextYear.ToString("00") + "0101" + "0000087").Year);
            Assert.Equal(DateTime.MinValue, utils.FormatBirthdayFromID("8013015009087"));
            Assert.Equal("Male", utils.formatGenderFromID("8001015009087"));
            Assert.Equal("Female", utils.formatGenderFromID("8001014999087"));
        }

        [Fact]
        public void VatIsAddedToAnExclusiveAmountAndTakenFromAnInclusiveOne()
        {
            Assert.Equal(115m, utils.CalculateVAT(15m, 100m, false));
            Assert.Equal(100m, utils.CalculateVAT(15m, 115m, true));
            Assert.Equal("INV00042", xSales.BuildNextTransactionNumber("INV", 5, 42));
            Assert.Equal("INV123456", xSales.BuildNextTransactionNumber("INV", 5, 123456));
        }
    }
}
