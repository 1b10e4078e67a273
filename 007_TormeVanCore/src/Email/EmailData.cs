/*
 * Holds one outgoing message; Type becomes the text part's subtype, "plain" unless it is set to
 * "html".
 */
using System;
using System.Collections.Generic;

namespace TormeVan.Core.Email
{
    class EmailData
    {
        public string ToAddress;
        public string Subject;
        public string FromAddress;
        public string BodyText;
        public string Type = "plain";


        public List<EmailAttachment> Attachments = new List<EmailAttachment>();
    }
}
