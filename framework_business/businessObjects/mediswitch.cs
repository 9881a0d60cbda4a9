/*
 * Plain property classes with no behaviour of their own, grouped as a claim with its doctors,
 * treatments, diagnoses and modifiers, a claim response with its treatments, comments and lines, a
 * membership check (msv) with its patients and response, request logs and a setup row. Each class
 * has an int recId, and the rows are tied together only through int id properties: claimId,
 * treatmentId or treatmentID, claimResponseId, responseTreatmentId, msvId, msvResponseId and the
 * shared log ids. Every string property starts as an empty string, so a new object holds no null
 * string until one is assigned; ints and decimals start at 0, bools at false and DateTime
 * properties at DateTime.MinValue.
 */
using System;

namespace framework_business
{
    /// <summary>
    /// The claim header: member, patient, employer, address and scheme details with the claim's
    /// amount totals as decimals, so sums of them keep exact cents; its doctor and treatment rows
    /// point back to it through their claimId.
    /// </summary>
    public class oMSClaim
    {
        public int recId { get; set; }
        public string address1 { get; set; } = string.Empty;
        public string address2 { get; set; } = string.Empty;
        /// <summary>
        /// A bool defaulting to false, while the other ...Ind properties of the claim (COIDInd,
        /// inOutHospitalInd) are strings.
        /// </summary>
        public bool cardSwipeInd { get; set; }
        public decimal claimCoPaymentAmount { get; set; }
        public decimal claimDeductableLevyAmount { get; set; }
        public decimal claimDiscountAmount { get; set; }
        public decimal claimGrossAmount { get; set; }
        public int claimLogId { get; set; }
        public decimal claimMedicalFundLiableAmount { get; set; }
        public decimal claimMMAPSurcharge { get; set; }
        public decimal claimNetAmount { get; set; }
        public decimal claimPatientLiableAmount { get; set; }
        public string claimRefNo { get; set; } = string.Empty;
        public string COIDInd { get; set; } = string.Empty;
        public string COIDRefNo { get; set; } = string.Empty;
        /// <summary>
        /// A non-nullable DateTime, so a claim without an injury date reads DateTime.MinValue
        /// rather than null; a check for an unset date has to compare against that value, and the
        /// same holds for patientDOB and recallDate.
        /// </summary>
        public DateTime dateOfInjury { get; set; }
        public string dependantCode { get; set; } = string.Empty;
        public string employeeNo { get; set; } = string.Empty;
        public string employerName { get; set; } = string.Empty;
        public string employerRegNo { get; set; } = string.Empty;
        public string inOutHospitalInd { get; set; } = string.Empty;
        public string medSchemeAuthNo { get; set; } = string.Empty;
        public string medSchemeClaimOption { get; set; } = string.Empty;
        public string medSchemeName { get; set; } = string.Empty;
        public string medSchemePlanName { get; set; } = string.Empty;
        public string medSchemePlanNo { get; set; } = string.Empty;
        public string medSchemeRegNo { get; set; } = string.Empty;
        public string medSchemeRegType { get; set; } = string.Empty;
        public string memberAccountNo { get; set; } = string.Empty;
        public string memberCellphone { get; set; } = string.Empty;
        public string memberFullNames { get; set; } = string.Empty;
        public string memberIdNumber { get; set; } = string.Empty;
        public string memberInitials { get; set; } = string.Empty;
        public decimal memberReimbursementAmount { get; set; }
        public string membershipNumber { get; set; } = string.Empty;
        public string memberSurname { get; set; } = string.Empty;
        public string memberTitle { get; set; } = string.Empty;
        public string msDestinationCode { get; set; } = string.Empty;
        public string patientAccountNo { get; set; } = string.Empty;
        public DateTime patientDOB { get; set; }
        public string patientFullName { get; set; } = string.Empty;
        public string patientGender { get; set; } = string.Empty;
        /// <summary>
        /// Height and weight are ints, so only whole numbers fit, and an unset value reads as 0,
        /// which cannot be told apart from a stored 0.
        /// </summary>
        public int patientHeight { get; set; }
        public string patientIdNumber { get; set; } = string.Empty;
        public string patientInitials { get; set; } = string.Empty;
        public string patientRelationCode { get; set; } = string.Empty;
        public string patientSurname { get; set; } = string.Empty;
        public int patientWeight { get; set; }
        public string postalCode { get; set; } = string.Empty;
        public DateTime recallDate { get; set; }
        public string receiptNo { get; set; } = string.Empty;
        public decimal totalClaimedAmount { get; set; }
        public string town { get; set; } = string.Empty;
    }

