/*
 * Sends diagnostic files by email, one message per file. It asks ILocalFileIO to build a folder of
 * compressed files, then walks the files at the top of that folder and mails each one as an
 * attachment through Emailer. Each message gets a subject and an HTML body built from the cart
 * records in LastControllerDiagnosticsLogsDownload, which is read again for every message.
 * Progress goes out through StatusUpdated, and the first failed send is raised through
 * EmailSendFailed and ends the run with false.
 */
using System.Text;
using Microsoft.Maui.Storage;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.FileIO;

namespace TormeVan.Core.Email;

public class DiagnosticEmailer:IDiagnosticsEmailer
{
    readonly ILocalFileIO _localFileIo;
    readonly IVelmezoSavedProperties _velmezoSavedProperties;
    readonly IPreferences _preferences;

    /// <summary>
    /// Both events carry readable status text and are raised on the calling thread.
    /// </summary>
    public event EventHandler<string> StatusUpdated;
    public event EventHandler<string> EmailSendFailed;

    /// <summary>
    /// Port and Host are only fallbacks for the SmtpPort and SmtpHost preferences; the credentials
    /// and recipient below are used as they stand.
    /// </summary>
    readonly int Port = 587;
    readonly string Host = "smtp.office365.com";
    readonly string Password = "<SMTP_PASSWORD>";
    readonly string UserName = "noreply-logs@mail.example";
    readonly string ToAddress = "diagnostics@support.example";

    /// <summary>
    /// The SMTP server comes from the preferences SmtpHost, SmtpPort and SmtpTls (defaults: the
    /// host and port above, with TLS).
    /// </summary>
    public DiagnosticEmailer(ILocalFileIO localFileIo, IVelmezoSavedProperties velmezoSavedProperties, IPreferences preferences)
    {
        _localFileIo = localFileIo;
        _velmezoSavedProperties = velmezoSavedProperties;
        _preferences = preferences;
    }

    /// <summary>
    /// Returns false at the first send that throws, leaving later files unsent; otherwise true.
    /// With an empty folder no email is sent, and the success status still fires because 0 equals
    /// 0.
    /// </summary>
    public bool SendDiagnostics(string message = "")
    {
        StatusUpdated?.Invoke(this, "Collecting Diagnostic files to be sent");

        // One Emailer is reused for every file, and its 180000 ms timeout applies to each Send
        // separately.
        var emailer = new Emailer
        {
            Password = Password,
            UserName = UserName,
            Host = _preferences.Get("SmtpHost", Host),
            Port = _preferences.Get("SmtpPort", Port),
            UseTls = _preferences.Get("SmtpTls", true),
            TimeoutMs = Convert.ToInt32(TimeSpan.FromMinutes(3).TotalMilliseconds),
        };

        //Chunked zips

        //build zips on disk
        string filePath = _localFileIo.DownloadCompressedFolder();

        var toBeSentFileNames = new List<string>();
        var toBeSentFiles = new List<string>();

        // Only files at the top level are taken, because the FileInfo test skips subdirectories.
        // The two lists stay index-aligned, so path i always matches name i.
        var directory = new DirectoryInfo(filePath);

        foreach (var file in directory.GetFileSystemInfos())
        {
            if (file is not FileInfo fileInfo) continue;
            string path = filePath + "/" + fileInfo.Name;
            toBeSentFiles.Add(path);
            toBeSentFileNames.Add(fileInfo.Name);
        }
        

        var amountSent = toBeSentFiles.Count;
        var sentCount = 0;
        // The subject numbers each message against the total. For example, carts 12 and 34 with
        // three files give "Diagnostics for CartIds (12,34) 2 of 3".
        for (int i = 0; i < toBeSentFiles.Count; i++)
        {
            var emailData = new EmailData
            {
                FromAddress = UserName,
                ToAddress = ToAddress,
                Subject = GetSubject() + $" {i + 1} of {amountSent}",
                Type = "html",
                BodyText = ComposeEmailBody(message)
            };
            
            // The stream is disposed at the end of each pass. It is read to its end for the
            // attachment bytes, and its Length is still read afterwards for the status text.
            using var fileStream = File.Open(toBeSentFiles[i], FileMode.Open, FileAccess.Read);
            
            emailData.Attachments.AddRange(new List<EmailAttachment>
            {
                new EmailAttachment()
                {
                    FileName = toBeSentFileNames[i],
                    MediaType = "application",
                    MediaSubtype = "",
                    FileBytes = GetFileStreamAsBytes(fileStream)
                }
            });

            StatusUpdated?.Invoke(this, $"Diagnostics file: {BytesToString(fileStream.Length)}. Sending email... {i + 1} of {amountSent}");
            try
            {
                emailer.Send(emailData);
                sentCount++;
            }
            catch (TaskCanceledException exception)
            {
                // This handler sits before the general one, so a cancellation gets its own message
                // with the message index.
                EmailSendFailed?.Invoke(this, $"Email {i + 1} of {amountSent} sending timed out");
                return false;
            }
            catch (Exception e)
            {
                EmailSendFailed?.Invoke(this, e.Message);
                return false;
            }
        }


        if (sentCount == amountSent)
        {
            StatusUpdated?.Invoke(this, "All emails sent successful");
        }
        return true;
    }
    
