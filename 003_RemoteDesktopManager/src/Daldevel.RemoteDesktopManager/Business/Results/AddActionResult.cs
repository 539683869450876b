namespace Daldevel.RemoteDesktopManager.Business.Results
{
    /// <summary>
    /// The outcome of adding an entry.
    /// </summary>
    public class AddActionResult
    {
        public AddActionResult(bool result)
        {
            this.Result = result;
        }

        public bool CreateAnother { get; set; }

        public bool Result { get; }
    }
}
