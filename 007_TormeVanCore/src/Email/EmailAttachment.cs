/*
 * Holds one attachment's MIME type, file name and raw bytes for Emailer.
 */
namespace TormeVan.Core.Email
{
    class EmailAttachment
    {
        public string MediaType;
        public string MediaSubtype;
        public string FileName;
        public byte[] FileBytes;
    }
}