    /// <summary>
    /// A diagnosis has no claimId of its own; it is linked only through treatmentID, so finding the
    /// diagnoses of a claim goes through that claim's treatments.
    /// </summary>
    public class oMSClaimDiagnosis
    {
        public int recId { get; set; }
        public string diagnosisCode { get; set; } = string.Empty;
        public string diagnosisCodeType { get; set; } = string.Empty;
        public string diagnosisDescription { get; set; } = string.Empty;
        public string doctorTypeCode { get; set; } = string.Empty;
        public string extendedDiagnosis { get; set; } = string.Empty;
        /// <summary>
        /// Spelled treatmentID with a capital D, unlike treatmentId on the doctor, modifier and
        /// treatment classes; C# member names are case-sensitive, so code naming this property must
        /// use this spelling.
        /// </summary>
        public int treatmentID { get; set; }
    }

    /// <summary>
    /// A doctor row carries both claimId and treatmentId, so it can be tied to the claim as a whole
    /// and to a single treatment line; either may be 0 when not set.
    /// </summary>
    public class oMSClaimDoctor
    {
        public int recId { get; set; }
        public int claimId { get; set; }
        public bool designatedServiceProviderInd { get; set; }
        public string dispensingDocLicenseNo { get; set; } = string.Empty;
        public string doctorCMSRegNo { get; set; } = string.Empty;
        public string doctorCMSTypeInd { get; set; } = string.Empty;
        public string doctorName { get; set; } = string.Empty;
        public string doctorPCNSNumber { get; set; } = string.Empty;
        public string doctorTrackingNo { get; set; } = string.Empty;
        public string doctorTypeCode { get; set; } = string.Empty;
        public int treatmentId { get; set; }
    }

    /// <summary>
    /// A modifier is linked only through treatmentId, like the diagnosis, and keeps its code and
    /// type as strings.
    /// </summary>
    public class oMSClaimModifier
    {
        public int recId { get; set; }
        public string modifierCode { get; set; } = string.Empty;
        public string modifierType { get; set; } = string.Empty;
        public int treatmentId { get; set; }
    }

    /// <summary>
    /// The answer to a claim: it repeats the claim's amount and identity properties and adds
    /// authorisation and confirmation numbers, an overcharge amount and result codes; it has no
    /// claimId, and the int property it has in common with oMSClaim is claimLogId.
    /// </summary>
    public class oMSClaimResponse
    {
        public int recId { get; set; }
        /// <summary>
        /// Decimal like the other amounts, so it starts at 0 until a response sets it.
        /// </summary>
        public decimal authAmountToProvider { get; set; }
        public string authorizationNo { get; set; } = string.Empty;
        public decimal claimCoPaymentAmount { get; set; }
        public decimal claimDeductableLevyAmount { get; set; }
        public decimal claimDiscountAmount { get; set; }
        public decimal claimGrossAmount { get; set; }
        public int claimLogId { get; set; }
        public decimal claimMedicalFundLiableAmount { get; set; }
        public decimal claimMMAPSurcharge { get; set; }
        public decimal claimNetAmount { get; set; }
        public decimal claimOverchargeAmount { get; set; }
        public decimal claimPatientLiableAmount { get; set; }
        public string claimRefNo { get; set; } = string.Empty;
        public string confirmationNo { get; set; } = string.Empty;
        public string dependantCode { get; set; } = string.Empty;
        public string inOutHospitalInd { get; set; } = string.Empty;
        public string medSchemeName { get; set; } = string.Empty;
        public string medSchemeRegNo { get; set; } = string.Empty;
        public string memberAccountNo { get; set; } = string.Empty;
        public string memberFullName { get; set; } = string.Empty;
        public decimal memberReimbursementAmount { get; set; }
        public string membershipNo { get; set; } = string.Empty;
        public string memberSurname { get; set; } = string.Empty;
        public string msDeliveryTypeInd { get; set; } = string.Empty;
        public string msDestinationCode { get; set; } = string.Empty;
        public string msDestinationContactNo { get; set; } = string.Empty;
        public string patientAccountNo { get; set; } = string.Empty;
        public DateTime patientDOB { get; set; }
        public string patientFullName { get; set; } = string.Empty;
        public string patientIdNumber { get; set; } = string.Empty;
        public string patientInitials { get; set; } = string.Empty;
        public string patientSurname { get; set; } = string.Empty;
        public string respondingParty { get; set; } = string.Empty;
        public string responseLevelInd { get; set; } = string.Empty;
        public string responseResultCode { get; set; } = string.Empty;
        public decimal totalClaimedAmount { get; set; }
    }

