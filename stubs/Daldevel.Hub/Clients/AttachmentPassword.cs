// Stand-in for the maker's Daldevel.Hub client library: the password key of an attachment.
using System;

namespace Daldevel.Hub.Clients
{
    public class AttachmentPassword
    {
        public string PasswordKey { get; set; }
    }
}
