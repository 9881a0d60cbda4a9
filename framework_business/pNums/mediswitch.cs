namespace framework_business
{
    /// <summary>The program's enumerations, used as pNums.Name.Value.</summary>
    public static partial class pNums
    {
        /// <summary>
        /// The kind of gateway call an oMSLog row records (oMSLog.operationType): a member status
        /// validation (transaction type 301), a claim (302) or the reversal of a claim (303).
        /// </summary>
        public enum MediswitchOperationType
        {
            MSV = 1,
            CLAIM = 2,
            REVERSAL = 3
        }
}
}
