/*
 * Connects the practice system to the Mediswitch gateway web service and turns local records into
 * pipe-delimited payloads and back. The constructor picks a reachable gateway URL and loads the
 * credentials row. After that, membership validation (MSV), claim submission, claim reversal and
 * queued-reply fetching each save an oMSLog row first, so that its recId can serve as the
 * transaction number. A claim is assembled by SetupPayloadClaim from header builders, per-item
 * treatment builders and footer builders, which pass running totals by ref and save a database row
 * for each line they write. Replies are split on '|' and dispatched on the first field into
 * parsers that save response rows and mark account items as claimed or reversed. The modifier id
 * lists are instance state: they are filled while a claim is built and read when its response is
 * parsed. Most methods catch their own exceptions, log them through exception.HandleException and
 * return the message text as their result.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using framework_business;
using framework_library;

/// <summary>
/// Interface with the Mediswitch Gateway service.
/// </summary>
public class MediSwitch
{
    /// <summary>
    /// Gateway proxy shared by every call in the class. InstantiateClass points its Url at the
    /// first configured gateway that passes the echo check. GetDelayedResponses rebuilds it when it
    /// is null.
    /// </summary>
    private MediswitchWebService.MediswitchGatewayV2Service medClient;
    /// <summary>
    /// Credentials (user, passwd, package) and practice details (bpPCNS, bpName, softwareName) read
    /// by every service call and payload builder. It holds the last oMSSetup row returned by the
    /// lookup and keeps its default null when no row exists, so later calls that dereference it
    /// throw into their own catch blocks.
    /// </summary>
    private oMSSetup mainSetup;

    /// <summary>
    /// Record ids of the account items merged into one combined treatment line for this modifier
    /// code; the three lists below do the same for their codes. SetupPayloadClaim creates a fresh
    /// list when a build meets the first item with the code. ProcessClaimResponse reads the list to
    /// mark every merged item, so the response must be parsed on the same instance after the build.
    /// When the list is null, only the item echoed in the reply is updated.
    /// </summary>
    private ArrayList mod0008IdList;
    /// <summary>
    /// Same role as the list above, for items whose modifier1 is 0009.
    /// </summary>
    private ArrayList mod0009IdList;
    /// <summary>
    /// Same role, for modifier 0018 items. Those items also supply the patient height and weight in
    /// GetPayloadClaimP.
    /// </summary>
    private ArrayList mod0018IdList;
    /// <summary>
    /// Same role, for items whose modifier1 is 0014.
    /// </summary>
    private ArrayList mod0014IdList;

    /// <summary>
    /// default class constructor
    /// </summary>
    public MediSwitch()
    {
        // All setup happens here. Any exception inside is logged and swallowed, so a constructed
        // instance can still have an unreachable Url or a null mainSetup.
        InstantiateClass();
    }

    #region object

    /// <summary>
    /// Instantiate the client service.
    /// Setup the general settings for mediswitch.
    /// </summary>
    private void InstantiateClass()
    {
        try
        {
            // The proxy is created before any URL is chosen because isOnline calls through it.
            // Each Url assignment below has to come before the echo check it feeds.
            medClient = new MediswitchWebService.MediswitchGatewayV2Service();

            // Failover order is the primary key, then Gateway1, then Gateway2. Example: the
            // primary echo fails and returns an exception message, Gateway1 returns the OK text,
            // so Gateway1 stays as the Url.
            medClient.Url = ConfigurationManager.AppSettings["Mediswitch.Gateway"];
            if (!isOnline())
            {
                medClient.Url = ConfigurationManager.AppSettings["Mediswitch.Gateway1"];
                if (!isOnline())
                {
                    // Gateway2 is assigned without its own echo check. If all three gateways are
                    // down, the client still points here and the first real call fails inside that
                    // call's catch.
                    medClient.Url = ConfigurationManager.AppSettings["Mediswitch.Gateway2"];
                }
            }

            // Every oMSSetup row is enumerated and each overwrites the previous one, so with
            // several rows the one the lookup returns last wins.
            foreach (oMSSetup setupItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMSSetup), "", "", "", "pal_", false))
            {
                mainSetup = setupItem;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
        }
    }

    #endregion

    #region services

    /// <summary>
    /// Determine if the web service is reachable by making a ping call.
    /// </summary>
    /// <returns>True if the web service is available, False otherwise.</returns>
    public bool isOnline()
    {
        // Exact, case-sensitive comparison. echoOperation returns the exception text when the call
        // fails, so an unreachable host, a timeout or any other reply text all make this false.
        return echoOperation() == "Mediswitch Gateway OK";
    }
    /// <summary>
    /// Call the echoOperation of the Mediswitch Web Service.
    /// </summary>
    /// <returns>The function's return value.</returns>
    public string echoOperation()
    {
        try
        {
            return (medClient.echoOperation());
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            // Returning the message instead of rethrowing lets isOnline treat a failure as
            // ordinary non-matching text. A caller that displays this value shows the error
            // message.
            return ex.Message.ToString();
        }

    }
    /// <summary>
    /// Invokes the submitOperation fo the Medi-switch Web Service to be switched and the response is saved.
    /// Uses mediswitch tranactionType 301 (General Member Status Validtion)
    /// </summary>
    /// <param name="destinationCode">Medical Scheme which destination will recieve the request.</param>
    /// <param name="memberNo">The member's medical aid number</param>
    /// <param name="patientDOB">patient date of birth (yyyyMMdd)</param>
    /// <returns>MSV Esponse string</returns>
    public string MSVPatientDataSingle(string destinationCode, string memberNo, string patientDOB = "")
    {
        try
        {
            enumMSTransactionType transactionType = enumMSTransactionType.SwitchOnMembershipStatusValidation;
            // Calling GetHashCode on an enum hashes its underlying int, and an int hashes to
            // itself. The string is therefore "301", the value sent to submitOperation as the
            // transaction type.
            string transactionTypeString = transactionType.GetHashCode().ToString();
            string transactionMethod = "realtime";
            // The same version string goes into the H line of the payload and into the
            // submitOperation call.
            string txVersion = "119";
            // mCounter ends up in the E footer of the payload as the count field.
            int mCounter = 1;
            // mResponseId stays 0 unless the cache lookup below finds an earlier response for this
            // member and date of birth.
            int mResponseId = 0;
            // The cache is used only with a real date of birth, not empty and not the 19000101
            // placeholder. The query takes the newest oMSMsvResponse for this member and
            // destination (recId DESC) and looks on it for a patient row with the same DOB. The
            // outer break means only that newest response is examined, even if an older one would
            // match.
            if (patientDOB != "" && patientDOB != "19000101")
            {
                foreach (oMSMsvResponse msvItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMSMsvResponse), "membershipNumber,msDestinationCode", memberNo + "," + destinationCode, "recId DESC", "pal_", false))
                {
                    foreach (oMSMsvResponsePatient patientItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMSMsvResponsePatient), "msvResponseId,patientDOB", msvItem.recId.ToString() + "," + patientDOB, "recId DESC", "pal_", false))
                    {
                        // msvLogId links the parsed response back to the oMSLog row, and that
                        // row's stored response text is what gets returned.
                        mResponseId = msvItem.msvLogId;
                        break;
                    }
                    break;
                }
            }
            oMSLog logMSV = new oMSLog();
            // Cache hit: the stored log row is loaded and its response returned without calling
            // the gateway, so no new log row or payload rows are written.
            if (mResponseId > 0)
            {
                foreach (oMSLog item in xData.GetTypedByCriteriaSpecific("recId", typeof(oMSLog), "recId", mResponseId.ToString(), "", "pal_", false))
                {
                    logMSV = item;
                }
            }
            else
            {
                // A new gateway call is made only when no DOB was given. When a DOB is given but
                // the cache finds nothing, neither branch runs, and the response of the fresh,
                // unsaved oMSLog object is returned.
                if (patientDOB == "")
                {
                    logMSV.operationType = (int)pNums.MediswitchOperationType.MSV;
                    logMSV.requestDate = DateTime.Now;
                    // Saving first makes the database issue the recId. That recId is then the
                    // transaction id in the H and E lines and in submitOperation, and queued
                    // replies are matched back to this row through it.
                    logMSV.recId = xData.SaveTyped("recId", typeof(oMSLog), logMSV, "pal_", false);
                    string transactionId = logMSV.recId.ToString();

                    // SetupPayloadMSV also saves oMSMsv and oMSMsvPatient rows keyed by this
                    // transaction id. If it fails, its error text becomes the request that is
                    // sent.
                    logMSV.request = SetupPayloadMSV(txVersion, transactionId, mCounter, destinationCode, memberNo, patientDOB);

                    // The stopwatch brackets only the submitOperation round trip. The elapsed
                    // milliseconds are converted to int and stored on the log row.
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    MediswitchWebService.submitResponse sResponse = medClient.submitOperation(mainSetup.user, mainSetup.passwd, mainSetup.package, destinationCode, transactionTypeString, transactionMethod, txVersion, transactionId, logMSV.request);
                    sw.Stop();

                    logMSV.roundTripElapsed = Convert.ToInt32(sw.ElapsedMilliseconds);
                    logMSV.response = sResponse.responsePayload;
                    logMSV.status = sResponse.status;
                    logMSV.swref = sResponse.swref;
                    logMSV.retry = sResponse.retry;

                    // A payload equal to this exact text is reported as a custom exception and not
                    // parsed. It is still stored on the log by the update below.
                    if (sResponse.responsePayload == "XML Validation error")
                    {
                        exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, "Custom Exception: XML Validation error", 0);
                    }
                    else
                    {
                        // Parsing happens before responseDate is set and the log updated. The
                        // parsed response and patient rows therefore exist even if the final log
                        // update fails.
                        ProcessMSVResponse(logMSV);
                    }

                    logMSV.responseDate = DateTime.Now;
                    xData.UpdateTyped("recId", logMSV.recId.ToString(), typeof(oMSLog), logMSV, "pal_", false);
                }
            }
            // Returns the raw pipe-delimited reply, or error text. ValidateMSVPatientData checks
            // for a '|' to tell the two apart.
            return logMSV.response;
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return ex.Message;
        }
    }
    /// <summary>
    /// Process the MSV response and save its member and patient details.
    /// </summary>
    /// <param name="logMSV">The MSV Log object</param>
    private void ProcessMSVResponse(oMSLog logMSV)
    {
        try
        {
            string sResponse = logMSV.response;
            oMSMsvResponse msvResponse = new oMSMsvResponse();

            // The response row is saved empty first so its recId exists for the patient rows. The
            // M line later fills in this same row and updates it.
            msvResponse.msvLogId = logMSV.recId;
            msvResponse.recId = xData.SaveTyped("recId", typeof(oMSMsvResponse), msvResponse, "pal_", false);
            StringReader sr = new StringReader(sResponse.ToString());
            String line;
            while ((line = sr.ReadLine()) != null)
            {
                // Do something with the line
                string[] lineArray = line.Split('|');

                // The record type is the first field. H, S and E lines carry nothing stored here,
                // and unknown types fall through without effect.
                switch (lineArray[0])
                {
                    case "H":
                        // header
                        break;
                    case "S":
                        break;
                    case "M":
                        // M fields map by position: 1 level, 2 surname, 3 names, 4 membership
                        // number, and so on up to 18, the scheme contact number. A line with fewer
                        // fields, or a non-numeric level, throws; the outer catch logs it and
                        // parsing stops with earlier rows kept.
                        msvResponse.msvLevel = Convert.ToInt32(lineArray[1]);
                        msvResponse.memberSurname = lineArray[2];
                        msvResponse.memberFullNames = lineArray[3];
                        msvResponse.membershipNumber = lineArray[4];
                        msvResponse.memberIdNumber = lineArray[5];
                        msvResponse.memberAccountNo = lineArray[6];
                        msvResponse.address1 = lineArray[7];
                        msvResponse.address2 = lineArray[8];
                        msvResponse.town = lineArray[9];
                        msvResponse.postalCode = lineArray[10];
                        msvResponse.mobileNo = lineArray[11];
                        msvResponse.medSchemeName = lineArray[12];
                        msvResponse.medSchemeRegNo = lineArray[13];
                        msvResponse.medSchemeRegTypeInd = lineArray[14];
                        msvResponse.medSchemePlanName = lineArray[15];
                        msvResponse.medSchemePlanRefNo = lineArray[16];
                        msvResponse.msDestinationCode = lineArray[17];
                        msvResponse.medSchemeContactNo = lineArray[18];
                        // The row is updated on each M line, so if several M lines arrive it ends
                        // up holding the last one.
                        xData.UpdateTyped("recId", msvResponse.recId.ToString(), typeof(oMSMsvResponse), msvResponse, "pal_", false);
                        break;
                    case "P":
                        // patient
                        oMSMsvResponsePatient patientResponse = new oMSMsvResponsePatient();
                        // Each P line becomes its own row linked by msvResponseId. These rows,
                        // with their patientDOB, are what the cache query in MSVPatientDataSingle
                        // searches.
                        patientResponse.msvResponseId = msvResponse.recId;
                        patientResponse.dependantCode = lineArray[1];
                        patientResponse.patientSurname = lineArray[2];
                        patientResponse.patientInitials = lineArray[3];
                        patientResponse.patientFullName = lineArray[4];
                        // An empty date becomes 1900-01-01 so ParseExact never sees an empty
                        // string. Example: "19850314" gives 14 March 1985. A non-empty value that
                        // is not yyyyMMdd throws and ends the parse.
                        patientResponse.patientDOB = DateTime.ParseExact((lineArray[5] == "" ? "19000101" : lineArray[5]), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                        patientResponse.patientIdNumber = lineArray[6];
                        patientResponse.patientGender = lineArray[7];
                        patientResponse.medSchemeEffectiveDate = DateTime.ParseExact((lineArray[8] == "" ? "19000101" : lineArray[8]), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                        patientResponse.medSchemeTerminationDate = DateTime.ParseExact((lineArray[9] == "" ? "19000101" : lineArray[9]), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                        patientResponse.medSchemeStatus = lineArray[10];
                        xData.SaveTyped("recId", typeof(oMSMsvResponsePatient), patientResponse, "pal_", false);
                        break;
                    case "RV":
                        // reversal lines
                        oMSMsvResponseLine lineResponse = new oMSMsvResponseLine();
                        lineResponse.msvResponseId = msvResponse.recId;
                        break;
                    case "E":
                        // footer
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
        }
    }
    /// <summary>
    /// Sets up the payload for the MSV service call.
    /// </summary>
    /// <param name="txVersion">t301 is 119.</param>
    /// <param name="transmissionNo">transaction Id</param>
    /// <param name="mCounter">Must be always 1, which means mSegment is 1</param>
    /// <param name="memberNo">The member's medical aid number</param>
    /// <param name="patientDOB">patient date of birth (yyyyMMdd)</param>
    /// <returns></returns>
    public string SetupPayloadMSV(string txVersion, string transmissionNo, int mCounter, string destinationCode, string memberNo, string patientDOB)
    {
        try
        {
            oMSMsv msv = new oMSMsv();
            // transmissionNo must be numeric. Convert.ToInt32 throws otherwise, and the catch
            // returns the message, which the caller then uses as the request payload.
            msv.msvLogId = Convert.ToInt32(transmissionNo);

            // Lines are appended in the order H, S, M, P, E. AppendLine ends each with the
            // platform newline, and the response parsers read replies back line by line.
            StringBuilder sb = new StringBuilder();

            #region headers

            // payload header
            sb.AppendLine("H|" + transmissionNo + "|" + txVersion + "|" + mainSetup.softwareName + "|");

            // payload section
            string sCounter = "1";
            // The S line carries the current time in the pattern yyyyMMddhhmm, then the practice
            // PCNS number and name from mainSetup and a serial counter of 1, each followed by a
            // pipe.
            sb.AppendLine("S|" + DateTime.Now.ToString("yyyyMMddhhmm") + "|" + mainSetup.bpPCNS + "|" + mainSetup.bpName + "|" + sCounter + "|");

            // member
            msv.msvLevel = 1;
            // MSV sends only the membership number and destination code as real data. Level is 1,
            // the account number is the literal "1", card swipe is N, and the name and id fields
            // stay blank.
            msv.memberIdNumber = "";
            msv.memberTitle = "";
            msv.memberInitials = "";
            msv.memberSurname = "";
            msv.memberFullNames = "";
            msv.membershipNumber = memberNo;
            msv.cardSwipeInd = false;
            msv.memberAccountNo = "1";
            msv.msDestinationCode = destinationCode;
            // Example: member 123 and destination ABC give "M|1||||||123|N|1|ABC|". The six pipes
            // come from the blank id, title, initials, surname and full-name fields that follow
            // the level.
            sb.AppendLine("M|" + msv.msvLevel + "|" + msv.memberIdNumber + "|" + msv.memberTitle + "|" + msv.memberInitials + "|" + msv.memberSurname + "|" +
                                msv.memberFullNames + "|" + msv.membershipNumber + "|" + (msv.cardSwipeInd ? "Y" : "N") + "|" + msv.memberAccountNo + "|" + msv.msDestinationCode + "|");

            // The member row is saved after its line is built so its recId can link the patient
            // row below.
            msv.recId = xData.SaveTyped("recId", typeof(oMSMsv), msv, "pal_", false);

            // patient
            oMSMsvPatient patient = new oMSMsvPatient();
            patient.msvId = msv.recId;
            patient.dependantCode = "";
            patient.patientSurname = "";
            patient.patientInitials = "";
            // An empty DOB becomes the 1900-01-01 placeholder. A non-empty value must be yyyyMMdd
            // or ParseExact throws into the catch.
            patient.patientDOB = DateTime.ParseExact((patientDOB == "" ? "19000101" : patientDOB), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
            patient.patientGender = "";
            patient.patientRelationCode = "";
            patient.patientIdNumber = "";
            // The placeholder date is written as an empty field and a real date as yyyyMMdd. This
            // lets an MSV without a DOB ask for the whole membership rather than one patient.
            sb.AppendLine("P|" + patient.dependantCode + "|" + patient.patientSurname + "|" + patient.patientInitials + "|" + patient.patientFullName + "|" +
                                (patient.patientDOB.ToString("yyyyMMdd") != "19000101" ? patient.patientDOB.ToString("yyyyMMdd") : "") + "|" + patient.patientGender + "|" +
                                patient.patientRelationCode + "|" + patient.patientIdNumber + "|");

            xData.SaveTyped("recId", typeof(oMSMsvPatient), patient, "pal_", false);

            // footer line
            sb.AppendLine("E|" + transmissionNo + "|" + mCounter + "|");

            #endregion

            // The footer appended just above repeats the transmission number and mCounter, so a
            // request for transmission 42 ends with "E|42|1|".
            return sb.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return (ex.Message);
        }
    }

    /// <summary>
    /// Call the fetchOperation of the Mediswitch Web Service.
    /// This function is used to download the medical scheme list.
    /// </summary>
    /// <returns>The function's return value.</returns>
    public string GetSchemes()
    {
        try
        {
            // Fetches the scheme list by passing feedback type "509" and "1" as the last argument;
            // GetDelayedResponses passes an empty type and "0". The fetch is logged before
            // processing, so the log row exists even if Process509 throws. Process509 has no catch
            // of its own, so this catch is where its failures end up.
            MediswitchWebService.fetchResponse fResponse = medClient.fetchOperation(mainSetup.user, mainSetup.passwd, mainSetup.package, "509", "", "1");
            logFetchResponse(fResponse);
            Process509(fResponse);
            return fResponse.responsePayload.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return ex.Message;
        }
    }
    /// <summary>
    /// Process a downloaded medical scheme list (509), saving new and changed administrators
    /// and emailing a table of the changes.
    /// </summary>
    private static void Process509(MediswitchWebService.fetchResponse fResponse)
    {
        // The header row is written up front. tableEntry records whether any new or changed
        // administrator row was added, and that alone decides whether an email is sent.
        StringBuilder sbTable = new StringBuilder();
        bool tableEntry = false;
        sbTable.AppendLine("<table cellpadding=\"2\" cellspacing=\"1\" border=\"1\">");
        sbTable.AppendLine("<tr>");
        sbTable.AppendLine("<td><strong>Medical Scheme Name</strong></td>");
        sbTable.AppendLine("<td><strong>Administrator</strong></td>");
        sbTable.AppendLine("<td><strong>QEDI Code</strong></td>");
        sbTable.AppendLine("<td><strong>Destination Code</strong></td>");
        sbTable.AppendLine("<td><strong>Allow MSV</strong></td>");
        sbTable.AppendLine("<td><strong>Allow Reversal</strong></td>");
        sbTable.AppendLine("<td><strong>Mediswitch End Date</strong></td>");
        sbTable.AppendLine("<td><strong>New Entry</strong></td>");
        sbTable.AppendLine("</tr>");

        // The payload is read line by line and split on '|'. Only DC records are acted on; every
        // other record type is ignored.
        using (StringReader sr = new StringReader(fResponse.responsePayload.ToString()))
        {
            String line;
            // Read lines from the payload until the end is reached.
            string msdestinationCode = "";
            string qediCode = "";
            string name = "";
            string practiceType = "";
            string msvInd = "";
            string reversalInd = "";
            string endDate = "";

            while ((line = sr.ReadLine()) != null)
            {
                string[] lineArray = line.Split('|');

                switch (lineArray[0])
                {
                    case "DC":
                        // DC field positions: 1 destination code, 2 QEDI code, 3 scheme name, 6
                        // the value stored as administrator name, 16 end date, 17 MSV indicator,
                        // 18 reversal indicator. A line with fewer than 19 fields throws out of
                        // this method to the caller's catch. That ends the import and sends no
                        // email, while administrators saved from earlier lines stay.
                        msdestinationCode = lineArray[1];
                        qediCode = lineArray[2];
                        name = lineArray[3];
                        practiceType = lineArray[6];
                        endDate = lineArray[16];
                        msvInd = lineArray[17];
                        reversalInd = lineArray[18];

                        oMedicalAdministrator entity = new oMedicalAdministrator();
                        entity.msDestinationCode = msdestinationCode;
                        entity.msQEDICode = qediCode;
                        entity.medSchemeName = name;
                        entity.administratorName = practiceType;
                        // Both flags are true only for an exact "Y"; a lower-case "y" or a blank
                        // gives false.
                        entity.msMSVAllowed = (msvInd == "Y");
                        entity.msReversalAllowed = (reversalInd == "Y");
                        // An empty end date becomes 1900-01-01, which also makes it compare equal
                        // to a stored placeholder date.
                        entity.msEndDate = DateTime.ParseExact((endDate == "" ? "19000101" : endDate), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                        // recId 0 marks the entity as new until the lookup below finds a stored
                        // row with the same destination code.
                        entity.recId = 0;

                        // The destination code is the key for this insert-or-update. The stored
                        // row's recId and dates are copied onto the new entity so the update does
                        // not blank them. If several rows share the code, each is compared in turn
                        // and recId ends up as the last one's.
                        foreach (oMedicalAdministrator item in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalAdministrator), "msDestinationCode", msdestinationCode.ToString(), "", "pal_", false))
                        {
                            entity.recId = item.recId;
                            entity.dateAdded = item.dateAdded;
                            entity.dateUpdated = item.dateUpdated;

                            // The comparison covers name, administrator, QEDI code, both flags and
                            // end date. Only a difference adds a change row and stamps
                            // dateUpdated.
                            if (item.medSchemeName != entity.medSchemeName ||
                                item.administratorName != entity.administratorName ||
                                item.msQEDICode != entity.msQEDICode ||
                                item.msMSVAllowed != entity.msMSVAllowed ||
                                item.msReversalAllowed != entity.msReversalAllowed ||
                                item.msEndDate != entity.msEndDate
                                )
                            {
                                entity.dateUpdated = DateTime.Now;

                                tableEntry = true;
                                sbTable.AppendLine("<tr>");
                                // Each cell is red with "(was: old)" when that field changed and
                                // plain otherwise. Example: a name changed from Alpha to Beta
                                // shows red "Beta <br/>(was: Alpha)". Booleans and dates render
                                // through their default ToString.
                                sbTable.AppendLine("<td" + (entity.medSchemeName != item.medSchemeName ? " style='color:red;'>" + entity.medSchemeName + " <br/>(was: " + item.medSchemeName + ")" : ">" + entity.medSchemeName) + "</td>");
                                sbTable.AppendLine("<td" + (entity.administratorName != item.administratorName ? " style='color:red;'>" + entity.administratorName + " <br/>(was: " + item.administratorName + ")" : ">" + entity.administratorName) + "</td>");
                                sbTable.AppendLine("<td" + (entity.msQEDICode != item.msQEDICode ? " style='color:red;'>" + entity.msQEDICode + " <br/>(was: " + item.msQEDICode + ")" : ">" + entity.msQEDICode) + "</td>");
                                sbTable.AppendLine("<td" + (entity.msDestinationCode != item.msDestinationCode ? " style='color:red;'>" + entity.msDestinationCode + " <br/>(was: " + item.msDestinationCode + ")" : ">" + entity.msDestinationCode) + "</td>");
                                sbTable.AppendLine("<td" + (entity.msMSVAllowed != item.msMSVAllowed ? " style='color:red;'>" + entity.msMSVAllowed + " <br/>(was: " + item.msMSVAllowed + ")" : ">" + entity.msMSVAllowed) + "</td>");
                                sbTable.AppendLine("<td" + (entity.msReversalAllowed != item.msReversalAllowed ? " style='color:red;'>" + entity.msReversalAllowed + " <br/>(was: " + item.msReversalAllowed + ")" : ">" + entity.msReversalAllowed) + "</td>");
                                sbTable.AppendLine("<td" + (entity.msEndDate != item.msEndDate ? " style='color:red;'>" + entity.msEndDate + " <br/>(was: " + item.msEndDate + ")" : ">" + entity.msEndDate) + "</td>");
                                sbTable.AppendLine("<td>No</td>");
                                sbTable.AppendLine("</tr>");
                            }
                        }

                        // No stored row matched, so the entity is inserted, dateAdded is stamped,
                        // and every cell is shown in red with New Entry set to Yes.
                        if (entity.recId == 0)
                        {
                            entity.dateAdded = DateTime.Now;

                            tableEntry = true;
                            sbTable.AppendLine("<tr>");
                            sbTable.AppendLine("<td style='color:red;'>" + entity.medSchemeName + "</td>");
                            sbTable.AppendLine("<td style='color:red;'>" + entity.administratorName + "</td>");
                            sbTable.AppendLine("<td style='color:red;'>" + entity.msQEDICode + "</td>");
                            sbTable.AppendLine("<td style='color:red;'>" + entity.msDestinationCode + "</td>");
                            sbTable.AppendLine("<td style='color:red;'>" + entity.msMSVAllowed + "</td>");
                            sbTable.AppendLine("<td style='color:red;'>" + entity.msReversalAllowed + "</td>");
                            sbTable.AppendLine("<td style='color:red;'>" + entity.msEndDate + "</td>");
                            sbTable.AppendLine("<td>Yes</td>");
                            sbTable.AppendLine("</tr>");

                            xData.SaveTyped("recId", typeof(oMedicalAdministrator), entity, "pal_", false);
                        }
                        else
                        {
                            // Existing rows are updated whether or not anything changed. Unchanged
                            // rows keep their old dateUpdated because it was copied from the
                            // stored row.
                            xData.UpdateTyped("recId", entity.recId.ToString(), typeof(oMedicalAdministrator), entity, "pal_", false);
                        }

                        break;
                    default:
                        break;
                }
            }
            // The closing tag is added in every case, but the table is used only when tableEntry
            // is set.
            sbTable.AppendLine("</table>");

            if (tableEntry)
            {
                string templateContent = string.Empty;
                // The body comes from the last EMAIL-type template, in templateName order, whose
                // lower-cased name contains "509". With no such template the content stays empty,
                // and Replace then leaves an empty body.
                foreach (oTemplate templateItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", ((int)pNums.TemplateType.EMAIL).ToString(), "templateName", "pal_", false))
                {
                    if (templateItem.templateName.ToLower().Contains("509"))
                    {
                        templateContent = templateItem.templateContent;
                    }
                }
                // The {changeTable} placeholder in the template is replaced with the whole HTML
                // table.
                templateContent = templateContent.Replace("{changeTable}", sbTable.ToString());

                oEmail emailToCompany = new oEmail();
                emailToCompany.Body = templateContent;
                emailToCompany.Subject = "Medical Adminstrator Update";
                // Sender and recipient come from the "from" and "admin" appSettings keys, the same
                // pair used by the queued-response email.
                emailToCompany.fromAddress = ConfigurationManager.AppSettings["from"];
                emailToCompany.toAddress = ConfigurationManager.AppSettings["admin"];
                communication.SendAnEmail(emailToCompany, "");

            }
        }
    }

    /// <summary>
    /// Builds the claim payload for the account and, when requested, submits it to the Medi-switch Web Service.
    /// Uses mediswitch tranactionType 302  (General Medical)
    /// </summary>
    /// <param name="account">the account (invoice) to claim</param>
    /// <param name="send">true to submit the claim, false to only build the request</param>
    /// <returns>The response when sent, otherwise the request payload</returns>
    public string ClaimPatientDataSingle(oAccount account, bool send = false)
    {
        try
        {
            enumMSTransactionType transactionType = enumMSTransactionType.SwitchClaim_GeneralMedical;
            // The enum's underlying value makes this "302", the transaction type sent to
            // submitOperation.
            string transactionTypeString = transactionType.GetHashCode().ToString();
            string transactionMethod = "realtime";
            string txVersion = "120";

            string destinationCode = "";
            bool splitMods = false;

            // The scheme matching account.medCode gives the destination code, and the
            // administrator for that code gives the splitModifiers flag; with several matches the
            // last one wins. With no scheme, destinationCode stays empty and splitMods false, and
            // SetupPayloadClaim reports the missing destination from its own lookup.
            foreach (oMedicalScheme schemeItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalScheme), "code", account.medCode, "", "pal_", false))
            {
                destinationCode = schemeItem.msDestinationCode;

                foreach (oMedicalAdministrator adminItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalAdministrator), "msDestinationCode", destinationCode, "", "pal_", false))
                {
                    splitMods = adminItem.splitModifiers;
                }
            }
            // mCounter 1 is the claim count passed on to the builder.
            int mCounter = 1;
            oMSLog logClaim = new oMSLog();
            logClaim.operationType = (int)pNums.MediswitchOperationType.CLAIM;
            logClaim.requestDate = DateTime.Now;
            // The log row is saved before the payload is built so its recId can be the
            // transmission number in the H and E lines and in submitOperation.
            logClaim.recId = xData.SaveTyped("recId", typeof(oMSLog), logClaim, "pal_", false);
            string transactionId = logClaim.recId.ToString();

            // The empty reversalRef makes the H and E lines carry this log's id and makes each T
            // line take its authorisation number from the account item.
            logClaim.request = SetupPayloadClaim(txVersion, transactionId, mCounter, account, "", splitMods);

            // When SetupPayloadClaim returns one of these exact strings, nothing is sent. The log
            // row saved above then keeps only its operation type and request date.
            if (logClaim.request == "No Valid Destination Code")
            {
                return "No Valid Destination Code";
            }
            if (logClaim.request == "No Valid Transactions")
            {
                return "No Valid Transactions";
            }

            // With send false, only the request is built and stored: no gateway call and no
            // response parsing. The log is still updated with the request below.
            if (send)
            {
                // Call Mediswitch Web Service
                Stopwatch sw = new Stopwatch();
                sw.Start();
                MediswitchWebService.submitResponse sResponse = medClient.submitOperation(mainSetup.user, mainSetup.passwd, mainSetup.package, destinationCode, transactionTypeString, transactionMethod, txVersion, transactionId, logClaim.request);
                sw.Stop();

                logClaim.roundTripElapsed = Convert.ToInt32(sw.ElapsedMilliseconds);
                logClaim.response = sResponse.responsePayload;
                logClaim.status = sResponse.status;
                logClaim.swref = sResponse.swref;
                logClaim.retry = sResponse.retry;

                // An XML validation reply is stored on the log but never parsed, so no account
                // items change.
                if (sResponse.responsePayload == "XML Validation error")
                {
                    exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, "Custom Exception: XML Validation error", 0);
                }
                else
                {
                    // temp hack for bad response data
                    if (logClaim.response.Contains("|"))
                    {
                        // Parsing marks each echoed account item as claimed, with the log id as
                        // its claim number.
                        ProcessClaimResponse(logClaim);
                    }
                }
            }
            // responseDate is stamped in both modes, so a build-only call also records when it
            // finished.
            logClaim.responseDate = DateTime.Now;
            xData.UpdateTyped("recId", logClaim.recId.ToString(), typeof(oMSLog), logClaim, "pal_", false);

            if (send)
            {
                return logClaim.response;
            }
            else
            {
                return logClaim.request; // the test data is currently not returned back every time hence for test purposes we will return the request
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return ex.Message;
        }
    }
    /// <summary>
    /// Invokes the submitOperation fo the Medi-switch Web Service to reverse a claim.
    /// Uses mediswitch tranactionType 303
    /// </summary>
    /// <param name="claimLogId">the log id of the claim to reverse</param>
    public string ReverseClaim(string claimLogId)
    {
        try
        {
            // The account starts empty. If no claim response or visible invoice item matches, this
            // empty account flows into the MSV and payload steps, and their scheme lookups find
            // nothing.
            oAccount account = new oAccount();
            // read the response log to get invoice number
            foreach (oMSClaimResponse response in xData.GetTypedByCriteriaSpecific("recId", typeof(oMSClaimResponse), "claimLogId", claimLogId, "", "pal_", false))
            {
                // read the account items for the invoice
                foreach (oAccount accountItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oAccount), "invoiceNo,isVisible", response.claimRefNo + ",1", "", "pal_", false))
                {
                    // claimRefNo in the response is the invoice number that GetPayloadClaimP sent.
                    // Every visible item on that invoice is read and the last one kept as the
                    // account for the header lines.
                    account = accountItem;
                }
            }

            // Refreshes patient details on the account through a new MSV call. Only the ref
            // updates matter here; the returned DOB string is discarded.
            ValidateMSVPatientData(ref account);

            // Setup variables to pass to WS
            enumMSTransactionType transactionType = enumMSTransactionType.SwitchClaim_Reversal;
            // The enum's underlying value makes this "303".
            string transactionTypeString = transactionType.GetHashCode().ToString();
            string transactionMethod = "realtime";
            string txVersion = "120";
            // transactionId briefly holds the claim log id and is then replaced by the new
            // reversal log's recId. submitOperation still receives claimLogId as the transaction
            // id.
            string transactionId = claimLogId;
            string destinationCode = "";

            foreach (oMedicalScheme schemeItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalScheme), "code", account.medCode, "", "pal_", false))
            {
                destinationCode = schemeItem.msDestinationCode;
            }

            int mCounter = 1;

            // A separate log row records the reversal, so the original claim's log is left
            // untouched.
            oMSLog logClaim = new oMSLog();
            logClaim.operationType = (int)pNums.MediswitchOperationType.REVERSAL;
            logClaim.requestDate = DateTime.Now;
            logClaim.recId = xData.SaveTyped("recId", typeof(oMSLog), logClaim, "pal_", false);
            transactionId = logClaim.recId.ToString();

            // Passing claimLogId as reversalRef puts it in the H and E lines and makes each T line
            // take its authorisation number from the original claim's response. splitMods is left
            // at false, so modifier items are merged per code whatever the administrator setting.
            logClaim.request = SetupPayloadClaim(txVersion, transactionId, mCounter, account, claimLogId);

            if (logClaim.request == "No Valid Destination Code")
            {
                return "No Valid Destination Code";
            }
            if (logClaim.request == "No Valid Transactions")
            {
                return "No Valid Transactions";
            }

            // Call Mediswitch Web Service
            Stopwatch sw = new Stopwatch();
            sw.Start();
            MediswitchWebService.submitResponse sResponse = medClient.submitOperation(mainSetup.user, mainSetup.passwd, mainSetup.package, destinationCode, transactionTypeString, transactionMethod, txVersion, claimLogId, logClaim.request);
            sw.Stop();

            logClaim.roundTripElapsed = Convert.ToInt32(sw.ElapsedMilliseconds);

            logClaim.responseDate = DateTime.Now;
            logClaim.response = sResponse.responsePayload;
            logClaim.retry = sResponse.retry;
            logClaim.status = sResponse.status;
            logClaim.swref = sResponse.swref;

            // The log is updated before parsing, unlike in ClaimPatientDataSingle, so the reply
            // text is stored even if parsing throws.
            xData.UpdateTyped("recId", logClaim.recId.ToString(), typeof(oMSLog), logClaim, "pal_", false);

            if (sResponse.responsePayload == "XML Validation error")
            {
                exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, "Custom Exception: XML Validation error", 0);
            }
            else
            {
                // An ERROR status hands the reply text back to the caller without parsing, so
                // account items keep their claimed flag.
                if (sResponse.status == "ERROR")
                {
                    return sResponse.responsePayload;
                }
                // isReversal true makes UpdateTreatmentAccountItem clear claimSent on each matched
                // item instead of stamping a claim.
                ProcessClaimResponse(logClaim, true);
            }

            // An empty string means the reversal was sent and processed, or stopped at the
            // validation-error check above.
            return "";

        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return ex.Message;
        }
    }

    /// <summary>
    /// Call the fetchOperation of the Mediswitch Web Service.
    /// Fetch any responses queued by Mediswitch for this scheme.
    /// Loop until fetch returns moreFiles = 0
    /// </summary>
    public void ProcessDelayed()
    {
        try
        {
            bool getMore = false;
            do
            {
                // The flag is reset on each pass so that a null fetch result, which skips the
                // block below, ends the loop.
                getMore = false;
                MediswitchWebService.fetchResponse fResponse = GetDelayedResponses();

                // If a response was received log and process it.
                if (fResponse != null)
                {
                    // A response with an empty feedbackType is neither logged nor dispatched, but
                    // its moreFiles value still decides whether to fetch again.
                    if (fResponse.feedbackType != string.Empty)
                    {
                        logFetchResponse(fResponse);
                        switch (fResponse.feedbackType)
                        {
                            case "509":
                                Process509(fResponse);
                                break;
                            // Queued claim and reversal replies share one handler, which passes
                            // the reversal flag for 303 so reversed lines are cleared.
                            case "302":
                                GetRelatedClaimAndProcess(fResponse);
                                break;
                            case "303":
                                GetRelatedClaimAndProcess(fResponse);
                                break;
                            default:
                                LogUnknownFeedback(fResponse);
                                break;
                        }
                    }
                    // Only the exact string "1" asks for another fetch. Any other value, or a null
                    // response, stops after this pass.
                    getMore = fResponse.moreFiles == "1";
                }
            }
            // If more responses are queued, fetch them.
            while (getMore);
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
        }
    }
    /// <summary>
    /// Writes another fetch log row for a feedback type that ProcessDelayed does not handle and
    /// raises a custom exception through HandleException. It throws nothing, so ProcessDelayed goes
    /// on to its moreFiles check.
    /// </summary>
    private void LogUnknownFeedback(MediswitchWebService.fetchResponse fResponse)
    {
        logFetchResponse(fResponse);
        exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, "Custom Exception: Unknown Response Downloaded", 0);
    }

    /// <summary>
    /// Matches a queued claim or reversal reply to its oMSLog row by using originalUserRef as that
    /// row's recId; claim submissions pass their log recId as the transaction id. It stores the
    /// payload and time, parses it, then emails the admin address with the patient and invoice.
    /// With no matching log, nothing happens. There is no catch here, so a failure surfaces in
    /// ProcessDelayed's catch and ends that loop.
    /// </summary>
    private void GetRelatedClaimAndProcess(MediswitchWebService.fetchResponse fResponse)
    {
        foreach (oMSLog logClaim in xData.GetTypedByCriteriaSpecific("recId", typeof(oMSLog), "recId", fResponse.originalUserRef, "", "pal_", false))
        {
            logClaim.response = fResponse.responsePayload;
            logClaim.responseDate = DateTime.Now;
            xData.UpdateTyped("recId", logClaim.recId.ToString(), typeof(oMSLog), logClaim, "pal_", false);

            // Receives the invoice number of the last account item updated. This is empty when no
            // T line matched an item, and the exception text when parsing failed; either value is
            // then used to look up the patient.
            string invoiceNo = ProcessClaimResponse(logClaim, fResponse.feedbackType == "303");

            //send email
            string patientName = "";
            string patientSurname = "";
            // The first account row for the invoice supplies the names. Unlike ReverseClaim, this
            // lookup does not filter on isVisible.
            foreach (oAccount accountItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oAccount), "invoiceNo", invoiceNo, "", "pal_", false))
            {
                patientName = accountItem.patientName;
                patientSurname = accountItem.patientSurname;
                break;
            }

            string templateContent = string.Empty;
            // The last EMAIL-type template whose lower-cased name contains "email queued response"
            // is used. Without one, the body stays empty after the replacements.
            foreach (oTemplate templateItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", ((int)pNums.TemplateType.EMAIL).ToString(), "templateName", "pal_", false))
            {
                if (templateItem.templateName.ToLower().Contains("email queued response"))
                {
                    templateContent = templateItem.templateContent;
                }                    
            }
            // Placeholders are replaced literally and case-sensitively; a template spelling them
            // differently keeps its braces.
            templateContent = templateContent.Replace("{patientName}", patientName);
            templateContent = templateContent.Replace("{patientSurname}", patientSurname);
            templateContent = templateContent.Replace("{invoiceNo}", invoiceNo);

            oEmail emailToCompany = new oEmail();
            emailToCompany.Body = templateContent;
            emailToCompany.Subject = "Queued Transaction Processed";
            emailToCompany.fromAddress = ConfigurationManager.AppSettings["from"];
            emailToCompany.toAddress = ConfigurationManager.AppSettings["admin"];
            communication.SendAnEmail(emailToCompany, "");
        }
    }
    /// <summary>
    /// Fetch the next response queued by Mediswitch.
    /// </summary>
    /// <returns>the fetchResponse, or null on failure</returns>
    private MediswitchWebService.fetchResponse GetDelayedResponses()
    {
        try
        {
            // Create new WS object
            if (medClient == null)
            {
                // A null proxy triggers a full re-initialisation, which also reloads mainSetup and
                // re-runs the gateway failover.
                InstantiateClass();
            }

            // Call Mediswitch Web Service
            MediswitchWebService.fetchResponse fResponse = medClient.fetchOperation(mainSetup.user, mainSetup.passwd, mainSetup.package, "", "", "0");
            // The fetch just made passes empty feedback type and reference arguments with "0"
            // last. A null return here ends ProcessDelayed's loop.
            return (fResponse);
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return null;
        }
    }
    /// <summary>
    /// Saves the Medisswitch Fetch response to the Db
    /// </summary>
    /// <param name="fResponse">the response returned from the fetchOperation. if the fetchOperation was called without any parameters it is likely that the payload will be blank</param>
    /// <param name="payloadLogId">the log of the relating MSV or claim call.</param>
    private void logFetchResponse(MediswitchWebService.fetchResponse fResponse, int payloadLogId = 0)
    {
        try
        {
            // Only the fetch metadata is stored; the payload itself is not saved by this method.
            // Every call in this class leaves payloadLogId at its default of 0.
            oMSFetchResponseLog fetchLog = new oMSFetchResponseLog();
            fetchLog.feedbackType = fResponse.feedbackType;
            fetchLog.feedbackVersion = fResponse.feedbackVersion;
            fetchLog.fileDate = fResponse.fileDate;
            fetchLog.fileName = fResponse.fileName;
            fetchLog.moreFiles = fResponse.moreFiles;
            fetchLog.originalDataSetId = fResponse.originalDataSetId;
            fetchLog.originalSwref = fResponse.originalSwref;
            fetchLog.originalUserRef = fResponse.originalUserRef;
            fetchLog.status = fResponse.status;
            fetchLog.responsePayloadId = payloadLogId;
            xData.SaveTyped("recId", typeof(oMSFetchResponseLog), fetchLog, "pal_", false);
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
        }
    }

    /// <summary>
    /// Call the MSV of the Mediswitch Web Service to validate the patients information and update the account with it.
    /// </summary>
    /// <returns>The function's return value.</returns>
    private string ValidateMSVPatientData(ref oAccount account)
    {
        try
        {
            string destinationCode = "";
            // The destination code comes from the scheme matching account.medCode, with the last
            // match winning, and stays empty when none matches.
            foreach (oMedicalScheme msItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalScheme), "code", account.medCode, "", "pal_", false))
            {
                destinationCode = msItem.msDestinationCode;
            }

            string mainMemberNo = account.medAidNumber;

            // Row 0 of the patient's surface data supplies the date of birth. No rows, or a value
            // Convert.ToDateTime cannot read, throws into the catch, and the exception text is
            // returned with the account unchanged.
            DataTable patientDetails = xData.GetSurfaceItemData(0, account.surfaceItemId, false);
            string patientDOB = Convert.ToDateTime(patientDetails.Rows[0]["PatientInformation_PatientDetails_DateofBirth"]).ToString("yyyyMMdd");

            // No DOB is passed, so MSVPatientDataSingle skips its cache and always makes a fresh
            // gateway call.
            string sResponse = MSVPatientDataSingle(destinationCode, mainMemberNo);

            // A reply without a '|' is error text. It is returned as is and the account is not
            // modified.
            if (!sResponse.Contains("|"))
            {
                return sResponse;
            }

            string patientAccountDOB = string.Empty;

            bool noCoverFound = false;

            // The reply uses the same line layout that ProcessMSVResponse parses, but here nothing
            // is saved; it only feeds the ref account.
            using (StringReader sr = new StringReader(sResponse.ToString()))
            {
                String line;
                while ((line = sr.ReadLine()) != null)
                {
                    // Do something with the line
                    string[] lineArray = line.Split('|');

                    switch (lineArray[0])
                    {
                        case "H":
                            // header
                            break;
                        case "S":
                            // response date, pcns no, name, counter, wfID
                            break;
                        case "M":
                            // debatorLevel, idNo, title, initials, Sname, fname, refNo, accountNo, PostalAdd1, PostalAdd2, Town, PostalCode, 
                            // cellNumber, schemeName, SchemeReg, RegType, PlanName, SchemePlanNumber, DestinationCode, CSPContact

                            // Nothing to save here
                            break;
                        case "P":
                            // patient
                            if (patientDOB != "")
                            {
                                // patientDOB is never empty after formatting, so the comparison
                                // always runs. Only a P line whose DOB field equals it, for
                                // example "19850314", reaches the updates below; the others jump
                                // to the next line.
                                if (patientDOB != lineArray[5])
                                {
                                    // no match on code and dob, loop to next cover
                                    continue;
                                }
                            }
                            // Empty reply fields keep the account's existing values. Each name
                            // field is copied to both the patient and the general account fields.
                            account.patientCode = lineArray[1] != "" ? lineArray[1] : account.patientCode;
                            account.patientSurname = lineArray[2] != "" ? lineArray[2] : account.patientSurname;
                            account.surname = lineArray[2] != "" ? lineArray[2] : account.surname;
                            account.patientInitials = lineArray[3] != "" ? lineArray[3] : account.patientInitials;
                            account.initials = lineArray[3] != "" ? lineArray[3] : account.initials;
                            account.patientName = lineArray[4] != "" ? lineArray[4] : account.patientName;
                            account.name = lineArray[4] != "" ? lineArray[4] : account.name;
                            patientAccountDOB = lineArray[5];
                            // birthDate is always overwritten, and an empty DOB field sets it to
                            // 1900-01-01 rather than keeping the old value.
                            account.birthDate = DateTime.ParseExact((lineArray[5] == "" ? "19000101" : lineArray[5]), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                            account.idNumber = lineArray[6] != "" ? lineArray[6] : account.idNumber;

                            // Only the single letters M and F change the gender; any other code
                            // leaves it as it was.
                            switch (lineArray[7])
                            {
                                case "M":
                                    account.gender = "Male";
                                    break;
                                case "F":
                                    account.gender = "Female";
                                    break;
                                default:
                                    account.gender = account.gender;
                                    break;
                            }
                            break;
                        case "RV":

                            // noCoverFound is true when the RV line's second field is "02".
                            // Otherwise the DOB in field 5 of that line replaces the one taken
                            // from a P line.
                            noCoverFound = lineArray[1] == "02";

                            if (!noCoverFound)
                            {
                                patientAccountDOB = lineArray[5];
                            }

                            break;
                        case "E":
                            // footer
                            break;
                    }
                }
            }

            // ***** Note: The assumption here is that the account object MUST be passed by reference for the updates to happen.

            return patientAccountDOB;
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return (ex.Message);
        }
    }


    /// <summary>
    /// Sets up the payload for the claim service call.
    /// </summary>
    /// <param name="account">the account (invoice) to claim.</param>
    /// <param name="reversalRef">the claim log id when reversing a claim.</param>
    /// <param name="splitMods">true if modifiers are sent as separate treatment lines.</param>
    /// <returns>Payload as string</returns>
    public string SetupPayloadClaim(string txVersion, string transmissionNo, int mCounter, oAccount account, string reversalRef = "", bool splitMods = false)
    {
        try
        {
            // Z totals header variables
            decimal fClaimNetAmount = new decimal(0);
            decimal fClaimGrossAmount = new decimal(0);
            decimal fTotalClaimAmount = new decimal(0);
            decimal fClaimDiscountAmount = new decimal(0);
            decimal fClaimLevyAmount = new decimal(0);
            decimal fClaimMMAPSurcharge = new decimal(0);
            decimal fClaimCoPaymentAmount = new decimal(0);
            decimal fClaimPatientLiablePortion = new decimal(0);
            decimal fClaimMedicalFundLiableAmount = new decimal(0);
            decimal fMemberReimbursementAmount = new decimal(0);

            oMSClaim msClaim = new oMSClaim();
            // transmissionNo must be numeric, or Convert.ToInt32 throws and the catch returns the
            // exception text as the payload.
            msClaim.claimLogId = Convert.ToInt32(transmissionNo);
            StringBuilder sb = new StringBuilder();
            // A reversal reuses the original claim log id in the header so the reply refers to the
            // claim being reversed; a normal claim uses its own log id.
            sb.AppendLine(GetPayloadClaimH((reversalRef == "" ? transmissionNo : reversalRef), txVersion));
            // When any line builder throws, its catch returns the exception text, and that text is
            // appended here as the line.
            sb.AppendLine(GetPayloadClaimS());

            string msDestinationCode = string.Empty;
            // The M builder returns the destination code through the ref. If it stays empty, the
            // sentinel is returned before the claim row or any treatment rows are saved.
            sb.AppendLine(GetPayloadClaimM(account, ref msClaim, ref msDestinationCode));
            if(msDestinationCode == string.Empty)
            {
                return "No Valid Destination Code";
            }
            // The P builder fills the patient, place-of-service, height, weight and injury fields
            // on msClaim and returns the P line.
            sb.AppendLine(GetPayloadClaimP(account, ref msClaim));

            // The claim row is saved only after the M and P builders have filled it. Its recId
            // links the referring-doctor row and every treatment, and the totals are written later
            // by the update after the F line.
            msClaim.recId = xData.SaveTyped("recId", typeof(oMSClaim), msClaim, "pal_", false);

            // The referring-doctor line is added only when the number is neither empty nor "0". It
            // is attached to the claim through claimId, with treatmentId 0.
            if (account.referringDocNo != string.Empty && account.referringDocNo != "0")
            {
                sb.AppendLine(GetPayloadClaimDR(account, (int)enumDrTypeCode_DR.Referring_Doctor, msClaim.recId, 0));
            }

            // lines
            int treatmentNumber = 0;
            //  retrieve the accounts items
            ArrayList itemList = xData.GetTypedByCriteriaSpecific("recId", typeof(oAccount), "invoiceNo,isVisible,claimSend,liableMed", account.invoiceNo.ToString() + ",1,1,~>0", "sequence", "pal_", false);

            int counter = 0;
            // build ids for accounts with modX present
            oAccount mod0008Entry = new oAccount()
            {

            };
            // Like the 0008 placeholder above, these start as blank accounts. recId 0 means no
            // item with the code has been met yet, and a code whose amount stays at the default is
            // left out of the payload.
            oAccount mod0009Entry = new oAccount()
            {

            };
            oAccount mod0018Entry = new oAccount()
            {

            };
            oAccount mod0014Entry = new oAccount()
            {

            };


            // Items are read in sequence order. Plain and split items get treatment numbers as
            // they are met, and merged modifier groups are numbered after all of them.
            foreach (oAccount accountItem in itemList)
            {
                counter++;
                // Decides which items are skipped before any treatment is built.
                if (accountItem.modifier1 != string.Empty && !(counter > 1 && ((oAccount)itemList[counter - 1]).procedureCode == accountItem.procedureCode))
                {
                    continue;
                }

                oMSClaimTreatment msTreatment = new oMSClaimTreatment();

                // With splitMods, every item, including modifier items, becomes its own treatment
                // carrying its own amount.
                if (splitMods)
                {
                    // we send a claim for each item.
                    treatmentNumber = treatmentNumber + 1;
                    // claimId and treatmentNo are set before the T line is built because
                    // GetPayloadClaimT writes treatmentNo into the line.
                    msTreatment.claimId = msClaim.recId;
                    msTreatment.treatmentNo = treatmentNumber;

                    sb.AppendLine(GetPayloadClaimT(accountItem, ref msTreatment, reversalRef));
                    // GetPayloadClaimT fills msTreatment, and the save afterwards issues the recId
                    // that the DR, MD and D rows below need.
                    msTreatment.recId = xData.SaveTyped("recId", typeof(oMSClaimTreatment), msTreatment, "pal_", false);
                    // Every treatment gets an attending-doctor DR line taken from
                    // account.doctorNo.
                    sb.AppendLine(GetPayloadClaimDR(accountItem, (int)enumDrTypeCode_DR.Attending_Treating_Prescribing_Doctor, 0, msTreatment.recId));

                    // assisting doctor if mod 0008
                    if (accountItem.modifier1 == "0008" || accountItem.modifier1 == "0009")
                    {
                        if (accountItem.modifier2 != string.Empty)
                        {
                            sb.AppendLine(GetPayloadClaimDR(accountItem, (int)enumDrTypeCode_DR.Assisting_Doctor, 0, msTreatment.recId));
                        }
                    }

                    // check if MD is needed.
                    if (accountItem.modifier4 != string.Empty)
                    {
                        // An MD line is written only when modifier4 is set. The code "0005" is
                        // marked as a reduction modifier.
                        sb.AppendLine(GetPayloadClaimMD(accountItem, msTreatment.recId));
                    }

                    // The primary diagnosis line always uses icd1.
                    sb.AppendLine(GetPayloadClaimD(accountItem, true, msTreatment.recId));

                    // Secondary codes are gathered as a comma list and split again with empty
                    // parts skipped. Example: icd2 "A10" and icd4 "B20" give "A10,B20,", which
                    // yields two secondary D lines.
                    string diagnosisCodes = string.Empty;
                    if (accountItem.icd2 != string.Empty)
                    {
                        diagnosisCodes += accountItem.icd2 + ",";
                    }

                    if (accountItem.icd3 != string.Empty)
                    {
                        diagnosisCodes += accountItem.icd3 + ",";
                    }

                    if (accountItem.icd4 != string.Empty)
                    {
                        diagnosisCodes += accountItem.icd4 + ",";
                    }

                    if (accountItem.icd5 != string.Empty)
                    {
                        diagnosisCodes += accountItem.icd5 + ",";
                    }

                    if (accountItem.externalCause != string.Empty)
                    {
                        diagnosisCodes += accountItem.externalCause + ",";
                    }

                    if (diagnosisCodes != string.Empty)
                    {
                        foreach (string item in diagnosisCodes.Split(','))
                        {
                            if (item != string.Empty)
                            {
                                sb.AppendLine(GetPayloadClaimD(accountItem, false, msTreatment.recId, item));
                            }
                        }
                    }

                    // Z copies the item's amounts onto msTreatment and adds them to the totals.
                    // The update then saves those amounts onto the treatment row.
                    sb.AppendLine(GetPayLoadClaimZ(accountItem, ref fClaimNetAmount, ref fClaimGrossAmount, ref fTotalClaimAmount, ref fClaimDiscountAmount, ref fClaimLevyAmount, ref fClaimMMAPSurcharge, ref fClaimCoPaymentAmount, ref fClaimPatientLiablePortion, ref fClaimMedicalFundLiableAmount, ref fMemberReimbursementAmount, ref msTreatment));
                    xData.UpdateTyped("recId", msTreatment.recId.ToString(), typeof(oMSClaimTreatment), msTreatment, "pal_", false);
                }
                else if (accountItem.modifier1 != string.Empty)
                {
                    // modifiers are combined into a single line per modifier code
                    switch (accountItem.modifier1)
                    {
                        // Without splitMods, items with the same modifier code are merged. The
                        // first item becomes the representative, later items add their amount to
                        // it, and every recId goes into the list. Example: two 0008 items of
                        // 100.00 and 40.00 produce one combined line of 140.00, and the list holds
                        // both ids. The representative is the item object itself, so its amount
                        // grows only in memory.
                        case "0008":
                            if (mod0008Entry.recId == 0)
                            {
                                mod0008IdList = new ArrayList();
                                mod0008Entry = accountItem;
                            }
                            else
                            {
                                if (mod0008IdList == null)
                                {
                                    mod0008IdList = new ArrayList();
                                    mod0008Entry = accountItem;
                                }
                                mod0008Entry.amount += accountItem.amount;
                            }
                            mod0008IdList.Add(accountItem.recId);
                            break;
                        case "0009":
                            if (mod0009Entry.recId == 0)
                            {
                                mod0009IdList = new ArrayList();
                                mod0009Entry = accountItem;
                            }
                            else
                            {
                                if (mod0009IdList == null)
                                {
                                    mod0009IdList = new ArrayList();
                                    mod0009Entry = accountItem;
                                }
                                mod0009Entry.amount += accountItem.amount;
                            }
                            mod0009IdList.Add(accountItem.recId);
                            break;
                        case "0018":
                            if (mod0018Entry.recId == 0)
                            {
                                mod0018IdList = new ArrayList();
                                mod0018Entry = accountItem;
                            }
                            else
                            {
                                if (mod0018IdList == null)
                                {
                                    mod0018IdList = new ArrayList();
                                    mod0018Entry = accountItem;
                                }
                                mod0018Entry.amount += accountItem.amount;
                            }
                            mod0018IdList.Add(accountItem.recId);
                            break;
                        case "0014":
                            if (mod0014Entry.recId == 0)
                            {
                                mod0014IdList = new ArrayList();
                                mod0014Entry = accountItem;
                            }
                            else
                            {
                                if (mod0014IdList == null)
                                {
                                    mod0014IdList = new ArrayList();
                                    mod0014Entry = accountItem;
                                }
                                mod0014Entry.amount += accountItem.amount;
                            }
                            mod0014IdList.Add(accountItem.recId);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // we send a claim for each item.
                    treatmentNumber = treatmentNumber + 1;
                    // Items without a modifier follow the same sequence as the split branch: T,
                    // treatment save, attending DR, optional MD, primary and secondary D lines,
                    // then Z with the final update.
                    msTreatment.claimId = msClaim.recId;
                    msTreatment.treatmentNo = treatmentNumber;

                    sb.AppendLine(GetPayloadClaimT(accountItem, ref msTreatment, reversalRef));
                    msTreatment.recId = xData.SaveTyped("recId", typeof(oMSClaimTreatment), msTreatment, "pal_", false);
                    sb.AppendLine(GetPayloadClaimDR(accountItem, (int)enumDrTypeCode_DR.Attending_Treating_Prescribing_Doctor, 0, msTreatment.recId));

                    // assisting doctor if mod 0008
                    if (accountItem.modifier1 == "0008" || accountItem.modifier1 == "0009")
                    {
                        if (accountItem.modifier2 != string.Empty)
                        {
                            sb.AppendLine(GetPayloadClaimDR(accountItem, (int)enumDrTypeCode_DR.Assisting_Doctor, 0, msTreatment.recId));
                        }
                    }

                    // check if MD is needed.
                    if (accountItem.modifier4 != string.Empty)
                    {
                        sb.AppendLine(GetPayloadClaimMD(accountItem, msTreatment.recId));
                    }

                    sb.AppendLine(GetPayloadClaimD(accountItem, true, msTreatment.recId));

                    string diagnosisCodes = string.Empty;
                    if (accountItem.icd2 != string.Empty)
                    {
                        diagnosisCodes += accountItem.icd2 + ",";
                    }

                    if (accountItem.icd3 != string.Empty)
                    {
                        diagnosisCodes += accountItem.icd3 + ",";
                    }

                    if (accountItem.icd4 != string.Empty)
                    {
                        diagnosisCodes += accountItem.icd4 + ",";
                    }

                    if (accountItem.icd5 != string.Empty)
                    {
                        diagnosisCodes += accountItem.icd5 + ",";
                    }

                    if (accountItem.externalCause != string.Empty)
                    {
                        diagnosisCodes += accountItem.externalCause + ",";
                    }

                    if (diagnosisCodes != string.Empty)
                    {
                        foreach (string item in diagnosisCodes.Split(','))
                        {
                            if (item != string.Empty)
                            {
                                sb.AppendLine(GetPayloadClaimD(accountItem, false, msTreatment.recId, item));
                            }
                        }
                    }

                    sb.AppendLine(GetPayLoadClaimZ(accountItem, ref fClaimNetAmount, ref fClaimGrossAmount, ref fTotalClaimAmount, ref fClaimDiscountAmount, ref fClaimLevyAmount, ref fClaimMMAPSurcharge, ref fClaimCoPaymentAmount, ref fClaimPatientLiablePortion, ref fClaimMedicalFundLiableAmount, ref fMemberReimbursementAmount, ref msTreatment));
                    xData.UpdateTyped("recId", msTreatment.recId.ToString(), typeof(oMSClaimTreatment), msTreatment, "pal_", false);
                }
            }

            // add lines for mods
            if(mod0008Entry.amount > 0)
            {
                AppendModifierLines(reversalRef, ref fClaimNetAmount, ref fClaimGrossAmount, ref fTotalClaimAmount, ref fClaimDiscountAmount, ref fClaimLevyAmount, ref fClaimMMAPSurcharge, ref fClaimCoPaymentAmount, ref fClaimPatientLiablePortion, ref fClaimMedicalFundLiableAmount, ref fMemberReimbursementAmount, msClaim, ref sb, ref treatmentNumber, mod0008Entry);
            }
            if (mod0009Entry.amount > 0)
            {
                AppendModifierLines(reversalRef, ref fClaimNetAmount, ref fClaimGrossAmount, ref fTotalClaimAmount, ref fClaimDiscountAmount, ref fClaimLevyAmount, ref fClaimMMAPSurcharge, ref fClaimCoPaymentAmount, ref fClaimPatientLiablePortion, ref fClaimMedicalFundLiableAmount, ref fMemberReimbursementAmount, msClaim, ref sb, ref treatmentNumber, mod0009Entry);
            }
            if (mod0018Entry.amount > 0)
            {
                AppendModifierLines(reversalRef, ref fClaimNetAmount, ref fClaimGrossAmount, ref fTotalClaimAmount, ref fClaimDiscountAmount, ref fClaimLevyAmount, ref fClaimMMAPSurcharge, ref fClaimCoPaymentAmount, ref fClaimPatientLiablePortion, ref fClaimMedicalFundLiableAmount, ref fMemberReimbursementAmount, msClaim, ref sb, ref treatmentNumber, mod0018Entry);
            }
            if (mod0014Entry.amount > 0)
            {
                AppendModifierLines(reversalRef, ref fClaimNetAmount, ref fClaimGrossAmount, ref fTotalClaimAmount, ref fClaimDiscountAmount, ref fClaimLevyAmount, ref fClaimMMAPSurcharge, ref fClaimCoPaymentAmount, ref fClaimPatientLiablePortion, ref fClaimMedicalFundLiableAmount, ref fMemberReimbursementAmount, msClaim, ref sb, ref treatmentNumber, mod0014Entry);
            }

            // A count of zero means no line was written. The claim row, and any referring-doctor
            // row, have already been saved by then.
            if (treatmentNumber == 0)
            {
                // No valid transactions in the list
                // if account has no valid transactions we return without sending the request to mediswitch
                return "No Valid Transactions";
            }
            // The F line receives the finished totals, and the update below stores them on the
            // claim row.
            sb.AppendLine(GetPayloadClaimF(account, fClaimNetAmount, fClaimGrossAmount, fTotalClaimAmount, fClaimDiscountAmount, fClaimLevyAmount, fClaimMMAPSurcharge, fClaimCoPaymentAmount, fClaimPatientLiablePortion, fClaimMedicalFundLiableAmount, fMemberReimbursementAmount, ref msClaim));
            xData.UpdateTyped("recId", msClaim.recId.ToString(), typeof(oMSClaim), msClaim, "pal_", false);
            // The footer repeats the header's transmission reference, a claim count of 1, and the
            // gross total with its period removed. Example: a gross of 150.00 under a culture with
            // a period separator gives "E|42|1|15000|".
            sb.AppendLine(GetPayloadClaimE((reversalRef == "" ? transmissionNo : reversalRef), 1, fClaimGrossAmount));
            return (sb.ToString());
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return (ex.Message);
        }
    }

    /// <summary>
    /// Writes one combined treatment for a modifier code using the representative account, whose
    /// amount holds the group's sum. The lines are T, attending DR, an optional assisting DR for
    /// 0008 or 0009, primary and secondary D, then Z, which adds to the running totals. Unlike the
    /// per-item branches it adds no MD line. treatmentNumber is shared by ref so numbering
    /// continues after the plain items.
    /// </summary>
    private void AppendModifierLines(string reversalRef, ref decimal fClaimNetAmount, ref decimal fClaimGrossAmount, ref decimal fTotalClaimAmount, ref decimal fClaimDiscountAmount, ref decimal fClaimLevyAmount, ref decimal fClaimMMAPSurcharge, ref decimal fClaimCoPaymentAmount, ref decimal fClaimPatientLiablePortion, ref decimal fClaimMedicalFundLiableAmount, ref decimal fMemberReimbursementAmount, oMSClaim msClaim, ref StringBuilder payloadBuilder, ref int treatmentNumber, oAccount modAccount)
    {
        oMSClaimTreatment msTreatment = new oMSClaimTreatment();

        treatmentNumber = treatmentNumber + 1;
        msTreatment.claimId = msClaim.recId;
        msTreatment.treatmentNo = treatmentNumber;

        // The representative's non-empty modifier1 makes GetPayloadClaimT mark this line as a
        // modifier treatment whose code is the modifier itself.
        payloadBuilder.AppendLine(GetPayloadClaimT(modAccount, ref msTreatment, reversalRef));
        msTreatment.recId = xData.SaveTyped("recId", typeof(oMSClaimTreatment), msTreatment, "pal_", false);
        payloadBuilder.AppendLine(GetPayloadClaimDR(modAccount, (int)enumDrTypeCode_DR.Attending_Treating_Prescribing_Doctor, 0, msTreatment.recId));

        // assisting doctor if mod 0008
        if (modAccount.modifier1 == "0008" || modAccount.modifier1 == "0009")
        {
            if (modAccount.modifier2 != string.Empty)
            {
                payloadBuilder.AppendLine(GetPayloadClaimDR(modAccount, (int)enumDrTypeCode_DR.Assisting_Doctor, 0, msTreatment.recId));
            }
        }

        payloadBuilder.AppendLine(GetPayloadClaimD(modAccount, true, msTreatment.recId));

        string diagnosisCodes = string.Empty;
        if (modAccount.icd2 != string.Empty)
        {
            diagnosisCodes += modAccount.icd2 + ",";
        }

        if (modAccount.icd3 != string.Empty)
        {
            diagnosisCodes += modAccount.icd3 + ",";
        }

        if (modAccount.icd4 != string.Empty)
        {
            diagnosisCodes += modAccount.icd4 + ",";
        }

        if (modAccount.icd5 != string.Empty)
        {
            diagnosisCodes += modAccount.icd5 + ",";
        }

        if (modAccount.externalCause != string.Empty)
        {
            diagnosisCodes += modAccount.externalCause + ",";
        }

        if (diagnosisCodes != string.Empty)
        {
            foreach (string item in diagnosisCodes.Split(','))
            {
                if (item != string.Empty)
                {
                    payloadBuilder.AppendLine(GetPayloadClaimD(modAccount, false, msTreatment.recId, item));
                }
            }
        }

        payloadBuilder.AppendLine(GetPayLoadClaimZ(modAccount, ref fClaimNetAmount, ref fClaimGrossAmount, ref fTotalClaimAmount, ref fClaimDiscountAmount, ref fClaimLevyAmount, ref fClaimMMAPSurcharge, ref fClaimCoPaymentAmount, ref fClaimPatientLiablePortion, ref fClaimMedicalFundLiableAmount, ref fMemberReimbursementAmount, ref msTreatment));
        xData.UpdateTyped("recId", msTreatment.recId.ToString(), typeof(oMSClaimTreatment), msTreatment, "pal_", false);
    }

    /// <summary>
    /// assume only 1 claim per request
    /// 
    /// Base header
    /// </summary>
    /// <returns></returns>
    private string GetPayloadClaimH(string transmissionNo, string txVersion)
    {
        // Each part is trimmed and the line ends with two pipes, leaving an empty last field.
        // Example: transmission 42 and version 120 give "H|42|120|" followed by the software name
        // and "||".
        return ("H|" + transmissionNo.Trim() + "|" + txVersion.Trim() + "|" + mainSetup.softwareName.Trim() + "||");
    }
    /// <summary>
    /// Base header
    /// </summary>
    /// <returns></returns>
    private string GetPayloadClaimS()
    {
        try
        {
            string sCounter = "1";

            string practiceVat = "";
            // The VAT number comes from the practice whose practiceNo equals mainSetup.bpPCNS,
            // with the last match winning. It is empty when no practice row matches.
            foreach (oMedicalPractice practiceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPractice), "practiceNo", mainSetup.bpPCNS, "", "pal_", false))
            {
                practiceVat = practiceItem.vatNum;
            }

            // The S fields are the current time in the pattern yyyMMddhhmm, the PCNS number, the
            // practice name, counter 1 and the VAT number.
            return ("S|" + DateTime.Now.ToString("yyyMMddhhmm").Trim() + "|" + mainSetup.bpPCNS.Trim() + "|" + mainSetup.bpName.Trim() + "|" + sCounter.Trim() + "|" + practiceVat.Trim() + "|");
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return (ex.Message);
        }

    }

    /// <summary>
    /// 
    /// Base header
    /// </summary>
    /// <returns></returns>
    private string GetPayloadClaimM(oAccount account, ref oMSClaim msClaim, ref string msDestinationCode)
    {
        try
        {
            DataTable patientDetails = xData.GetSurfaceItemData(0, account.surfaceItemId, false);
            // The member's mobile number is read from row 0 of the patient's surface data. No row,
            // or a missing column, throws into the catch.
            msClaim.memberCellphone = patientDetails.Rows[0]["PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_MobileNumber"].ToString();

            // The destination code is written to both msClaim and the ref argument.
            // SetupPayloadClaim's empty check depends on the ref copy.
            foreach (oMedicalScheme schemeItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalScheme), "code", account.medCode, "", "pal_", false))
            {
                msClaim.msDestinationCode = schemeItem.msDestinationCode;
                msDestinationCode = schemeItem.msDestinationCode;
            }

            foreach (oMedicalAdministrator adminItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalAdministrator), "msDestinationCode", msClaim.msDestinationCode, "", "pal_", false))
            {
                // The scheme name is cut to its first 20 characters, so a 25-character name is
                // sent as its first 20 and a shorter one unchanged.
                if (adminItem.medSchemeName.Length > 20)
                {
                    msClaim.medSchemeName = adminItem.medSchemeName.Substring(0, 20);
                }
                else
                {
                    msClaim.medSchemeName = adminItem.medSchemeName;
                }

            }

            msClaim.memberIdNumber = account.idNumber;
            msClaim.memberTitle = account.title;
            msClaim.memberInitials = account.initials;
            msClaim.memberSurname = account.surname;
            msClaim.memberFullNames = account.name;

            string medAidNo = account.medAidNumber;
            // An injury-on-duty account sends its IOD reference, cut to 20 characters, in place of
            // the medical aid number.
            if (account.isIOD)
            {
                medAidNo = (account.iodRefNo.Length > 20 ? account.iodRefNo.Substring(0, 20) : account.iodRefNo);
            }
            msClaim.membershipNumber = medAidNo;
            msClaim.cardSwipeInd = false;
            // The practice's patient number doubles as the member account number.
            msClaim.memberAccountNo = account.patientNumber.ToString();
            // The postal address and scheme plan fields are sent blank.
            msClaim.address1 = "";
            msClaim.address2 = "";
            msClaim.town = "";
            msClaim.postalCode = "";
            msClaim.medSchemePlanName = "";
            msClaim.medSchemePlanNo = "";
            msClaim.medSchemeRegNo = "";
            msClaim.medSchemeRegType = "";
            msClaim.medSchemeClaimOption = "";

            // Fields are written in a fixed order and trimmed; empty ones still take their
            // position between pipes. The destination code comes last.
            return ("M|" + msClaim.memberIdNumber.Trim() + "|" +
                    msClaim.memberTitle.Trim() + "|" +
                    msClaim.memberInitials.Trim() + "|" +
                    msClaim.memberSurname.Trim() + "|" +
                    msClaim.memberFullNames.Trim() + "|" +
                    msClaim.membershipNumber.Trim() + "|" +
                    (msClaim.cardSwipeInd ? "Y" : "N") + "|" +
                    msClaim.memberAccountNo.Trim() + "|" +
                    msClaim.address1.Trim() + "|" +
                    msClaim.address2.Trim() + "|" +
                    msClaim.town.Trim() + "|" +
                    msClaim.postalCode.Trim() + "|" +
                    msClaim.memberCellphone.Trim() + "|" +
                    msClaim.medSchemePlanName.Trim() + "|" +
                    msClaim.medSchemePlanNo.Trim() + "|" +
                    msClaim.medSchemeName.Trim() + "|" +
                    msClaim.medSchemeRegNo.Trim() + "|" +
                    msClaim.medSchemeRegType.Trim() + "|" +
                    msClaim.medSchemeClaimOption.Trim() + "|" +
                    msClaim.msDestinationCode.Trim() + "|");
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return (ex.Message);
        }
    }

    /// <summary>
    /// 
    /// Base header
    /// </summary>
    /// <returns></returns>
    private string GetPayloadClaimP(oAccount account, ref oMSClaim msClaim)
    {
        try
        {
            DataTable patientDetails = xData.GetSurfaceItemData(0, account.surfaceItemId, false);

            // The date of birth, gender and id come from the patient's surface data, not from the
            // account fields. This is the same row ValidateMSVPatientData reads.
            msClaim.patientDOB = Convert.ToDateTime(patientDetails.Rows[0]["PatientInformation_PatientDetails_DateofBirth"]);
            // Only the first character of the stored gender text is sent, so "Male" becomes M. An
            // empty value throws into the catch.
            msClaim.patientGender = patientDetails.Rows[0]["PatientInformation_PatientDetails_Gender"].ToString().Substring(0, 1);
            msClaim.patientIdNumber = patientDetails.Rows[0]["PatientInformation_PatientDetails_IDPassportNumber"].ToString();
            // The active place-of-service row whose indicator matches the account supplies the in-
            // or out-of-hospital indicator; the last match wins. With no match the indicator is
            // not assigned here.
            foreach (oPlaceOfService posItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oPlaceOfService), "indicator,isActive", account.placeOfService + ",1", "", "pal_", false))
            {
                msClaim.inOutHospitalInd = GetInOrOutOfHopsital(posItem.rateType);
            }
            msClaim.dependantCode = account.patientCode;
            msClaim.patientSurname = account.patientSurname;
            msClaim.patientInitials = account.patientInitials;
            msClaim.patientFullName = account.patientName;
            msClaim.patientAccountNo = account.patientNumber.ToString();
            // The invoice number goes out as the claim reference. Replies echo it in the P line,
            // and ReverseClaim reads it back to find the invoice.
            msClaim.claimRefNo = account.invoiceNo.ToString();
            msClaim.medSchemeAuthNo = account.authorisationNo;
            msClaim.patientRelationCode = "";
            // The recall date is the placeholder, so its field is sent empty.
            msClaim.recallDate = new DateTime(1900, 1, 1);

            int patientHeight = 0;
            int patientWeight = 0;
            // Height and weight come from the first claimable item whose modifier1 is 0018:
            // modifier2 is the height and modifier3 the weight, multiplied by 1000. Example: "70"
            // becomes 70000. Non-numeric text parses to 0, and a zero value is sent as an empty
            // field.
            foreach (oAccount item in xData.GetTypedByCriteriaSpecific("recId", typeof(oAccount), "invoiceNo,isVisible,claimSend", account.invoiceNo.ToString() + ",1,1", "", "pal_", false))
            {
                if (item.modifier1 == "0018")
                {
                    int.TryParse(item.modifier2, out patientHeight);
                    int.TryParse(item.modifier3, out patientWeight);
                    patientWeight = patientWeight * 1000;
                    break;
                }
            }

            msClaim.patientHeight = patientHeight;
            msClaim.patientWeight = patientWeight;

            // The injury-on-duty fields are filled only for IOD accounts, with "01" as the
            // indicator. For other accounts they are blank and the injury date is the placeholder,
            // sent empty.
            msClaim.COIDInd = account.isIOD ? "01" : "";
            msClaim.dateOfInjury = account.isIOD ? account.iodDate : new DateTime(1900,1,1);
            msClaim.employerName = account.isIOD ? account.iodEmployerName : "";
            msClaim.employerRegNo = account.isIOD ? account.iodEmployerRegNo : "";
            msClaim.employeeNo = account.isIOD ? account.iodEmployeeNo : "";
            msClaim.COIDRefNo = account.isIOD ? account.iodRefNo : "";

            return ("P|" + msClaim.dependantCode.Trim() + "|" +
                    msClaim.patientSurname.Trim() + "|" +
                    msClaim.patientInitials.Trim() + "|" +
                    msClaim.patientFullName.Trim() + "|" +
                    framework_library.utils.stripCharacters(msClaim.patientDOB.ToString("yyyyMMdd")) + "|" +
                    msClaim.patientGender.Trim() + "|" +
                    msClaim.patientRelationCode.Trim() + "|" +
                    msClaim.patientIdNumber.Trim() + "|" +
                    (msClaim.recallDate.ToString("yyyyMMdd") == "19000101" ? "" : msClaim.recallDate.ToString("yyyyMMdd")) + "|"+
                    msClaim.COIDInd.Trim() + "|" +
                    (msClaim.dateOfInjury.ToString("yyyyMMdd") == "19000101" ? "" : msClaim.dateOfInjury.ToString("yyyyMMdd")) + "|" +
                    msClaim.employerName.Trim() + "|" +
                    msClaim.employerRegNo.Trim() + "|" +
                    msClaim.employeeNo.Trim() + "|" +
                    msClaim.COIDRefNo.Trim() + "|" +
                    msClaim.medSchemeAuthNo.Trim() + "|" +
                    msClaim.medSchemeAuthNo.Trim() + "|" +
                    msClaim.patientAccountNo.Trim() + "|" +
                    msClaim.inOutHospitalInd.Trim() + "|" +
                    (msClaim.patientHeight == 0 ? "" : msClaim.patientHeight.ToString().Trim()) + "|" +
                    (msClaim.patientWeight == 0 ? "" : msClaim.patientWeight.ToString().Trim()) + "|" +
                    msClaim.claimRefNo.Trim() + "|");
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return (ex.Message);
        }
    }

    /// <summary>
    /// Prescribing Doctor
    /// </summary>
    /// <returns></returns>
    private string GetPayloadClaimDR(oAccount account, int drType, int claimId, int treatmentId)
    {
        try
        {
            // Setup the MSClaim objects
            oMSClaimDoctor msDoctor = new oMSClaimDoctor();
            msDoctor.claimId = claimId;
            msDoctor.treatmentId = treatmentId;
            // The enum value is padded to two digits: attending gives "01", assisting "02" and
            // referring "05". GetHashCode on the int returns the same number.
            msDoctor.doctorTypeCode = ((int)(enumDrTypeCode_DR)drType).GetHashCode().ToString().PadLeft(2, '0');
            // The HPCSA type "01" is the default. It is cleared below for assisting and referring
            // doctors.
            msDoctor.doctorCMSTypeInd = ((int)enumCMSDrType.HPCSA).ToString().PadLeft(2, '0');
            msDoctor.dispensingDocLicenseNo = "";
            msDoctor.designatedServiceProviderInd = false;
            msDoctor.doctorTrackingNo = "";

            switch (drType)
            {
                case (int)enumDrTypeCode_DR.Attending_Treating_Prescribing_Doctor:

                    // The attending doctor is the oMedicalDoctor whose recId equals
                    // account.doctorNo. Its BHF number is sent as the practice number, and an
                    // empty HPCSA number is sent as "999999".
                    foreach (oMedicalDoctor drItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalDoctor), "recId", account.doctorNo.ToString(), "", "pal_", false))
                    {
                        msDoctor.doctorPCNSNumber = drItem.BHFRegNo;
                        msDoctor.doctorName = drItem.name + " " + drItem.surname;
                        msDoctor.doctorCMSRegNo = (drItem.HPCSARegNo == "" ? "999999" : drItem.HPCSARegNo);
                    }

                    break;
                case (int)enumDrTypeCode_DR.Assisting_Doctor:
                    // The assisting doctor's number and name come from modifier2 and modifier3 of
                    // the item, with no registration details.
                    msDoctor.doctorPCNSNumber = account.modifier2;
                    msDoctor.doctorName = account.modifier3;
                    msDoctor.doctorCMSRegNo = "";
                    msDoctor.doctorCMSTypeInd = "";

                    break;
                case (int)enumDrTypeCode_DR.Referring_Doctor:
                    // The referring doctor comes from the account's own referringDocNo and
                    // referringDoctor fields.
                    msDoctor.doctorPCNSNumber = account.referringDocNo;
                    msDoctor.doctorName = account.referringDoctor;
                    msDoctor.doctorCMSRegNo = "";
                    msDoctor.doctorCMSTypeInd = "";
                    break;
                default:
                    break;

            }

            // The row is saved with either claimId or treatmentId set and the other 0, as the
            // callers pass them. Referring doctors hang off the claim and the others off a
            // treatment.
            xData.SaveTyped("recId", typeof(oMSClaimDoctor), msDoctor, "pal_", false);
            // The designated-provider flag is always written as N and the tracking and licence
            // numbers as blanks.
            return ("DR|" + msDoctor.doctorPCNSNumber.Trim() + "|" +
                    msDoctor.doctorName.Trim() + "|" +
                    msDoctor.doctorTypeCode.Trim() + "|" +
                    msDoctor.doctorCMSRegNo.Trim() + "|" +
                    msDoctor.doctorCMSTypeInd.Trim() + "|" +
                    msDoctor.dispensingDocLicenseNo.Trim() + "|" +
                    (msDoctor.designatedServiceProviderInd ? "Y" : "N") + "|" +
                    msDoctor.doctorTrackingNo.Trim() + "|");

        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return ex.Message;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="account"></param>
    /// <param name="isPrimary"></param>
    /// <returns></returns>
    private string GetPayloadClaimD(oAccount account, bool isPrimary, int treatmentId, string icd10Item = "")
    {
        try
        {
            // Setup the MSClaim objects
            oMSClaimDiagnosis msDiag = new oMSClaimDiagnosis();
            msDiag.treatmentID = treatmentId;
            // This uses the diagnosis doctor enum, where attending is 1 and gives "01". Its
            // numbering differs from the DR enum's.
            msDiag.doctorTypeCode = ((int)enumDrTypeCode_D.Attending_Doctor_Prescribing).ToString().PadLeft(2, '0'); ;
            msDiag.diagnosisCodeType = ((int)enumDiagnosisCodeType.ICD10).ToString().PadLeft(2, '0');
            // A primary call uses icd1 with extended type "01". A secondary call uses the code it
            // is given with "02". Example: icd2 "A10" yields a D line ending
            // "A10|<description>|02|".
            msDiag.diagnosisCode = (icd10Item != "" ? icd10Item : account.icd1);
            msDiag.extendedDiagnosis = icd10Item != "" ? 
                                        ((int)enumExterdedDiagnosis.Secondary).ToString().PadLeft(2, '0') :
                                        ((int)enumExterdedDiagnosis.Primary).ToString().PadLeft(2, '0');

            // The description comes from the ICD-10 table row whose icdCode equals the code, with
            // the last match winning.
            foreach (oMedicalICD10 item in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalICD10), "icdCode", msDiag.diagnosisCode, "", "pal_", false))
            {
                msDiag.diagnosisDescription = item.icdDescription;
            }
            // The diagnosis row is saved before the line is built, linked to its treatment through
            // treatmentID.
            xData.SaveTyped("recId", typeof(oMSClaimDiagnosis), msDiag, "pal_", false);

            return ("D|" + msDiag.doctorTypeCode.Trim() + "|" +
                    msDiag.diagnosisCodeType.Trim() + "|" +
                    msDiag.diagnosisCode.Trim() + "|" +
                    msDiag.diagnosisDescription.Trim() + "|" +
                    msDiag.extendedDiagnosis.Trim() + "|");
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return ex.Message;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="account"></param>
    private string GetPayloadClaimT(oAccount account, ref oMSClaimTreatment msTreatment, string reversalRef = "")
    {
        try
        {

            string authNo = "";

            // A normal claim takes the authorisation number from the account item.
            if (reversalRef == "")
            {
                authNo = account.authorisationNo;
            }
            else
            {
                // A reversal takes the authorisation number from the claim response stored for the
                // original claim log id, with the last match winning.
                foreach (oMSClaimResponse reponseItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMSClaimResponse), "claimLogId", reversalRef, "", "pal_", false))
                {
                    authNo = reponseItem.authorizationNo;
                }
            }

            // Setup the MSClaim objects
            msTreatment.treatmentStartDate = account.dateOfService;
            // The end date is the placeholder, so the T line sends it empty.
            msTreatment.treatmentEndDate = new DateTime(1900, 1, 1);

            msTreatment.authorizationNo = authNo;
            msTreatment.invoiceNo = "";
            // The account item's recId is sent as the claim line number. ProcessClaimResponse
            // reads the echoed value to find the item to mark.
            msTreatment.claimLineNo = account.recId.ToString();
            // The defaults are tariff treatment "02", unit quantity "06", NHRPL code type "01",
            // NHRPL rate "01" and acute benefit "01", each an enum value padded to two digits.
            msTreatment.treatmentTypeInd = ((int)enumTreatmentTypeInd.Tariff).ToString().PadLeft(2, '0');
            msTreatment.qty = account.qty;
            msTreatment.qtyTypeInd = ((int)enumQtyUnitTypeInd.Unit).ToString().PadLeft(2, '0');
            // A consumable code, when present, is sent in place of the procedure code.
            msTreatment.code = (account.consumableCode != string.Empty ? account.consumableCode : account.procedureCode);
            msTreatment.codeType = ((int)enumTariffTypeCode.NHRPL).ToString().PadLeft(2, '0');
            msTreatment.modifierType = "";
            msTreatment.nappiCode = account.procedureNAPPI;
            msTreatment.traiffInd = ((int)enumServiceRateInd.NHRPL).ToString().PadLeft(2, '0');
            msTreatment.description = account.procedureDescription;
            msTreatment.registeredPMB = false;
            msTreatment.scriptWrittenDate = new DateTime(1900, 1, 1);
            msTreatment.benefitTypeInd = ((int)enumBenefitTypeInd.Acute).ToString().PadLeft(2, '0');
            msTreatment.hospitalTariffType = "";
            msTreatment.labPCNS = "";
            msTreatment.labRefNo = "";
            msTreatment.labName = "";
            msTreatment.resubmitReasonCode = "";
            msTreatment.originalClaimNo = "";
            msTreatment.originalClaimDate = new DateTime(1900, 1, 1);
            msTreatment.placeOfServiceCode = account.placeOfService.ToString();

            // A modifier item is sent as treatment type "03" with modifier1 as its code and
            // add-modifier type "03". Its description comes from the oMedicalProcedure row whose
            // code equals the modifier.
            if (account.modifier1.Length > 0)
            {
                msTreatment.treatmentTypeInd = ((int)enumTreatmentTypeInd.Modifier).ToString().PadLeft(2, '0');
                msTreatment.code = account.modifier1;
                msTreatment.modifierType = ((int)enumModifierType.AddModifier).ToString().PadLeft(2, '0');
                foreach (oMedicalProcedure procItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalProcedure), "code", account.modifier1, "", "pal_", false))
                {
                    msTreatment.description = procItem.description;
                }
            }

            // The quantity is printed with any period removed. Placeholder dates become empty
            // fields, and the place-of-service code closes the line.
            return ("T|" + msTreatment.treatmentNo.ToString().Trim() + "|" +
                    msTreatment.treatmentStartDate.ToString("yyyyMMdd") + "|" +
                    (msTreatment.treatmentEndDate.ToString("yyyyMMdd") == "19000101" ? "" : msTreatment.treatmentEndDate.ToString("yyyyMMdd")) + "|" +
                    msTreatment.authorizationNo.Trim() + "|" +
                    msTreatment.invoiceNo.Trim() + "|" +
                    msTreatment.claimLineNo.Trim() + "|" +
                    msTreatment.treatmentTypeInd.Trim() + "|" +
                    msTreatment.qty.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.qtyTypeInd.Trim() + "|" +
                    msTreatment.code.Trim() + "|" +
                    msTreatment.codeType.Trim() + "|" +
                    msTreatment.modifierType.Trim() + "|" +
                    msTreatment.nappiCode.Trim() + "|" +
                    msTreatment.traiffInd.Trim() + "|" +
                    msTreatment.description.Trim() + "|" +
                    (msTreatment.registeredPMB ? "Y" : "N") + "|" +
                    (msTreatment.scriptWrittenDate.ToString("yyyyMMdd") == "19000101" ? "" : msTreatment.scriptWrittenDate.ToString("yyyyMMdd")) + "|" +
                    msTreatment.benefitTypeInd.Trim() + "|" +
                    msTreatment.hospitalTariffType.Trim() + "|" +
                    msTreatment.labPCNS.Trim() + "|" +
                    msTreatment.labRefNo.Trim() + "|" +
                    msTreatment.labName.Trim() + "|" +
                    msTreatment.resubmitReasonCode.Trim() + "|" +
                    msTreatment.originalClaimNo.Trim() + "|" +
                    (msTreatment.originalClaimDate.ToString("yyyyMMdd") == "19000101" ? "" : msTreatment.originalClaimDate.ToString("yyyyMMdd")) + "|" +
                    msTreatment.placeOfServiceCode.Trim() + "|");
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return ex.Message;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="account"></param>
    /// <returns></returns>
    private string GetPayloadClaimMD(oAccount account, int treatmentId)
    {
        try
        {
            // Setup the MSClaim objects
            oMSClaimModifier msModifier = new oMSClaimModifier();
            msModifier.treatmentId = treatmentId;
            // Only the code "0005" is given the reduction-modifier type "02"; other codes are not
            // assigned a type here.
            if (account.modifier4 == "0005")
            {
                msModifier.modifierType = ((int)enumModifierType.ReductionModifier).ToString().PadLeft(2, '0');
            }
            msModifier.modifierCode = account.modifier4;
            xData.SaveTyped("recId", typeof(oMSClaimModifier), msModifier, "pal_", false);

            return ("MD|" + msModifier.modifierCode.Trim() + "|" +
                    msModifier.modifierType.Trim() + "|");
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return ex.Message;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    private string GetPayLoadClaimG()
    {
        try
        {
            string gText = "";

            return ("G|" + gText + "|");
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return ex.Message;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="account"></param>
    /// <param name="fClaimNetAmount"></param>
    /// <param name="fClaimGrossAmount"></param>
    /// <param name="fTotalClaimAmount"></param>
    /// <param name="fClaimDiscountAmount"></param>
    /// <param name="fClaimLevyAmount"></param>
    /// <param name="fClaimMMAPSurcharge"></param>
    /// <param name="fClaimCoPaymentAmount"></param>
    /// <param name="fClaimPatientLiablePortion"></param>
    /// <param name="fClaimMedicalFundLiableAmount"></param>
    /// <param name="fMemberReimbursementAmount"></param>
    /// <returns></returns>
    private string GetPayLoadClaimZ(oAccount account, ref decimal fClaimNetAmount, ref decimal fClaimGrossAmount, ref decimal fTotalClaimAmount, ref decimal fClaimDiscountAmount, ref decimal fClaimLevyAmount, ref decimal fClaimMMAPSurcharge, ref decimal fClaimCoPaymentAmount, ref decimal fClaimPatientLiablePortion, ref decimal fClaimMedicalFundLiableAmount, ref decimal fMemberReimbursementAmount, ref oMSClaimTreatment msTreatment)
    {
        try
        {
            // Net, gross and claimed amounts all equal the item amount. The liable split comes
            // from liablePat and liableMed, and every fee field is zero.
            msTreatment.treatmentNetAmount = account.amount;
            msTreatment.treatmentGrossAmount = account.amount;
            msTreatment.dispensingFee = new decimal(0);
            msTreatment.containerFee = new decimal(0);
            msTreatment.excessTimeFee = new decimal(0);
            msTreatment.callOutFee = new decimal(0);
            msTreatment.copyFee = new decimal(0);
            msTreatment.deliveryFee = new decimal(0);
            msTreatment.contractFee = new decimal(0);
            msTreatment.treatmentClaimedAmount = account.amount;
            msTreatment.discountAmount = new decimal(0);
            msTreatment.patientLevyAmount = new decimal(0);
            msTreatment.mmapSurcharge = new decimal(0);
            msTreatment.patientCoPaymentAmount = new decimal(0);
            msTreatment.patientLiableAmount = account.liablePat;
            msTreatment.medicalFundLiableAmount = account.liableMed;
            msTreatment.memberReimbursementAmount = new decimal(0);

            // Only these three totals and the two liable totals grow. The self-assignments below
            // leave the other totals as they were.
            fClaimNetAmount += account.amount;
            fClaimGrossAmount += account.amount;
            fTotalClaimAmount += account.amount;
            fClaimDiscountAmount = fClaimDiscountAmount;
            fClaimLevyAmount = fClaimLevyAmount;
            fClaimMMAPSurcharge = fClaimMMAPSurcharge;
            fClaimCoPaymentAmount = fClaimCoPaymentAmount;
            fClaimPatientLiablePortion += account.liablePat;
            fClaimMedicalFundLiableAmount += account.liableMed;
            fMemberReimbursementAmount = fMemberReimbursementAmount;

            // Each amount is printed with its period removed, so the value depends on the
            // decimal's scale. Example: 150.00 gives "15000", 150.5 gives "1505", and a zero fee
            // gives "0".
            return ("Z|" + msTreatment.treatmentNetAmount.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.treatmentGrossAmount.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.dispensingFee.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.containerFee.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.excessTimeFee.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.callOutFee.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.copyFee.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.deliveryFee.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.contractFee.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.treatmentClaimedAmount.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.discountAmount.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.patientLevyAmount.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.mmapSurcharge.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.patientCoPaymentAmount.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.patientLiableAmount.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.medicalFundLiableAmount.ToString().Replace(".", "").Trim() + "|" +
                    msTreatment.memberReimbursementAmount.ToString().Replace(".", "").Trim() + "|");

        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return ex.Message;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="account"></param>
    /// <param name="fClaimNetAmount"></param>
    /// <param name="fClaimGrossAmount"></param>
    /// <param name="fTotalClaimAmount"></param>
    /// <param name="fClaimDiscountAmount"></param>
    /// <param name="fClaimLevyAmount"></param>
    /// <param name="fClaimMMAPSurcharge"></param>
    /// <param name="fClaimCoPaymentAmount"></param>
    /// <param name="fClaimPatientLiablePortion"></param>
    /// <param name="fClaimMedicalFundLiableAmount"></param>
    /// <param name="fMemberReimbursementAmount"></param>
    /// <returns></returns>
    private string GetPayloadClaimF(oAccount account, decimal fClaimNetAmount, decimal fClaimGrossAmount, decimal fTotalClaimAmount, decimal fClaimDiscountAmount, decimal fClaimLevyAmount, decimal fClaimMMAPSurcharge, decimal fClaimCoPaymentAmount, decimal fClaimPatientLiablePortion, decimal fClaimMedicalFundLiableAmount, decimal fMemberReimbursementAmount, ref oMSClaim msClaim)
    {
        try
        {
            // The accumulated totals are copied onto the claim row. The caller then saves them
            // through its update after this line is built.
            msClaim.claimNetAmount = fClaimNetAmount;
            msClaim.claimGrossAmount = fClaimGrossAmount;
            msClaim.totalClaimedAmount = fTotalClaimAmount;
            msClaim.claimDiscountAmount = fClaimDiscountAmount;
            msClaim.claimDeductableLevyAmount = fClaimLevyAmount;
            msClaim.claimMMAPSurcharge = fClaimMMAPSurcharge;
            msClaim.claimCoPaymentAmount = fClaimCoPaymentAmount;
            msClaim.receiptNo = "";
            msClaim.claimPatientLiableAmount = fClaimPatientLiablePortion;
            msClaim.claimMedicalFundLiableAmount = fClaimMedicalFundLiableAmount;
            msClaim.memberReimbursementAmount = fMemberReimbursementAmount;

            // The same period-stripping format as the Z line applies, and the receipt number is
            // sent blank.
            return ("F|" + msClaim.claimNetAmount.ToString().Replace(".", "").Trim() + "|" +
                    msClaim.claimGrossAmount.ToString().Replace(".", "").Trim() + "|" +
                    msClaim.totalClaimedAmount.ToString().Replace(".", "").Trim() + "|" +
                    msClaim.claimDiscountAmount.ToString().Replace(".", "").Trim() + "|" +
                    msClaim.claimDeductableLevyAmount.ToString().Replace(".", "").Trim() + "|" +
                    msClaim.claimMMAPSurcharge.ToString().Replace(".", "").Trim() + "|" +
                    msClaim.claimCoPaymentAmount.ToString().Replace(".", "").Trim() + "|" +
                    msClaim.receiptNo.Trim() + "|" +
                    msClaim.claimPatientLiableAmount.ToString().Replace(".", "").Trim() + "|" +
                    msClaim.claimMedicalFundLiableAmount.ToString().Replace(".", "").Trim() + "|" +
                    msClaim.memberReimbursementAmount.ToString().Replace(".", "").Trim() + "|");
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return ex.Message;
        }
    }

    /// <summary>
    /// End of payload
    /// </summary>
    /// <param name="transmissionNo"></param>
    /// <param name="numberOfClaims"></param>
    /// <returns></returns>
    private string GetPayloadClaimE(string transmissionNo, int numberOfClaims, decimal valueOfClaims)
    {
        // The count and value are printed as given, with the value's period removed.
        // SetupPayloadClaim passes 1 and the gross total.
        return ("E|" + transmissionNo.Trim() + "|" + numberOfClaims.ToString().Trim() + "|" + valueOfClaims.ToString().Replace(".", "").Trim() + "|");
    }

    #endregion

    #region response process

    /// <summary>
    /// Process the claim response, save it and update the claimed account items.
    /// </summary>
    /// <param name="logClaim">the object representing the log of the Mediswitch Claim call.</param>
    /// <returns>string - Returns the invoice id</returns>
    private string ProcessClaimResponse(oMSLog logClaim, bool isReversal = false)
    {
        try
        {
            string invoiceNo = "";
            string sResponse = logClaim.response;
            // The response row is saved first so its recId can link treatments and comments. The
            // treatment holder starts blank, so R or G lines arriving before any T line attach to
            // recId 0.
            oMSClaimResponse msResponse = new oMSClaimResponse();
            oMSClaimResponseTreatment msResponseTreatment = new oMSClaimResponseTreatment();
            msResponse.claimLogId = logClaim.recId;
            msResponse.recId = xData.SaveTyped("recId", typeof(oMSClaimResponse), msResponse, "pal_", false);

            using (StringReader sr = new StringReader(sResponse.ToString()))
            {
                String line;
                while ((line = sr.ReadLine()) != null)
                {
                    // Do something with the line
                    string[] lineArray = line.Split('|');

                    // The record type in the first field selects the parser. Unknown types are
                    // skipped.
                    switch (lineArray[0])
                    {
                        case "H":
                            // always present
                            ProcessClaimResponseH(line);
                            break;
                        case "S":
                            // always present
                            ProcessClaimResponseS(line);
                            break;
                        case "M":
                            // once per payload
                            ProcessClaimResponseM(line, ref msResponse);
                            // M and P both fill and update the same response row, so a later line
                            // of either type overwrites the earlier values.
                            xData.UpdateTyped("recId", msResponse.recId.ToString(), typeof(oMSClaimResponse), msResponse, "pal_", false);
                            break;
                        case "P":
                            // once per payload
                            ProcessClaimResponseP(line, ref msResponse);
                            xData.UpdateTyped("recId", msResponse.recId.ToString(), typeof(oMSClaimResponse), msResponse, "pal_", false);
                            break;
                        case "T":
                            // once per claim line
                            msResponseTreatment = new oMSClaimResponseTreatment();
                            msResponseTreatment.claimResponseId = msResponse.recId;
                            msResponseTreatment.recId = xData.SaveTyped("recId", typeof(oMSClaimResponseTreatment), msResponseTreatment, "pal_", false);
                            ProcessClaimResponseT(line, ref msResponseTreatment);
                            xData.UpdateTyped("recId", msResponseTreatment.recId.ToString(), typeof(oMSClaimResponseTreatment), msResponseTreatment, "pal_", false);
                            // retrieve claim item to update claim status 
                            // treat as list in case the line has a modifier resulting in more lines updating accordingly.
                            foreach (oAccount accItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oAccount), "recId", msResponseTreatment.claimLineNo, "", "pal_", false))
                            {
                                // to accommodate split modifiers we cannot rely on the procedure code only so we have to pick up the modifier 
                                // to process the same account code

                                switch (accItem.modifier1)
                                {
                                    // For a modifier item, if this instance still holds the id
                                    // list from building the claim, every merged item is updated,
                                    // not only the echoed representative. Example: a 0008 group of
                                    // items 11 and 12 whose reply echoes 11 marks both. With a
                                    // null list only the echoed item is updated.
                                    case "0008":
                                        //mod 0008
                                        if (mod0008IdList == null)
                                        {
                                            invoiceNo = UpdateTreatmentAccountItem(isReversal, msResponse, accItem);
                                            break;
                                        }
                                        // loop the ids in list
                                        foreach (int relatedId in mod0008IdList)
                                        {
                                            foreach (oAccount item in xData.GetTypedByCriteriaSpecific("recId", typeof(oAccount), "recId", relatedId.ToString(), "", "pal_", false))
                                            {
                                                invoiceNo = UpdateTreatmentAccountItem(isReversal, msResponse, item);
                                            } 
                                        }
                                        break;
                                    case "0009":
                                        // mod 0009
                                        if (mod0009IdList == null)
                                        {
                                            invoiceNo = UpdateTreatmentAccountItem(isReversal, msResponse, accItem);
                                            break;
                                        }
                                        foreach (int relatedId in mod0009IdList)
                                        {
                                            foreach (oAccount item in xData.GetTypedByCriteriaSpecific("recId", typeof(oAccount), "recId", relatedId.ToString(), "", "pal_", false))
                                            {
                                                invoiceNo = UpdateTreatmentAccountItem(isReversal, msResponse, item);
                                            }
                                        }
                                        break;
                                    case "0018":
                                        // mod 0018
                                        if (mod0018IdList == null)
                                        {
                                            invoiceNo = UpdateTreatmentAccountItem(isReversal, msResponse, accItem);
                                            break;
                                        }
                                        foreach (int relatedId in mod0018IdList)
                                        {
                                            foreach (oAccount item in xData.GetTypedByCriteriaSpecific("recId", typeof(oAccount), "recId", relatedId.ToString(), "", "pal_", false))
                                            {
                                                invoiceNo = UpdateTreatmentAccountItem(isReversal, msResponse, item);
                                            }
                                        }
                                        break;
                                    case "0014":
                                        // mod 0014
                                        if (mod0014IdList == null)
                                        {
                                            invoiceNo = UpdateTreatmentAccountItem(isReversal, msResponse, accItem);
                                            break;
                                        }
                                        foreach (int relatedId in mod0014IdList)
                                        {
                                            foreach (oAccount item in xData.GetTypedByCriteriaSpecific("recId", typeof(oAccount), "recId", relatedId.ToString(), "", "pal_", false))
                                            {
                                                invoiceNo = UpdateTreatmentAccountItem(isReversal, msResponse, item);
                                            }
                                        }
                                        break;
                                    default:
                                        // A plain item is updated on its own, and its invoice
                                        // number becomes the method's result.
                                        invoiceNo = UpdateTreatmentAccountItem(isReversal, msResponse, accItem);
                                        break;
                                }

                               
                            }
                            break;
                        case "R":
                            // optional
                            ProcessClaimResponseR(line, ref msResponseTreatment);
                            break;
                        case "G":
                            // optional
                            ProcessClaimResponseG(line, ref msResponseTreatment, ref msResponse);
                            break;
                        case "Z":
                            // if claim per line exists
                            ProcessClaimResponseZ(line, ref msResponseTreatment);
                            xData.UpdateTyped("recId", msResponseTreatment.recId.ToString(), typeof(oMSClaimResponseTreatment), msResponseTreatment, "pal_", false);
                            break;
                        case "F":
                            // once per claim
                            ProcessClaimResponseF(line, ref msResponse);
                            xData.UpdateTyped("recId", msResponse.recId.ToString(), typeof(oMSClaimResponse), msResponse, "pal_", false);
                            break;
                        case "E":
                            ProcessClaimResponseE(line);
                            break;
                        default:
                            break;
                    }
                }
            }
            // Returns the invoice number of the last account item updated, or an empty string when
            // no T line matched an item.
            return invoiceNo;
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return ex.Message;
        }
    }

    /// <summary>
    /// Marks an account item from a claim reply. A reversal only clears claimSent; a claim sets
    /// claimSent, stamps claimDate and stores the claim log id as claimNumber. It saves the item
    /// and returns its invoice number. There is no catch here, so a failed update throws to
    /// ProcessClaimResponse's catch.
    /// </summary>
    private static string UpdateTreatmentAccountItem(bool isReversal, oMSClaimResponse msResponse, oAccount accountItem)
    {
        if (isReversal)
        {
            accountItem.claimSent = false;
        }
        else
        {
            accountItem.claimSent = true;
            accountItem.claimDate = DateTime.Now;
            accountItem.claimNumber = msResponse.claimLogId;
        }

        xData.UpdateTyped("recId", accountItem.recId.ToString(), typeof(oAccount), accountItem, "pal_", false);

        string invoiceNo = accountItem.invoiceNo.ToString();
        return invoiceNo;
    }

    private void ProcessClaimResponseH(string line)
    {
        string[] lineArray = line.Split('|');

        string numberOfClaims = lineArray[1];
    }

    private void ProcessClaimResponseS(string line)
    {
        string[] lineArray = line.Split('|');

        string responseDate = lineArray[1];
        string providerPCNSNumber = lineArray[2];
        string providerName = lineArray[3];
        string serialCounter = lineArray[4];
        string workflowId = lineArray[5];
    }

    private void ProcessClaimResponseM(string line, ref oMSClaimResponse msResponse)
    {
        try
        {
            string[] lineArray = line.Split('|');

            // M reply fields: 1 surname, 2 full name, 3 membership number, 4 account number, 5
            // scheme name, 6 registration number, 7 destination code, 8 contact number. A shorter
            // line throws; the fields set so far stay, and the caller still updates the row.
            msResponse.memberSurname = lineArray[1];
            msResponse.memberFullName = lineArray[2];
            msResponse.membershipNo = lineArray[3];
            msResponse.memberAccountNo = lineArray[4];
            msResponse.medSchemeName = lineArray[5];
            msResponse.medSchemeRegNo = lineArray[6];
            msResponse.msDestinationCode = lineArray[7];
            msResponse.msDestinationContactNo = lineArray[8];
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
        }
    }

    private void ProcessClaimResponseP(string line, ref oMSClaimResponse msResponse)
    {
        try
        {
            string[] lineArray = line.Split('|');

            msResponse.dependantCode = lineArray[1];
            msResponse.patientSurname = lineArray[2];
            msResponse.patientInitials = lineArray[3];
            msResponse.patientFullName = lineArray[4];
            // An empty DOB becomes 1900-01-01. Fields 11 to 15 carry the claim reference, response
            // level, result code, responding party and delivery type.
            msResponse.patientDOB = DateTime.ParseExact((lineArray[5] == "" ? "19000101" : lineArray[5]), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
            msResponse.patientIdNumber = lineArray[6];
            msResponse.authorizationNo = lineArray[7];
            msResponse.confirmationNo = lineArray[8];
            msResponse.patientAccountNo = lineArray[9];
            msResponse.inOutHospitalInd = lineArray[10];
            msResponse.claimRefNo = lineArray[11];
            msResponse.responseLevelInd = lineArray[12];
            msResponse.responseResultCode = lineArray[13];
            msResponse.respondingParty = lineArray[14];
            msResponse.msDeliveryTypeInd = lineArray[15];
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
        }
    }

    private void ProcessClaimResponseT(string line, ref oMSClaimResponseTreatment msResponseTreatment)
    {
        try
        {
            string[] lineArray = line.Split('|');

            // Field length decides the format: 8 characters is a date, 12 is date and time with a
            // 24-hour clock, and anything else becomes the 19000101 placeholder.
            switch (lineArray[1].Length)
            {
                case 8:
                    msResponseTreatment.treatmentStartDate = DateTime.ParseExact(lineArray[1], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                    break;
                case 12:
                    msResponseTreatment.treatmentStartDate = DateTime.ParseExact(lineArray[1], "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None);
                    break;
                default:
                    msResponseTreatment.treatmentStartDate = new DateTime(1900, 1, 1);
                    break;
            }
            switch (lineArray[2].Length)
            {
                case 8:
                    msResponseTreatment.treatmentEndDate = DateTime.ParseExact(lineArray[2], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                    break;
                case 12:
                    msResponseTreatment.treatmentEndDate = DateTime.ParseExact(lineArray[2], "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None);
                    break;
                default:
                    msResponseTreatment.treatmentEndDate = new DateTime(1900, 1, 1);
                    break;
            }

            msResponseTreatment.authorizationNo = lineArray[3];
            msResponseTreatment.invoiceNo = lineArray[4];
            msResponseTreatment.claimLineNo = lineArray[5];
            msResponseTreatment.claimRefTrackingNo = lineArray[6];
            msResponseTreatment.treatmentTypeInd = lineArray[7];
            decimal qty = new decimal(0);
            // TryParse leaves the quantity at 0 when the field is not a number, so a bad value
            // does not stop the parse.
            decimal.TryParse(lineArray[8], out qty);
            msResponseTreatment.qty = qty;
            msResponseTreatment.code = lineArray[9];
            msResponseTreatment.nappiCode = lineArray[10];
            msResponseTreatment.description = lineArray[11];
            msResponseTreatment.benefitTypeInd = lineArray[12];
            msResponseTreatment.labRefNo = lineArray[13];
            msResponseTreatment.responseResultCode = lineArray[14];
            msResponseTreatment.respondingParty = lineArray[15];
            msResponseTreatment.msDeliveryTypeInd = lineArray[16];
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
        }
    }

    private void ProcessClaimResponseR(string line, ref oMSClaimResponseTreatment msResponseTreatment)
    {
        try
        {
            oMSClaimResponseLine msResponseLine = new oMSClaimResponseLine();
            // The line row is linked to whichever treatment the last T line produced.
            msResponseLine.responseTreatmentId = msResponseTreatment.recId;

            string[] lineArray = line.Split('|');

            msResponseLine.Code = lineArray[1];
            msResponseLine.Description = lineArray[2];

            xData.SaveTyped("recId", typeof(oMSClaimResponseLine), msResponseLine, "pal_", false);

        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
        }

    }

    private void ProcessClaimResponseG(string line, ref oMSClaimResponseTreatment msResponseTreatment, ref oMSClaimResponse msResponse)
    {
        try
        {
            oMSClaimResponseComment msResponseComment = new oMSClaimResponseComment();
            // Both links are stored, so a comment can be found from either the treatment or the
            // claim response.
            msResponseComment.responseTreatmentId = msResponseTreatment.recId;
            msResponseComment.claimResponseId = msResponse.recId;

            string[] lineArray = line.Split('|');

            msResponseComment.comment = lineArray[1];

            xData.SaveTyped("recId", typeof(oMSClaimResponseComment), msResponseComment, "pal_", false);
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
        }
    }

    private void ProcessClaimResponseFR(string line)
    {
        try
        {
            string[] lineArray = line.Split('|');

            string modCode = lineArray[1];
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
        }
    }

    private void ProcessClaimResponseZ(string line, ref oMSClaimResponseTreatment msResponseTreatment)
    {
        try
        {
            string[] lineArray = line.Split('|');
            decimal netT;
            decimal grossT;
            decimal dispensingFee;
            decimal containerFee;
            decimal excessTimeFee;
            decimal calloutFee;
            decimal copyFee;
            decimal deliveryFee;
            decimal contractFee;
            decimal totalAmountClaimed;
            decimal discountAmount;
            decimal overchargedAmount;
            decimal deductableLevyAmount;
            decimal mmapSurcharge;
            decimal patientCopaymentAmount;
            decimal patientLiablePortion;
            decimal medicalAidLiablePortion;
            decimal authAmountToProvider;
            decimal memberReimb;

            netT = new decimal(0);
            // Z reply fields 1 to 19 map in order onto the treatment, with field 12 as the
            // overcharge that requests do not send. Failed parses give 0, and digits are stored
            // without scaling, so "15000" becomes 15000. A line with fewer than 20 fields throws;
            // the values parsed before it stay.
            decimal.TryParse(lineArray[1], out netT);
            msResponseTreatment.treatmentNetAmount = netT;
            grossT = new decimal(0);
            decimal.TryParse(lineArray[2], out grossT);
            msResponseTreatment.treatmentGrossAmount = grossT;
            dispensingFee = new decimal(0);
            decimal.TryParse(lineArray[3], out dispensingFee);
            msResponseTreatment.dispensingFee = dispensingFee;
            containerFee = new decimal(0);
            decimal.TryParse(lineArray[4], out containerFee);
            msResponseTreatment.containerFee = containerFee;
            excessTimeFee = new decimal(0);
            decimal.TryParse(lineArray[5], out excessTimeFee);
            msResponseTreatment.excessTimeFee = excessTimeFee;
            calloutFee = new decimal(0);
            decimal.TryParse(lineArray[6], out calloutFee);
            msResponseTreatment.callOutFee = calloutFee;
            copyFee = new decimal(0);
            decimal.TryParse(lineArray[7], out copyFee);
            msResponseTreatment.copyFee = copyFee;
            deliveryFee = new decimal(0);
            decimal.TryParse(lineArray[8], out deliveryFee);
            msResponseTreatment.deliveryFee = deliveryFee;
            contractFee = new decimal(0);
            decimal.TryParse(lineArray[9], out contractFee);
            msResponseTreatment.contractFee = contractFee;
            totalAmountClaimed = new decimal(0);
            decimal.TryParse(lineArray[10], out totalAmountClaimed);
            msResponseTreatment.treatmentClaimedAmount = totalAmountClaimed;
            discountAmount = new decimal(0);
            decimal.TryParse(lineArray[11], out discountAmount);
            msResponseTreatment.discountAmount = discountAmount;
            overchargedAmount = new decimal(0);
            decimal.TryParse(lineArray[12], out overchargedAmount);
            msResponseTreatment.overchargedAmount = overchargedAmount;
            deductableLevyAmount = new decimal(0);
            decimal.TryParse(lineArray[13], out deductableLevyAmount);
            msResponseTreatment.patientLevyAmount = deductableLevyAmount;
            mmapSurcharge = new decimal(0);
            decimal.TryParse(lineArray[14], out mmapSurcharge);
            msResponseTreatment.mmapSurcharge = mmapSurcharge;
            patientCopaymentAmount = new decimal(0);
            decimal.TryParse(lineArray[15], out patientCopaymentAmount);
            msResponseTreatment.patientCoPaymentAmount = patientCopaymentAmount;
            patientLiablePortion = new decimal(0);
            decimal.TryParse(lineArray[16], out patientLiablePortion);
            msResponseTreatment.patientLiableAmount = patientLiablePortion;
            medicalAidLiablePortion = new decimal(0);
            decimal.TryParse(lineArray[17], out medicalAidLiablePortion);
            msResponseTreatment.medicalFundLiableAmount = medicalAidLiablePortion;
            authAmountToProvider = new decimal(0);
            decimal.TryParse(lineArray[18], out authAmountToProvider);
            msResponseTreatment.authAmountToProvider = authAmountToProvider;
            memberReimb = new decimal(0);
            decimal.TryParse(lineArray[19], out memberReimb);
            msResponseTreatment.memberReimbursementAmount = memberReimb;
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
        }
    }

    private void ProcessClaimResponseF(string line, ref oMSClaimResponse msResponse)
    {
        try
        {
            string[] lineArray = line.Split('|');

            decimal unit;

            unit = new decimal(0);
            // F reply fields 1 to 12 map in order onto the claim response, with field 5 as the
            // overcharge. The parse rules are the same as for Z: 0 on failure and no scaling.
            decimal.TryParse(lineArray[1], out unit);
            msResponse.claimNetAmount = unit;
            unit = new decimal(0);
            decimal.TryParse(lineArray[2], out unit);
            msResponse.claimGrossAmount = unit;
            unit = new decimal(0);
            decimal.TryParse(lineArray[3], out unit);
            msResponse.totalClaimedAmount = unit;
            unit = new decimal(0);
            decimal.TryParse(lineArray[4], out unit);
            msResponse.claimDiscountAmount = unit;
            unit = new decimal(0);
            decimal.TryParse(lineArray[5], out unit);
            msResponse.claimOverchargeAmount = unit;
            unit = new decimal(0);
            decimal.TryParse(lineArray[6], out unit);
            msResponse.claimDeductableLevyAmount = unit;
            unit = new decimal(0);
            decimal.TryParse(lineArray[7], out unit);
            msResponse.claimMMAPSurcharge = unit;
            unit = new decimal(0);
            decimal.TryParse(lineArray[8], out unit);
            msResponse.claimCoPaymentAmount = unit;
            unit = new decimal(0);
            decimal.TryParse(lineArray[9], out unit);
            msResponse.claimPatientLiableAmount = unit;
            unit = new decimal(0);
            decimal.TryParse(lineArray[10], out unit);
            msResponse.claimMedicalFundLiableAmount = unit;
            unit = new decimal(0);
            decimal.TryParse(lineArray[11], out unit);
            msResponse.authAmountToProvider = unit;
            unit = new decimal(0);
            decimal.TryParse(lineArray[12], out unit);
            msResponse.memberReimbursementAmount = unit;
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
        }
    }

    private void ProcessClaimResponseE(string line)
    {
        string[] lineArray = line.Split('|');


        string fileType = lineArray[1];
        string countOfMedClaims = lineArray[2];
        string totalClaimValue = lineArray[3];
    }

    /// <summary>
    /// Maps a place of service rate type to the in/out of hospital indicator.
    /// </summary>
    /// <param name="rateType">IH for in hospital, OH for out of hospital</param>
    /// <returns>01 in hospital, 02 out of hospital, otherwise empty</returns>
    private string GetInOrOutOfHopsital(string rateType)
    {
        try
        {
            string hospitalInd = "";
            switch (rateType)
            {
                case "IH":
                    hospitalInd = "01";
                    break;
                case "OH":
                    hospitalInd = "02";
                    break;
                default:
                    break;
            }
            return hospitalInd;
        }
        catch (Exception ex)
        {
            exception.HandleException("mediswitch class:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            return ex.Message;
        }
    }

    #endregion

    #region global enumeration
    
    private enum enumBasisOfDOT
    {
        NotSpecified = 1,
        OnScript_ImplicitUsage = 2,
        DispensersEstimation = 3,
        DoctorsDirections = 4
    }
    /// <summary>
    /// The enums in this region that payloads use are sent as their integer values, left-padded to
    /// two digits. For example, Acute (1) goes out as "01".
    /// </summary>
    private enum enumBenefitTypeInd
    {
        Acute = 1,
        Chronic = 2,
        OverTheCounter_PAT = 3,
        Chemotherapy = 4
    }
    private enum enumCMSDrType
    {
        HPCSA = 1,
        A_HPCSA = 2,
        SACSSP = 3,
        SADTC = 4,
        SANC = 5,
        SAPC = 6
    }
    private enum enumDAW
    {
        NoDAW = 1,
        DrDAW = 2,
        PatDAW = 3,
        RphDAW = 4,
        NoGenericAvailable = 5,
        BrandDispensedAsGeneric = 6
    }
    private enum enumDiagnosisCodeType
    {
        ICD10 = 1,
        ICD_DA_Dental = 2,
        FreeText = 3
    }


    private enum enumDrTypeCode_D
    {
        Attending_Doctor_Prescribing = 1,
        Admitting_Doctor = 2,
        Referring_Doctor = 3,
        Discharging_Doctor = 4
    }
    /// <summary>
    /// Doctor type codes for DR lines. Referring is 5 here but 3 in the D-line enum above, so the
    /// two cannot be swapped.
    /// </summary>
    private enum enumDrTypeCode_DR
    {
        Attending_Treating_Prescribing_Doctor = 1,
        Assisting_Doctor = 2,
        Anaesthetist = 3,
        Admitting_Doctor = 4,
        Referring_Doctor = 5,
        Referred_to_Doctor = 6,
        Discharging_Doctor = 7
    }
    private enum enumExterdedDiagnosis
    {
        Primary = 1,
        Secondary = 2,
        Co_Morbidity = 3,
        Complication = 4,
        Allergy = 5
    }
    private enum enumHospitalTariffType
    {
        WardFees = 1,
        TheatreFees = 2,
        TTO = 3,
        WardExtra = 4,
        Gas = 5,
        DispensedDrugs = 6,
        Exclusions = 7,
        WardDrugs = 8,
        TheatreDrugs = 9,
        Miscellaneous = 10,
        TheatreExtra = 11,
        DispensaryFees = 12,
        ManagementFees = 13
    }
    /// <summary>
    /// The transaction type values are sent as three-digit strings through
    /// GetHashCode().ToString(), so MSV sends "301", a claim "302" and a reversal "303".
    /// </summary>
    private enum enumMSTransactionType
    {
        SwitchOnMembershipStatusValidation = 301,
        SwitchClaim_GeneralMedical = 302,
        SwitchClaim_Reversal = 303,
        SwitchClaim_Hospital = 304
    }
    private enum enumModifierType
    {
        InformationalModifier = 1,
        ReductionModifier = 2,
        AddModifier = 3,
        CompoundModifier = 4
    }
    private enum enumPatientRelationCode
    {
        MainMember = 1,
        Son = 2,
        Spouce = 3,
        Daughter = 4,
        Mother = 5,
        Father = 6,
        Other = 7
    }
    private enum enumProcCodeType
    {
        NHRPL = 1,
        CPT_CCSA = 2,
        CDT = 3
    }
    private enum enumQtyUnitTypeInd
    {
        Day = 1,
        Hour = 2,
        Minute = 3,
        Second = 4,
        Kilometer = 5,
        Unit = 6,
        Item = 7,
        TheatreTime = 8
    }
    private enum enumReSubmissionReasonCode
    {
        Unpaid = 1,
        DetailsChanged = 2
    }
    private enum enumServiceRateInd
    {
        NHRPL = 1,
        COID = 2,
        FundTariff = 3,
        ManagedFeeForService = 4,
        GroupCapitation = 5,
        IndividualCapitation = 6,
        EthicalTariffRates_HPCSA = 7,
        SAMA = 8,
        SADA = 9,
        SAOA = 10,
        HASA = 11,
        FixedFee_Hospital = 12,
        PerDiem_Hospital = 13,
        UPFS = 14
    }
    private enum enumTariffTypeCode
    {
        NHRPL = 1,
        NAPPI = 2,
        CPT_CCSA = 3,
        CDT = 4,
        SAOA = 5,
        Orthotist = 6,
        UPFS = 7
    }
    private enum enumTreatmentTypeInd
    {
        DispensedMedicine = 1,
        Tariff = 2,
        Modifier = 3
    }
    
    #endregion
}