    /// <summary>
    /// A comment carries two links, claimResponseId and responseTreatmentId, so it can belong to
    /// the response as a whole or to one of its treatments.
    /// </summary>
    public class oMSClaimResponseComment
    {
        public int recId { get; set; }
        public int claimResponseId { get; set; }
        public string comment { get; set; } = string.Empty;
        public int responseTreatmentId { get; set; }
    }

    /// <summary>
    /// Code and Description start with capitals while the other classes here use lower-case names,
    /// and, as C# names are case-sensitive, code that reads them by name must match.
    /// </summary>
    public class oMSClaimResponseLine
    {
        public int recId { get; set; }
        public string Code { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public int responseTreatmentId { get; set; }
    }

    /// <summary>
    /// One treatment line of a response: it keeps claimLineNo, code and the fee and liability
    /// amounts of oMSClaimTreatment and links to its response through claimResponseId.
    /// </summary>
    public class oMSClaimResponseTreatment
    {
        public int recId { get; set; }
        public decimal authAmountToProvider { get; set; }
        public string authorizationNo { get; set; } = string.Empty;
        public string benefitTypeInd { get; set; } = string.Empty;
        public decimal callOutFee { get; set; }
        public string claimLineNo { get; set; } = string.Empty;
        public string claimRefTrackingNo { get; set; } = string.Empty;
        public int claimResponseId { get; set; }
        public string code { get; set; } = string.Empty;
        public decimal containerFee { get; set; }
        public decimal contractFee { get; set; }
        public decimal copyFee { get; set; }
        public decimal deliveryFee { get; set; }
        public string description { get; set; } = string.Empty;
        public decimal discountAmount { get; set; }
        public decimal dispensingFee { get; set; }
        public decimal excessTimeFee { get; set; }
        public string invoiceNo { get; set; } = string.Empty;
        public string labRefNo { get; set; } = string.Empty;
        public decimal medicalFundLiableAmount { get; set; }
        public decimal memberReimbursementAmount { get; set; }
        public decimal mmapSurcharge { get; set; }
        public string msDeliveryTypeInd { get; set; } = string.Empty;
        public string nappiCode { get; set; } = string.Empty;
        public decimal overchargedAmount { get; set; }
        public decimal patientCoPaymentAmount { get; set; }
        public decimal patientLevyAmount { get; set; }
        public decimal patientLiableAmount { get; set; }
        /// <summary>
        /// Here qty is a decimal, while oMSClaimTreatment keeps qty as a string, so copying a
        /// quantity between the two needs a parse or a format step.
        /// </summary>
        public decimal qty { get; set; }
        public string respondingParty { get; set; } = string.Empty;
        public string responseResultCode { get; set; } = string.Empty;
        public decimal treatmentClaimedAmount { get; set; }
        public DateTime treatmentEndDate { get; set; }
        public decimal treatmentGrossAmount { get; set; }
        public decimal treatmentNetAmount { get; set; }
        public DateTime treatmentStartDate { get; set; }
        public string treatmentTypeInd { get; set; } = string.Empty;
    }

