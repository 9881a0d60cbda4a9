using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using framework_business;
using Xunit;

namespace tests
{
    /// <summary>The MediSwitch class (site/MediSwitch.cs) as its callers use it, against the gateway stand-in (port 8091).</summary>
    public class MediSwitchTests : IClassFixture<TestDatabase>
    {
        /// <summary>Outside a web host, Mono's System.Web (first used by the SOAP proxy) swaps the configuration system for
        /// one that reads web.config only; it is set up here first and the test host's App.config put back.</summary>
        static MediSwitchTests()
        {
            // The current configuration system, the App.config one, must be captured before Init
            // replaces it.
            MethodInfo change = typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.Static | BindingFlags.NonPublic);
            object appConfig = typeof(ConfigurationManager).GetProperty("ConfigurationSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            typeof(System.Web.Configuration.WebConfigurationManager).GetMethod("Init", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            change.Invoke(null, new[] { appConfig });
        }

        private static T[] Rows<T>(string fields, string values)
        {
            // The extra false argument follows the prefix. Results are ordered by recId, so the
            // last element is the newest row.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(T), fields, values, "recId", "pal_", false).Cast<T>().ToArray();
        }

        /// <summary>The patient's surface item: the fields the class reads (GetSurfaceItemData(0, id)).</summary>
        private static int SeedPatient()
        {
            // Each pair holds a field name on surface 0 and its field type id, as text.
            string[][] values = {
                new[] { "PatientInformation_PatientDetails_DateofBirth", "7" }, new[] { "PatientInformation_PatientDetails_Gender", "3" },
                new[] { "PatientInformation_PatientDetails_IDPassportNumber", "3" },
                new[] { "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_MobileNumber", "3" } };
            // A new item on surface 0 gives every invoice its own patient.
            int item = xData.SaveTyped("recId", typeof(oSurfaceItem), new oSurfaceItem { surfaceId = 0, isActive = true }, "pal_", false);
            foreach (string[] v in values)
            {
                // A field with the same name is reused if it exists, so repeated runs add no
                // duplicate field definitions.
                oSurfaceField field = Rows<oSurfaceField>("surfaceId,surfaceFieldName", "0," + v[0]).FirstOrDefault();
                int fieldId = field != null ? field.recId : xData.SaveTyped("recId", typeof(oSurfaceField),
                    new oSurfaceField { surfaceId = 0, surfaceFieldName = v[0], surfaceFieldTypeId = int.Parse(v[1]), isActive = true }, "pal_", false);
                // Every field row carries the same date, which the eligibility test expects back
                // as the date of birth.
                oSurfaceFieldData data = new oSurfaceFieldData { surfaceFieldID = fieldId, surfaceItemId = item, surfaceFieldValueDate = new DateTime(1980, 5, 17) };
                // Gender gets "Female". The ID/passport number and the mobile number both end with
                // "Number" and get the phone string, and the birth date field gets empty text.
                data.surfaceFieldValueChar = v[0].EndsWith("Gender") ? "Female" : v[0].EndsWith("Number") ? "0821234567" : string.Empty;
                xData.SaveTyped("recId", typeof(oSurfaceFieldData), data, "pal_", false);
            }
            return item;
        }

        /// <summary>An invoice of one account line per amount, for a new member of the seeded scheme GMS.</summary>
        private static oAccount[] SeedInvoice(params decimal[] amounts)
        {
            // Ten hex characters make the invoice number, membership number and surnames unique to
            // this invoice.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 10);
            int surfaceItem = SeedPatient(), sequence = 0;
            foreach (decimal amount in amounts)
            {
                // patientNumber is 7000 plus the count before the increment, giving 7000, 7001
                // with sequence 1, 2. The full amount is liable to the medical aid, and the line
                // is marked for claiming.
                oAccount line = new oAccount
                {
                    invoiceNo = "INV" + tag, medCode = "GMS", medAidNumber = "M" + tag, surfaceItemId = surfaceItem, patientNumber = 7000 + sequence,
                    patientCode = "01", patientSurname = "Dlamini" + tag, patientName = "Thandi", patientInitials = "T", surname = "Dlamini" + tag,
                    name = "Thandi", initials = "T", dateOfService = DateTime.Today.AddDays(-2), procedureCode = "0190", procedureDescription = "Consultation",
                    qty = "1", amount = amount, liableMed = amount, icd1 = "J06.9", isVisible = true, claimSend = true, sequence = ++sequence
                };
                xData.SaveTyped("recId", typeof(oAccount), line, "pal_", false);
            }
            // Reads the lines back with their keys, in insertion order.
            return Rows<oAccount>("invoiceNo", "INV" + tag);
        }

