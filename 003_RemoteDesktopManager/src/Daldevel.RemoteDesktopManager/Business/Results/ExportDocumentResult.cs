namespace Daldevel.RemoteDesktopManager.Business.Results
{
    /// <summary>
    /// The outcome of a document export.
    /// </summary>
    public enum ExportDocumentResult
    {
        Success,
        Cancelled,
        ExportFailed
    }
}
