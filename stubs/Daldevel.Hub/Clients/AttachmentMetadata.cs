// Stand-in for the maker's Daldevel.Hub client library: the clear metadata of an attachment.
using System;

namespace Daldevel.Hub.Clients
{
    public class AttachmentMetadata
    {
        public string Name { get; set; }

        public string Filename { get; set; }

        public long FileSize { get; set; }

        public string MimeType { get; set; }

        public string DataKey { get; set; }

        public string PasswordKey { get; set; }
    }
}
