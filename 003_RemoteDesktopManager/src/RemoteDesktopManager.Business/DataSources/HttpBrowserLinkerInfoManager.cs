/*
 * Keeps a process-wide, in-memory list of HttpBrowserLinkerInfo entries matched by Id. Adding
 * never replaces an existing entry, and a lookup is a one-time take: it returns the first match
 * and then removes every entry with that Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public static class HttpBrowserLinkerInfoManager
    {
        static List<HttpBrowserLinkerInfo> httpBrowserLinkerInfos { get; set; }
        private static List<HttpBrowserLinkerInfo> HttpBrowserLinkerInfos
        {
            get
            {
                // The list is created on first access, so no setup call is needed before adding.
                if (httpBrowserLinkerInfos == null)
                {
                    httpBrowserLinkerInfos = new List<HttpBrowserLinkerInfo>();
                }

                return httpBrowserLinkerInfos;
            }
        }
        public static void AddHttpBrowserLinkerInfo(HttpBrowserLinkerInfo httpBrowserLinkerInfo)
        {
            HttpBrowserLinkerInfos.Add(httpBrowserLinkerInfo);
        }

        public static void DeleteHttpBrowserLinkerInfo(Guid id)
        {
            // Every entry with this Id is removed, including duplicates added earlier.
            HttpBrowserLinkerInfos.RemoveAll(s => s.Id == id);
        }

        public static HttpBrowserLinkerInfo GetHttpBrowserLinkerInfo(Guid id)
        {
            HttpBrowserLinkerInfo result = HttpBrowserLinkerInfos.FirstOrDefault(i => i.Id == id);

            // Removal happens after the lookup, so a second call with the same id returns null.
            DeleteHttpBrowserLinkerInfo(id);

            return result;
        }
    }
}