        /// <summary>
        /// The unit is picked by floor(log1024) of the absolute size, and the size is then rounded
        /// to one decimal. For example, 1536 gives place 1 and 1.5, so "1.5KB"; 0 is handled first
        /// because Log(0) is not finite.
        /// </summary>
        private static string BytesToString(long byteCount)
        {
            string[] suf = { "B", "KB", "MB", "GB", "TB", "PB", "EB" }; //Longs run out around EB
            if (byteCount == 0)
                return "0" + suf[0];
            long bytes = Math.Abs(byteCount);
            int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            double num = Math.Round(bytes / Math.Pow(1024, place), 1);
            return (Math.Sign(byteCount) * num).ToString(System.Globalization.CultureInfo.InvariantCulture) + suf[place];
        }
    
    /// <summary>
    /// Copies from the stream's current position to its end, so a stream that has already been read
    /// yields only what is left.
    /// </summary>
    private byte[] GetFileStreamAsBytes(Stream stream)
    {
        using (var memoryStream = new MemoryStream())
        {
            stream.CopyTo(memoryStream);
            return memoryStream.ToArray();
        }
    }

    /// <summary>
    /// Adds "s" after CartId only when there is more than one key. For example, a single key 7
    /// gives "Diagnostics for CartId (7)".
    /// </summary>
    private string GetSubject()
    {
        Dictionary<long, DiagnosticsInformation> downLoadedDiagnostics = _velmezoSavedProperties.LastControllerDiagnosticsLogsDownload;

        return $"Diagnostics for CartId{(downLoadedDiagnostics.Keys.Count > 1 ? "s" : "")} ({String.Join(",", downLoadedDiagnostics.Keys)})";
    }

    /// <summary>
    /// Builds HTML with a header listing the cart ids, an optional description, and then one block
    /// per cart record.
    /// </summary>
    private string ComposeEmailBody(string message)
    {
        StringBuilder builder = new StringBuilder();

        Dictionary<long, DiagnosticsInformation> downLoadedDiagnostics = _velmezoSavedProperties.LastControllerDiagnosticsLogsDownload;

        builder.AppendLine($"<span>Please see attached diagnostics for CartId{(downLoadedDiagnostics.Keys.Count > 1 ? "s" : "")} ({String.Join(",", downLoadedDiagnostics.Keys)}) </span>");
        builder.AppendLine("<br/>");

        if (!String.IsNullOrEmpty(message))
        {
            builder.AppendLine($"Description: {message} <br/>");
        }
        
        foreach (KeyValuePair<long,DiagnosticsInformation> kvp in _velmezoSavedProperties.LastControllerDiagnosticsLogsDownload)
        {
            builder.AppendLine($"<span>Cart Id: {kvp.Key}</span><br/>");
            builder.Append("<hr>");
            builder.Append("<br/>");
            
            builder.AppendLine($"<span>Cart Serial Number: {kvp.Value.CartSerialNumber}</span><br />");
            builder.AppendLine($"<span>Falcon Serial Number: {kvp.Value.FalconSerialNumber}</span><br />");

            builder.AppendLine($"<span>Controller Debug Logs Date: {kvp.Value.LastDebugDownloadMessage}</span><br />");

            // An optional log line appears only when its start date differs from
            // default(DateTime). The debug log line above is always written.
            if (!kvp.Value.LastUnloadsDownloadStartDate.Equals(new DateTime()))
            {
                builder.AppendLine($"<span>Controller Unload Logs Date: {kvp.Value.LastUnloadsDownloadMessage}</span><br />");
            }

            if (!kvp.Value.LastWeightDownloadStartDate.Equals(new DateTime()))
            {
                builder.AppendLine($"<span>Controller Weight Logs Date: {kvp.Value.LastWeightDownloadMessage}</span><br />");
            }

            if (!kvp.Value.LastAugerDownloadStartDate.Equals(new DateTime()))
            {
                builder.AppendLine($"<span>Controller Auger Logs Date: {kvp.Value.LastAugerDownloadMessage}</span><br />");
            }

            if (!kvp.Value.LastDriveDownloadStartDate.Equals(new DateTime()))
            {
                builder.AppendLine($"<span>Controller Drive Logs Date: {kvp.Value.LastDriveDownloadMessage}</span><br />");
            }

            if (!kvp.Value.LastGenericDownloadStartDate.Equals(new DateTime()))
            {
                builder.AppendLine($"<span>Controller Generic Logs Date: {kvp.Value.LastGenericDownloadMessage}</span><br />");
            }

            builder.AppendLine("<br/>");

            // The list of failed files is shown in red, and only when the string is not null or
            // empty.
            if (!String.IsNullOrEmpty(kvp.Value.FilesNotDownloadedSeperatedString))
            {
                builder.AppendLine($"<span>Controller Files not downloaded:</span><br /><span style=\"color:red\">{kvp.Value.FilesNotDownloadedSeperatedString} </span>");
            }
        }

        return builder.ToString();
    }
}
