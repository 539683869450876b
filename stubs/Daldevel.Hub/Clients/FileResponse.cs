// Stand-in for the maker's Daldevel.Hub client library: a file answered by the Hub, with its headers.
using System;
using System.Collections.Generic;
using System.IO;

namespace Daldevel.Hub.Clients
{
    public class FileResponse : IDisposable
    {
        public FileResponse(int statusCode, IReadOnlyDictionary<string, IEnumerable<string>> headers, Stream stream)
        {
            this.StatusCode = statusCode;
            this.Headers = headers;
            this.Stream = stream;
        }

        public int StatusCode { get; private set; }

        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; private set; }

        public Stream Stream { get; private set; }

        public void Dispose()
        {
            this.Stream?.Dispose();
        }
    }
}