    /// <summary>
    /// One treatment line of a claim, tied to it through claimId, with its codes, fee components,
    /// liability amounts, dates and resubmission details.
    /// </summary>
    public class oMSClaimTreatment
    {
        public int recId { get; set; }
        public string authorizationNo { get; set; } = string.Empty;
        public string benefitTypeInd { get; set; } = string.Empty;
        public decimal callOutFee { get; set; }
        public int claimId { get; set; }
        public string claimLineNo { get; set; } = string.Empty;
        public string code { get; set; } = string.Empty;
        public string codeType { get; set; } = string.Empty;
        public decimal containerFee { get; set; }
        public decimal contractFee { get; set; }
        public decimal copyFee { get; set; }
        public decimal deliveryFee { get; set; }
        public string description { get; set; } = string.Empty;
        public decimal discountAmount { get; set; }
        public decimal dispensingFee { get; set; }
        public decimal excessTimeFee { get; set; }
        public string hospitalTariffType { get; set; } = string.Empty;
        public string invoiceNo { get; set; } = string.Empty;
        public string labName { get; set; } = string.Empty;
        public string labPCNS { get; set; } = string.Empty;
        public string labRefNo { get; set; } = string.Empty;
        public decimal medicalFundLiableAmount { get; set; }
        public decimal memberReimbursementAmount { get; set; }
        public decimal mmapSurcharge { get; set; }
        public string modifierType { get; set; } = string.Empty;
        public string nappiCode { get; set; } = string.Empty;
        public DateTime originalClaimDate { get; set; }
        public string originalClaimNo { get; set; } = string.Empty;
        public decimal patientCoPaymentAmount { get; set; }
        public decimal patientLevyAmount { get; set; }
        public decimal patientLiableAmount { get; set; }
        public string placeOfServiceCode { get; set; } = string.Empty;
        /// <summary>
        /// A string here, so a quantity written with a fraction or units stays as text, and a sum
        /// over treatments needs each value parsed first.
        /// </summary>
        public string qty { get; set; } = string.Empty;
        public string qtyTypeInd { get; set; } = string.Empty;
        public bool registeredPMB { get; set; }
        public string resubmitReasonCode { get; set; } = string.Empty;
        public DateTime scriptWrittenDate { get; set; }
        public string traiffInd { get; set; } = string.Empty;
        public decimal treatmentClaimedAmount { get; set; }
        public DateTime treatmentEndDate { get; set; }
        public decimal treatmentGrossAmount { get; set; }
        public decimal treatmentNetAmount { get; set; }
        /// <summary>
        /// treatmentNo is an int while claimLineNo is a string, so the two cannot be compared
        /// without a conversion.
        /// </summary>
        public int treatmentNo { get; set; }
        public DateTime treatmentStartDate { get; set; }
        public string treatmentTypeInd { get; set; } = string.Empty;
    }

    /// <summary>
    /// A fetched response file: its date, its more-files flag and the original references are all
    /// kept as strings, with responsePayloadId as the int link to the payload.
    /// </summary>
    public class oMSFetchResponseLog
    {
        public int recId { get; set; }
        public string feedbackType { get; set; } = string.Empty;
        public string feedbackVersion { get; set; } = string.Empty;
        /// <summary>
        /// Text rather than a DateTime, so sorting or comparing file dates compares strings unless
        /// they are parsed first.
        /// </summary>
        public string fileDate { get; set; } = string.Empty;
        public string fileName { get; set; } = string.Empty;
        public string moreFiles { get; set; } = string.Empty;
        public string originalDataSetId { get; set; } = string.Empty;
        public string originalSwref { get; set; } = string.Empty;
        public string originalUserRef { get; set; } = string.Empty;
        public int responsePayloadId { get; set; }
        public string status { get; set; } = string.Empty;
    }

    /// <summary>
    /// One request and its response as strings with their DateTime stamps; retry and status are
    /// strings, while operationType and roundTripElapsed are ints starting at 0.
    /// </summary>
    public class oMSLog
    {
        public int recId { get; set; }
        public int operationType { get; set; }
        public string request { get; set; } = string.Empty;
        public DateTime requestDate { get; set; }
        public string response { get; set; } = string.Empty;
        public DateTime responseDate { get; set; }
        public string retry { get; set; } = string.Empty;
        public int roundTripElapsed { get; set; }
        public string status { get; set; } = string.Empty;
        public string swref { get; set; } = string.Empty;
    }

