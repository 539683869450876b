/*
 * Displays a summary of a batch action: success, skipped and error counts, plus one text line for
 * each result that did not succeed. The constructor binds the widgets, stores the results and
 * calls LoadResult once. Nothing refreshes the view afterwards, so the dialog shows the results as
 * they were at construction.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Support.Gtk;
using Gtk;
using System;
using System.Globalization;
using Action = System.Action;

namespace Client.Windows.Result
{
    public class BatchActionResultWindow : BaseModalDialog
    {
        #region Variables

        [Builder.Object] private readonly Label lblSuccess;
        [Builder.Object] private readonly Label lblSuccessCount;
        [Builder.Object] private readonly Label lblSkipped;
        [Builder.Object] private readonly Label lblSkipCount;
        [Builder.Object] private readonly Label lblErrors;
        [Builder.Object] private readonly Label lblErrorCount;
        [Builder.Object] private readonly TextView txtMessage;

        #endregion

        #region Constructors

        public BatchActionResultWindow(BatchActionResults batchActionResults) : this(batchActionResults, BuilderHelper.CreateBuilder())
        {
        }

        private BatchActionResultWindow(BatchActionResults batchActionResults, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BatchActionResults = batchActionResults;
            LoadResult();
        }

        #endregion

        #region Properties

        private BatchActionResults BatchActionResults
        {
            get;
            set;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns with the UI untouched when no results were given. The error and skipped rows are
        /// hidden when their count is zero, while the success row is never hidden here. Counts are
        /// formatted with the invariant culture, so the digits look the same under any locale.
        /// </summary>
        private void LoadResult()
        {
            if (BatchActionResults == null)
            {
                return;
            }

            if (BatchActionResults.ErrorCount < 1)
            {
                lblErrorCount.Visible = false;
                lblErrors.Visible = false;
            }

            if (BatchActionResults.SkipCount < 1)
            {
                lblSkipCount.Visible = false;
                lblSkipped.Visible = false;
            }

            lblSuccessCount.Text = BatchActionResults.SuccessCount.ToString(CultureInfo.InvariantCulture);
            lblErrorCount.Text = BatchActionResults.ErrorCount.ToString(CultureInfo.InvariantCulture);
            lblSkipCount.Text = BatchActionResults.SkipCount.ToString(CultureInfo.InvariantCulture);
            foreach (BatchActionResult result in BatchActionResults.Results)
            {
                // Skip successful results
                if (result.Status == BatchActionResultStatus.Success)
                {
                    continue;
                }

                // Results carry only a connection ID. The name is looked up in the current data
                // source engine, and results whose connection cannot be found there are left out
                // of the text.
                var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(result.ConnectionId);
                if (connection == null)
                {
                    continue;
                }

                string message = connection.Name + ": " + result.Message;
                // Each line is appended by rebuilding the buffer text. For example, a result for
                // "Server A" with message "Access denied" adds "Server A: Access denied" followed
                // by a newline.
                txtMessage.Buffer.Text = txtMessage.Buffer.Text + message + Environment.NewLine;
            }
        }

        #endregion
    }
}