        private static oMSLog LastLog(int operationType)
        {
            // Last is the newest log of that operation type; it throws if there is none.
            return Rows<oMSLog>("operationType", operationType.ToString()).Last();
        }

        [Fact]
        public void EligibilityCheckReturnsAndLogsThePatientDetails()
        {
            oAccount[] invoice = SeedInvoice(150m);
            // The claim call must return a pipe-delimited reply before the eligibility check runs.
            Assert.Contains("|", new MediSwitch().ClaimPatientDataSingle(invoice[0], true));

            string response = new MediSwitch().MSVPatientDataSingle("DC001", invoice[0].medAidNumber);

            Assert.Contains("P|01|" + invoice[0].patientSurname + "|T|Thandi|19800517|", response);
            oMSLog log = LastLog((int)pNums.MediswitchOperationType.MSV);
            // The log keeps the raw response, and its request carries the membership number as a
            // pipe field.
            Assert.Equal(response, log.response);
            Assert.Contains("|" + invoice[0].medAidNumber + "|", log.request);
            // The response is also parsed into one oMSMsvResponse row for this log, with patient
            // rows under it.
            oMSMsvResponse msv = Assert.Single(Rows<oMSMsvResponse>("msvLogId", log.recId.ToString()));
            Assert.Equal(invoice[0].medAidNumber, msv.membershipNumber);
            oMSMsvResponsePatient patient = Rows<oMSMsvResponsePatient>("msvResponseId", msv.recId.ToString()).Single(p => p.dependantCode == "01");
            Assert.Equal(invoice[0].patientSurname, patient.patientSurname);
            Assert.Equal(new DateTime(1980, 5, 17), patient.patientDOB);
            Assert.Equal("ACTIVE", patient.medSchemeStatus);
        }

        [Fact]
        public void ClaimOfTwoLinesIsLoggedInCentsAndUpdatesTheAccountItems()
        {
            oAccount[] invoice = SeedInvoice(150m, 320.5m);

            string response = new MediSwitch().ClaimPatientDataSingle(invoice[0], true);

            oMSLog log = LastLog((int)pNums.MediswitchOperationType.CLAIM);
            Assert.Equal(response, log.response);
            Assert.Equal("OK", log.status);
            // Amounts go out in cents, twice on each Z line: 150 becomes 15000 and 320.50 becomes
            // 32050.
            Assert.Contains("Z|15000|15000|", log.request);
            Assert.Contains("Z|32050|32050|", log.request);
            // The single E line carries 47050, the invoice total of 470.50 in cents, after a 1.
            Assert.Contains("|1|47050|", log.request.Split('\n').Single(l => l.StartsWith("E|")));
            oMSClaimResponse claim = Assert.Single(Rows<oMSClaimResponse>("claimLogId", log.recId.ToString()));
            Assert.Equal(invoice[0].invoiceNo, claim.claimRefNo);
            Assert.Equal("00", claim.responseResultCode);
            // The parsed claim response keeps the liable amount in cents as well.
            Assert.Equal(47050m, claim.claimMedicalFundLiableAmount);
            // Every line of the invoice is marked sent and points at the claim log through
            // claimNumber.
            foreach (oAccount line in Rows<oAccount>("invoiceNo", invoice[0].invoiceNo))
            {
                Assert.True(line.claimSent);
                Assert.Equal(log.recId, line.claimNumber);
            }
        }

        [Fact]
        public void ReversingAClaimMarksItReversed()
        {
            oAccount[] invoice = SeedInvoice(200m, 80m);
            new MediSwitch().ClaimPatientDataSingle(invoice[0], true);
            // The reversal refers to the claim by the key of its log.
            int claimLogId = LastLog((int)pNums.MediswitchOperationType.CLAIM).recId;

            // An empty string means the reversal went through.
            Assert.Equal(string.Empty, new MediSwitch().ReverseClaim(claimLogId.ToString()));

            oMSLog reversal = LastLog((int)pNums.MediswitchOperationType.REVERSAL);
            Assert.Equal("OK", reversal.status);
            // The reversal request opens with an H line carrying the original claim log id.
            Assert.StartsWith("H|" + claimLogId + "|", reversal.request);
            // The response carries the first line negated in cents: 200 becomes -20000.
            Assert.Contains("Z|-20000|-20000|", reversal.response);
            Assert.All(Rows<oAccount>("invoiceNo", invoice[0].invoiceNo), line => Assert.False(line.claimSent));
        }

