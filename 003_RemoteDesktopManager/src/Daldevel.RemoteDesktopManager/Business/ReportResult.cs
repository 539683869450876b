/*
 * Holds one generated report: the descriptor that produced it, the HTML content and the parameters
 * used. Title reads through to the descriptor each time, so it throws when Report is null.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class ReportResult
    {
        #region Constructor
        public ReportResult(ReportDescriptor report, string content, ReportParameterInfo parameters)
        {
            this.Report = report;
            this.Content = content;
            this.Parameters = parameters;
        }
        #endregion

        #region Properties
        public string Content { get; private set; }
        public ReportParameterInfo Parameters { get; private set; }
        public ReportDescriptor Report { get; private set; }
        public string Title
        {
            get { return this.Report.Title; }
        }
        #endregion
    }
}
