/*
 * Builds a MIME message from EmailData and sends it over SMTP with MailKit. The body is a
 * multipart/mixed container holding one text part, followed by one base64 part per attachment.
 * Each Send opens, authenticates, sends and disconnects its own SmtpClient, so nothing is kept
 * between calls. Two limits bound a send: the client's per-operation Timeout, and a token that a
 * background task cancels TimeoutMs after it starts, which caps all the steps together.
 */
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace TormeVan.Core.Email
{
    class Emailer
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public bool UseTls { get; set; } = true;
        public int TimeoutMs { get { return _timeoutMs; } set { _timeoutMs = value; } }

        private const int SMTPS_PORT = 465;
        private int _timeoutMs = 15000;

        public void Send(EmailData email)
        {
            var message = new MimeMessage();
            
            // The recipient address also serves as its own display name.
            message.To.Add(new MailboxAddress(email.ToAddress, email.ToAddress));
            message.From.Add(new MailboxAddress("Syvofen Connect", email.FromAddress));
            message.Subject = email.Subject;

            var bodyText = new TextPart(email.Type) { Text = email.BodyText };
            var body = new Multipart("mixed") { bodyText };

            foreach (var attachment in email.Attachments)
            {
                var stream = new MemoryStream(attachment.FileBytes);

                var part = new MimePart(attachment.MediaType, attachment.MediaSubtype)
                {
                    Content = new MimeContent(stream, ContentEncoding.Default),
                    ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                    ContentTransferEncoding = ContentEncoding.Base64,
                    FileName = attachment.FileName
                };

                body.Add(part);
            }

            message.Body = body;

            using (var smtp = new SmtpClient())
            {
                smtp.Timeout = TimeoutMs;

                // With TLS on, port 465 uses implicit TLS and any other port uses STARTTLS, so the
                // default 587 gets STARTTLS. With UseTls false the connection is not encrypted.
                var connectSecurity = !UseTls ? SecureSocketOptions.None
                    : Port == SMTPS_PORT ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTls;
                CancellationTokenSource cancelTokenSource = new CancellationTokenSource();

                Task.Factory.StartNew(async () =>
                {
                    await Task.Delay(TimeoutMs);
                    cancelTokenSource.Cancel();
                });
                var cancelToken = cancelTokenSource.Token;

                smtp.Connect(Host, Port, connectSecurity, cancelToken);
                smtp.Authenticate(UserName, Password, cancelToken);

                smtp.Send(message, cancelToken);
                // remove unnecessary capabilities
                smtp.Capabilities &=
                    ~(SmtpCapabilities.Size
                    | SmtpCapabilities.Chunking);

                smtp.Disconnect(true, cancelToken);
            }
        }
    }
}