        [Fact]
        public void HeldBackResponseIsAppliedByProcessDelayed()
        {
            oAccount[] invoice = SeedInvoice(6000m, 4500m);
            MediSwitch mediSwitch = new MediSwitch();
            // A held claim returns an empty string and is logged as QUEUED, and its lines stay
            // unsent.
            Assert.Equal(string.Empty, mediSwitch.ClaimPatientDataSingle(invoice[0], true));
            oMSLog log = LastLog((int)pNums.MediswitchOperationType.CLAIM);
            Assert.Equal("QUEUED", log.status);
            Assert.All(Rows<oAccount>("invoiceNo", invoice[0].invoiceNo), line => Assert.False(line.claimSent));

            // ProcessDelayed fetches pending responses and applies them to the original claim log
            // and its lines.
            new MediSwitch().ProcessDelayed();

            // One fetch log row refers back to the claim log, with feedback type 302.
            Assert.Single(Rows<oMSFetchResponseLog>("originalUserRef,feedbackType", log.recId + ",302"));
            // The claim log's response now holds the invoice's result line for dependant 01 with
            // result code 00.
            Assert.Contains("|" + invoice[0].invoiceNo + "|01|00|", Rows<oMSLog>("recId", log.recId.ToString()).Single().response);
            Assert.All(Rows<oAccount>("invoiceNo", invoice[0].invoiceNo), line => Assert.Equal(log.recId, line.claimNumber));
            Assert.All(Rows<oAccount>("invoiceNo", invoice[0].invoiceNo), line => Assert.True(line.claimSent));
        }

        [Fact]
        public void GatewayDownIsOfflineAndCallsEndWithoutThrowing()
        {
            string[] keys = { "Mediswitch.Gateway", "Mediswitch.Gateway1", "Mediswitch.Gateway2" };
            // The current addresses are saved first so that finally can write them back.
            string[] saved = keys.Select(k => ConfigurationManager.AppSettings[k]).ToArray();
            // Every gateway key points at port 1 on the local machine, where the test expects no
            // gateway to answer.
            SetGateways(keys, keys.Select(k => "http://127.0.0.1:1/MediswitchGatewayV2").ToArray());
            try
            {
                oAccount[] invoice = SeedInvoice(90m);
                MediSwitch mediSwitch = new MediSwitch();

                // isOnline reports false when no gateway answers.
                Assert.False(mediSwitch.isOnline());
                // Without a gateway, neither call returns a delimited reply, and neither throws.
                Assert.DoesNotContain("|", mediSwitch.MSVPatientDataSingle("DC001", invoice[0].medAidNumber));
                Assert.DoesNotContain("|", mediSwitch.ClaimPatientDataSingle(invoice[0], true));
                // ProcessDelayed must also return without throwing, and the lines stay unsent.
                mediSwitch.ProcessDelayed();
                Assert.All(Rows<oAccount>("invoiceNo", invoice[0].invoiceNo), line => Assert.False(line.claimSent));
            }
            finally
            {
                // Restores the saved addresses even when an assertion above failed.
                SetGateways(keys, saved);
            }
        }

        /// <summary>The gateway settings of the test host's own config file (App.config as built), read again at once.</summary>
        private static void SetGateways(string[] keys, string[] urls)
        {
            // Points at the file the app domain loaded, so changes land in the config the test
            // host reads.
            ExeConfigurationFileMap file = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(file, ConfigurationUserLevel.None);
            // Each key must already exist under appSettings, or Settings[key] gives null.
            for (int i = 0; i < keys.Length; i++) config.AppSettings.Settings[keys[i]].Value = urls[i];
            // Modified mode writes back only the changed settings.
            config.Save(ConfigurationSaveMode.Modified);
            // Mono's RefreshSection does not read the file again: a new configuration system does.
            object fresh = Activator.CreateInstance(typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true);
            // ClientConfigurationSystem has no public constructor, hence the true passed to
            // CreateInstance. Installing the new system makes the next AppSettings read load the
            // saved file.
            typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { fresh });
        }
    }
}
