namespace framework_business
{
    /// <summary>The program's enumerations, used as pNums.Name.Value.</summary>
    public static partial class pNums
    {
        /// <summary>
        /// oMedicalCondition.conditionType: the part of the patient's health history a condition is
        /// listed in (the grids of controls/module/healthHistory.ascx).
        /// </summary>
        public enum ConditionType
        {
            // conditions the patient has now, had, or never had
            Specified = 1,
            // conditions treated in the past or now, with the age, the kind of care and the carer
            PastCurrent = 2,
            // habits such as smoking or drinking, with how often
            Social = 3
        }
    }
}
