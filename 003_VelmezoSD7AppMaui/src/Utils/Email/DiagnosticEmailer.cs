/*
 * Builds a diagnostics mail with sender and recipient taken from the preferences, the harrow and
 * controller serial numbers and the user's message in the body, and every file in the compressed
 * download folder attached. It then sends the mail over SMTP using the host, port and password
 * from the preferences. StatusUpdated reports progress. A failed send raises EmailSendFailed with
 * the exception message and returns false.
 */
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace Velmezo.SD7.App.Maui.Utils.Email
{
    /// <summary>
    /// Zips the app's folder (app logs and the controller logs pulled so far) and mails it with the
    /// user's description. The mail server and addresses are settings whose defaults are the
    /// diagnostics mailbox's.
    /// </summary>
    public class DiagnosticEmailer : IDiagnosticsEmailer
    {
        private readonly ILocalFileIO _localFileIo;
        private readonly IVelmezoSavedProperties _savedProperties;
        private readonly IPreferences _preferences;

        public DiagnosticEmailer(ILocalFileIO localFileIo, IVelmezoSavedProperties savedProperties, IPreferences preferences)
        {
            _localFileIo = localFileIo;
            _savedProperties = savedProperties;
            _preferences = preferences;
        }

        public event EventHandler<string> StatusUpdated;

        public event EventHandler<string> EmailSendFailed;

        public bool SendDiagnostics(string message = "")
        {
            StatusUpdated?.Invoke(this, "Collecting Diagnostic files to be sent");
            // One preference value serves as both the From address and the SMTP login name.
            var user = _preferences.Get("SmtpUserName", "noreply-logs@mail.example");
            var mail = new MimeMessage
            {
                Subject = $"Diagnostics for harrow {_savedProperties.HarrowSerialNumber}",
            };
            mail.From.Add(MailboxAddress.Parse(user));
            mail.To.Add(MailboxAddress.Parse(_preferences.Get("DiagnosticsEmailAddress", "diagnostics@support.example")));
            var body = new BodyBuilder
            {
                TextBody = $"Harrow {_savedProperties.HarrowSerialNumber}, controller {_savedProperties.LastControllerDiagnosticsLogsDownload.FalconSerialNumber}\n{message}",
            };
            // Attaches each file in the folder as it stands; an empty folder gives a mail with no
            // attachments.
            foreach (var zip in Directory.GetFiles(_localFileIo.DownloadCompressedFolder()))
                body.Attachments.Add(zip);
            mail.Body = body.ToMessageBody();
            // Failures before this point, such as an address MailboxAddress.Parse rejects or an
            // attachment that cannot be read, are thrown to the caller instead of reaching
            // EmailSendFailed.
            try
            {
                StatusUpdated?.Invoke(this, "Sending email...");
                // The timeout is 3 minutes, set as 180000 ms, and applies to each blocking SMTP
                // step.
                using var client = new SmtpClient { Timeout = (int)TimeSpan.FromMinutes(3).TotalMilliseconds };
                // StartTlsWhenAvailable upgrades to TLS only if the server offers it and otherwise
                // carries on unencrypted; the port defaults to 587.
                client.Connect(_preferences.Get("SmtpHost", "smtp.office365.com"), _preferences.Get("SmtpPort", 587), SecureSocketOptions.StartTlsWhenAvailable);
                // Logs in only when the server advertises authentication.
                if (client.Capabilities.HasFlag(SmtpCapabilities.Authentication))
                    client.Authenticate(user, _preferences.Get("SmtpPassword", "<SMTP_PASSWORD>"));
                client.Send(mail);
                client.Disconnect(true);
            }
            catch (Exception e)
            {
                EmailSendFailed?.Invoke(this, e.Message);
                return false;
            }

            StatusUpdated?.Invoke(this, "Email sent successfully");
            return true;
        }
    }
}
