using System.Collections.Generic;

namespace framework_library
{
    /// <summary>
    /// One e-mail for communication.SendAnEmail. The address fields take one address or several
    /// separated by ';' (or ','); the body is HTML.
    /// </summary>
    public class oEmail
    {
        public string fromAddress { get; set; } = string.Empty;
        public string toAddress { get; set; } = string.Empty;
        public string ccAddress { get; set; } = string.Empty;
        public string bccAddress { get; set; } = string.Empty;
        public string Subject { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;
        /// <summary>Full paths of files sent with the mail (the sales documents and statements).</summary>
        public List<string> attachments { get; set; } = new List<string>();
    }
}
