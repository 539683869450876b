/*
 * Plain data holders for a tag name, a usage comment and a search string.
 */
using Newtonsoft.Json;

namespace PassMan.Client.ServiceModels
{
    public class STag
    {
        public string Name { get; set; }
    }
    public class SUsageComment
    {
        public string Comment { get; set; }
    }
    public class SearchArguments
    {
        public string Search { get; set; }
    }
}
