using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BatchActionResults
    {
        public List<BatchActionResult> Results { get; } = new List<BatchActionResult>();

        public int ErrorCount => this.Results.Count(r => r.Status == BatchActionResultStatus.Error);

        public int SkipCount => this.Results.Count(r => r.Status == BatchActionResultStatus.Skip);

        public int SuccessCount => this.Results.Count(r => r.Status == BatchActionResultStatus.Success);

        public void Add(BatchActionResult result)
        {
            this.Results.Add(result);
        }
    }
}
