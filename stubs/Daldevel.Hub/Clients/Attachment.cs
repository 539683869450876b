// Stand-in for the maker's Daldevel.Hub client library: an encrypted attachment of an entry.
using System;

namespace Daldevel.Hub.Clients
{
    public class Attachment
    {
        public Guid Id { get; set; }

        public AttachmentMetadata Metadata { get; set; }

        public string Data { get; set; }
    }
}
