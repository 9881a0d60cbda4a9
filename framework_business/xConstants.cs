namespace framework_business
{
    public static class xConstants
    {
        /// <summary>The table prefix of the program's own tables.</summary>
        public const string palDatabase = "pal_";
        /// <summary>Names of the connection strings in web.config.</summary>
        public const string siteConnection = "site";
        public const string coreConnection = "core";
    }
}