    /// <summary>
    /// The membership check request: member details with msvLevel and msvLogId as ints; its
    /// patients point back to it through msvId.
    /// </summary>
    public class oMSMsv
    {
        public int recId { get; set; }
        public bool cardSwipeInd { get; set; }
        public string memberAccountNo { get; set; } = string.Empty;
        public string memberFullNames { get; set; } = string.Empty;
        public string memberIdNumber { get; set; } = string.Empty;
        public string memberInitials { get; set; } = string.Empty;
        public string membershipNumber { get; set; } = string.Empty;
        public string memberSurname { get; set; } = string.Empty;
        public string memberTitle { get; set; } = string.Empty;
        public string msDestinationCode { get; set; } = string.Empty;
        public int msvLevel { get; set; }
        public int msvLogId { get; set; }
    }

    /// <summary>
    /// A patient of a membership check, tied to its oMSMsv through msvId.
    /// </summary>
    public class oMSMsvPatient
    {
        public int recId { get; set; }
        public string dependantCode { get; set; } = string.Empty;
        public int msvId { get; set; }
        public DateTime patientDOB { get; set; }
        public string patientFullName { get; set; } = string.Empty;
        public string patientGender { get; set; } = string.Empty;
        public string patientIdNumber { get; set; } = string.Empty;
        public string patientInitials { get; set; } = string.Empty;
        public string patientRelationCode { get; set; } = string.Empty;
        public string patientSurname { get; set; } = string.Empty;
    }

    /// <summary>
    /// The answer to a membership check, with scheme, member and address details; like oMSMsv it
    /// carries msvLevel and msvLogId, and its lines and patients point to it through msvResponseId.
    /// </summary>
    public class oMSMsvResponse
    {
        public int recId { get; set; }
        public string address1 { get; set; } = string.Empty;
        public string address2 { get; set; } = string.Empty;
        public string medSchemeContactNo { get; set; } = string.Empty;
        public string medSchemeName { get; set; } = string.Empty;
        public string medSchemePlanName { get; set; } = string.Empty;
        public string medSchemePlanRefNo { get; set; } = string.Empty;
        public string medSchemeRegNo { get; set; } = string.Empty;
        public string medSchemeRegTypeInd { get; set; } = string.Empty;
        public string memberAccountNo { get; set; } = string.Empty;
        public string memberFullNames { get; set; } = string.Empty;
        public string memberIdNumber { get; set; } = string.Empty;
        public string membershipNumber { get; set; } = string.Empty;
        public string memberSurname { get; set; } = string.Empty;
        public string mobileNo { get; set; } = string.Empty;
        public string msDestinationCode { get; set; } = string.Empty;
        public int msvLevel { get; set; }
        public int msvLogId { get; set; }
        public string postalCode { get; set; } = string.Empty;
        public string town { get; set; } = string.Empty;
    }

    /// <summary>
    /// Carries nothing but its own recId and the msvResponseId that ties it to a response.
    /// </summary>
    public class oMSMsvResponseLine
    {
        public int recId { get; set; }
        public int msvResponseId { get; set; }
    }

    /// <summary>
    /// A patient in a membership check response; medSchemeEffectiveDate and
    /// medSchemeTerminationDate are non-nullable, so a missing date reads DateTime.MinValue.
    /// </summary>
    public class oMSMsvResponsePatient
    {
        public int recId { get; set; }
        public string dependantCode { get; set; } = string.Empty;
        public DateTime medSchemeEffectiveDate { get; set; }
        public string medSchemeStatus { get; set; } = string.Empty;
        public DateTime medSchemeTerminationDate { get; set; }
        public int msvResponseId { get; set; }
        public DateTime patientDOB { get; set; }
        public string patientFullName { get; set; } = string.Empty;
        public string patientGender { get; set; } = string.Empty;
        public string patientIdNumber { get; set; } = string.Empty;
        public string patientInitials { get; set; } = string.Empty;
        public string patientSurname { get; set; } = string.Empty;
    }

    /// <summary>
    /// The settings row as strings, each an empty string until it is set.
    /// </summary>
    public class oMSSetup
    {
        public int recId { get; set; }
        public string bpName { get; set; } = string.Empty;
        public string bpPCNS { get; set; } = string.Empty;
        public string package { get; set; } = string.Empty;
        public string passwd { get; set; } = string.Empty;
        public string softwareName { get; set; } = string.Empty;
        public string user { get; set; } = string.Empty;
    }
}
