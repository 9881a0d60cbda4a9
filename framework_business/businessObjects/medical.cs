/*
 * Serializable data holders for the medical side: schemes and their administrators, doctors,
 * ICD-10 codes, procedures, tariffs, places of service, symptoms, conditions, patient history and
 * the practice's own details. They hold values only and validate nothing. Strings start empty
 * rather than null, ints at 0, bools at false and DateTime at DateTime.MinValue.
 */
using System;

namespace framework_business
{
    [Serializable]
    public class oMedicalAdministrator
    {
        public int recId { get; set; }
        public string administratorName { get; set; } = string.Empty;
        public DateTime dateAdded { get; set; }
        public DateTime dateUpdated { get; set; }
        public string medSchemeName { get; set; } = string.Empty;
        public string msDestinationCode { get; set; } = string.Empty;
        /// <summary>
        /// msEndDate reads DateTime.MinValue when no end date was set, so a comparison against
        /// today treats an unset date as already past.
        /// </summary>
        public DateTime msEndDate { get; set; }
        public bool msMSVAllowed { get; set; }
        public string msQEDICode { get; set; } = string.Empty;
        public bool msReversalAllowed { get; set; }
        public bool splitModifiers { get; set; }
    }

    [Serializable]
    public class oMedicalCondition
    {
        /// <summary>
        /// conditionType and sequence are ints. Ordering by sequence is left to the code that lists
        /// conditions.
        /// </summary>
        public int recId { get; set; }
        public string condition { get; set; } = string.Empty;
        public int conditionType { get; set; }
        public bool isActive { get; set; }
        public int sequence { get; set; }
    }

    [Serializable]
    public class oMedicalDoctor
    {
        /// <summary>
        /// Registration numbers are kept as strings, so leading zeros and letters survive.
        /// </summary>
        public int recId { get; set; }
        public string BHFRegNo { get; set; } = string.Empty;
        public string HPCSARegNo { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
        public string surname { get; set; } = string.Empty;
    }

    [Serializable]
    public class oMedicalICD10
    {
        public int recId { get; set; }
        public string icdDescription { get; set; } = string.Empty;
        public string icdCode { get; set; } = string.Empty;
    }

    /// <summary>
    /// surfaceItemId is an int id, 0 until set. The history's other fields are all free text, so a
    /// list of conditions or drugs is held as one string.
    /// </summary>
    [Serializable]
    public class oMedicalPatientHistory
    {
        public int recId { get; set; }
        public string drugsTaken { get; set; } = string.Empty;
        public string familyConditions { get; set; } = string.Empty;
        public string familyTreated { get; set; } = string.Empty;
        public string generalSymptoms { get; set; } = string.Empty;
        public string hereditaryConditions { get; set; } = string.Empty;
        public string pastCurrentConditions { get; set; } = string.Empty;
        public string seriousConditions { get; set; } = string.Empty;
        public string socialConditions { get; set; } = string.Empty;
        public string specifiedConditions { get; set; } = string.Empty;
        public int surfaceItemId { get; set; }
    }

    [Serializable]
    public class oMedicalPractice
    {
        /// <summary>
        /// Bank, postal and registration details are all strings. postal1 to postal3 are kept apart
        /// from postalCode.
        /// </summary>
        public int recId { get; set; }
        public string accountNo { get; set; } = string.Empty;
        public string accountType { get; set; } = string.Empty;
        public string bank { get; set; } = string.Empty;
        public string branch { get; set; } = string.Empty;
        public string branchCode { get; set; } = string.Empty;
        public string description { get; set; } = string.Empty;
        public string email { get; set; } = string.Empty;
        public string fax { get; set; } = string.Empty;
        public string HPCSANo { get; set; } = string.Empty;
        public string incNum { get; set; } = string.Empty;
        public string mobile { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
        public string postal1 { get; set; } = string.Empty;
        public string postal2 { get; set; } = string.Empty;
        public string postal3 { get; set; } = string.Empty;
        public string postalCode { get; set; } = string.Empty;
        public string practiceNo { get; set; } = string.Empty;
        public string qualifications { get; set; } = string.Empty;
        public string tel { get; set; } = string.Empty;
        public string vatNum { get; set; } = string.Empty;
    }

    /// <summary>
    /// Up to four ICD codes are held as separate string properties icd1 to icd4, each empty when
    /// unused; oAccount carries five.
    /// </summary>
    [Serializable]
    public class oMedicalProcedure
    {
        public int recId { get; set; }
        public bool additionalDescription { get; set; }
        public string additionalDescriptionOptions { get; set; } = string.Empty;
        public bool claimActive { get; set; }
        public string code { get; set; } = string.Empty;
        /// <summary>
        /// codeType and stockType are plain ints with no enum, 0 by default.
        /// </summary>
        public int codeType { get; set; }
        public string comments { get; set; } = string.Empty;
        public string consumableCode { get; set; } = string.Empty;
        public string description { get; set; } = string.Empty;
        public string icd1 { get; set; } = string.Empty;
        public string icd2 { get; set; } = string.Empty;
        public string icd3 { get; set; } = string.Empty;
        public string icd4 { get; set; } = string.Empty;
        /// <summary>
        /// modifier is a decimal here, while oAccount holds its modifiers as the strings modifier1
        /// to modifier4, so values moving between the two need conversion by the callers.
        /// </summary>
        public decimal modifier { get; set; }
        /// <summary>
        /// nappi and nappiSuffix are separate strings; any joining of the two happens outside this
        /// class.
        /// </summary>
        public string nappi { get; set; } = string.Empty;
        public string nappiSuffix { get; set; } = string.Empty;
        public bool nonSurgical { get; set; }
        public int stockType { get; set; }
    }

    /// <summary>
    /// oMedicalScheme and oMedicalAdministrator both carry msDestinationCode as text, and nothing
    /// here keeps the two in step.
    /// </summary>
    [Serializable]
    public class oMedicalScheme
    {
        public int recId { get; set; }
        public string msDestinationCode { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
        public string code { get; set; } = string.Empty;
    }

    [Serializable]
    public class oMedicalSymptom
    {
        public int recId { get; set; }
        public bool isActive { get; set; }
        public string symptom { get; set; } = string.Empty;
        public int symptomType { get; set; }
    }

    [Serializable]
    public class oMedicalSymptomType
    {
        public int recId { get; set; }
        public string symptomType { get; set; } = string.Empty;
    }

    [Serializable]
    public class oPlaceOfService
    {
        public int recId { get; set; }
        public string rateType { get; set; } = string.Empty;
        public string indicator { get; set; } = string.Empty;
        public bool isActive { get; set; }
    }

    [Serializable]
    public class oTariffPlan
    {
        public int recId { get; set; }
        public string code { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
    }

    /// <summary>
    /// oTariffRate names its plan and procedure by string codes, of the same type as
    /// oTariffPlan.code and oMedicalProcedure.code, rather than by their int recIds. rate is a
    /// decimal with no range check.
    /// </summary>
    [Serializable]
    public class oTariffRate
    {
        public int recId { get; set; }
        public string planCode { get; set; } = string.Empty;
        public string procedureCode { get; set; } = string.Empty;
        public decimal rate { get; set; }
    }
}
