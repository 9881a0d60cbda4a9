using System;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Reflection;
using System.Text;

namespace framework_library
{
    /// <summary>
    /// Sends the site's e-mails through System.Net.Mail. The SMTP settings come from web.config's
    /// system.net/mailSettings (here a pickup folder, one .eml file a mail).
    /// </summary>
    public static class communication
    {
        /// <summary>
        /// Sends the mail as HTML from email.fromAddress (or the settings' from address when it is
        /// empty), shown under displayName when one is given.
        /// Returns false, after recording the exception, when the mail cannot be built or sent
        /// (no sender, no recipient, a malformed address, an SMTP or pickup-folder failure).
        /// </summary>
        public static bool SendAnEmail(oEmail email, string displayName)
        {
            try
            {
                if (email == null)
                    throw new ArgumentNullException("email");
                SmtpSection settings = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
                // Without a sender of its own the mail goes from the settings' from address.
                string from = !string.IsNullOrWhiteSpace(email.fromAddress) ? email.fromAddress.Trim()
                    : (settings != null && !string.IsNullOrWhiteSpace(settings.From) ? settings.From.Trim() : string.Empty);
                if (from.Length == 0)
                    throw new InvalidOperationException("The e-mail has no sender address.");

                using (MailMessage message = new MailMessage())
                {
                    message.From = string.IsNullOrWhiteSpace(displayName)
                        ? new MailAddress(from)
                        : new MailAddress(from, displayName.Trim(), Encoding.UTF8);
                    AddAddresses(message.To, email.toAddress);
                    AddAddresses(message.CC, email.ccAddress);
                    AddAddresses(message.Bcc, email.bccAddress);
                    if (message.To.Count + message.CC.Count + message.Bcc.Count == 0)
                        throw new InvalidOperationException("The e-mail has no recipient.");

                    message.Subject = email.Subject ?? string.Empty;
                    message.SubjectEncoding = Encoding.UTF8;
                    message.Body = email.Body ?? string.Empty;
                    message.BodyEncoding = Encoding.UTF8;
                    message.IsBodyHtml = true;

                    if (email.attachments != null)
                        foreach (string path in email.attachments)
                            if (!string.IsNullOrWhiteSpace(path))
                                message.Attachments.Add(new Attachment(path));

                    using (SmtpClient client = new SmtpClient())
                    {
                        // Mono's SmtpClient takes the host from the settings but not the delivery
                        // method, so a pickup folder named there is applied here.
                        if (settings != null && settings.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory
                            && settings.SpecifiedPickupDirectory != null
                            && !string.IsNullOrEmpty(settings.SpecifiedPickupDirectory.PickupDirectoryLocation))
                        {
                            client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                            client.PickupDirectoryLocation = settings.SpecifiedPickupDirectory.PickupDirectoryLocation;
                        }
                        // The pickup folder may not exist yet on a new machine.
                        if (client.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory
                            && !string.IsNullOrEmpty(client.PickupDirectoryLocation))
                            Directory.CreateDirectory(client.PickupDirectoryLocation);
                        client.Send(message);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                exception.HandleException("communication:", MethodBase.GetCurrentMethod().Name,
                    ex.Message + (ex.InnerException != null ? " " + ex.InnerException.Message : string.Empty), 0);
                return false;
            }
        }

        /// <summary>Adds each address of a ';' or ',' separated list, skipping empty entries.</summary>
        private static void AddAddresses(MailAddressCollection target, string addresses)
        {
            if (string.IsNullOrWhiteSpace(addresses)) return;
            foreach (string address in addresses.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                if (address.Trim() != string.Empty)
                    target.Add(new MailAddress(address.Trim()));
        }
    }
}
