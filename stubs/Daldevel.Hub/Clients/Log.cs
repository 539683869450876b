// Stand-in for the maker's Daldevel.Hub client library: an activity log line.
using System;
using System.Collections.Generic;

namespace Daldevel.Hub.Clients
{
    public class Log
    {
        public Guid Id { get; set; }

        public Guid UserId { get; set; }

        public DateTime DateTime { get; set; }

        public string Message { get; set; }

        public ICollection<string> Arguments { get; set; } = new List<string>();
    }
}
