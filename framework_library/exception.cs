using System;
using System.Diagnostics;
using framework_business;

namespace framework_library
{
    /// <summary>
    /// Records the errors that the pages catch. Every catch block of the site calls HandleException, so
    /// it never throws: when the row cannot be written, the error goes to the trace output instead.
    /// </summary>
    public static class exception
    {
        /// <summary>
        /// Saves one row in pal_Exceptions: where the error happened (source, e.g. "sales:", and the
        /// method name), its message, the user and the time.
        /// </summary>
        /// <param name="user">
        /// What the caller has about the user: the session's oUser (or null when nobody is signed in),
        /// or a user id; anything else (0, false, another session object) or none records user 0.
        /// </param>
        public static void HandleException(string source, string method, string message, object user = null)
        {
            oExceptions row = new oExceptions();
            try
            {
                row.source = source ?? string.Empty;
                row.method = method ?? string.Empty;
                row.Exception = message ?? string.Empty;
                row.userId = UserId(user);
                row.dateSaved = DateTime.Now;
                row.recId = xData.SaveTyped("recId", typeof(oExceptions), row, xConstants.palDatabase, false);
            }
            catch (Exception saveError)
            {
                try
                {
                    Trace.TraceError("{0} {1} (user {2}): {3} [not recorded: {4}]",
                        row.source, row.method, row.userId, row.Exception, saveError.Message);
                }
                catch
                {
                    // Nothing more can be done; the caller's own handling goes on.
                }
            }
        }

        private static int UserId(object user)
        {
            if (user == null) return 0;
            oUser signedIn = user as oUser;
            if (signedIn != null) return signedIn.recId;
            if (user is int || user is short || user is long)
                return Convert.ToInt32(user);
            return 0;
        }
    }
}
