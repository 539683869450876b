/*
 * Lists SolroTiark safes fetched from a server, given its host, virtual directory and token, fifty
 * at a time, and lets the user pick one. OnRefresh loads the first page, computes the page count
 * and resets the page entry to 1. OnPageChange fetches whatever page the numeric entry holds, and
 * the previous and next buttons only change that entry. The search box filters only the rows of
 * the loaded page. The Safe property reads the chosen row once the dialog closes.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using GLib;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Action = System.Action;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Windows.Select
{
    public class SelectSolroTiarkSafeWindow : BaseModalDialog
    {
        private const int MODEL_COLUMN_IMAGE = 0;
        private const int MODEL_COLUMN_NAME = 1;
        private const int MODEL_COLUMN_VALUE = 2;

        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly TreeView tvSafes;
        [Builder.Object] private readonly ListStore storeSafes;
        [Builder.Object] private readonly TreeModelFilter filterSafes;
        [Builder.Object] private readonly Button butOk;

        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly Button butPrevious5;
        [Builder.Object] private readonly Button butPrevious;
        [Builder.Object] private readonly Box boxPage;
        [Builder.Object] private readonly Label lblPages;
        [Builder.Object] private readonly Button butNext;
        [Builder.Object] private readonly Button butNext5;

        /// <summary>
        /// Holds the 1-based page number and is inserted as the second child of boxPage.
        /// </summary>
        private readonly NumericEntry txtPage;
        private readonly string host;
        private readonly string virtualDirectory;
        private readonly string token;
        /// <summary>
        /// count is the total number of safes reported by the server, numberOfPages is that total
        /// divided by 50 and rounded up, and currentPage is the page last fetched.
        /// </summary>
        private int count = 0;
        private int numberOfPages = 0;
        private int currentPage = 0;


        public SelectSolroTiarkSafeWindow(string host, string virtualDirectory, string token) : this(host, virtualDirectory, token, BuilderHelper.CreateBuilder())
        {

        }

        private SelectSolroTiarkSafeWindow(string host, string virtualDirectory, string token, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.txtSearch.PlaceholderText = UIResources.mnuSearch;

            this.host = host;
            this.virtualDirectory = virtualDirectory;
            this.token = token;
            // Case-insensitive substring match on SafeName, done in upper case; only the rows of
            // the loaded page are searched.
            this.filterSafes.VisibleFunc = delegate (ITreeModel model, TreeIter iter)
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is SolroTiarkSafe safe))
                    return false;
                return safe.SafeName.ToUpper().Contains(this.txtSearch.Text.ToUpper());
            };

            this.txtPage = new NumericEntry(1, 1);
            this.txtPage.Changed += OnPageChange;
            this.boxPage.Add(txtPage);
            this.boxPage.ReorderChild(this.txtPage, 1);

            // Triggers the refresh button's click to load the first page, then selects the first
            // row if there is one.
            this.butRefresh.Click();
            if (this.tvSafes.Model.GetIterFirst(out var iter))
            {
                this.tvSafes.Selection.SelectIter(iter);
            }
        }

        public SolroTiarkSafe Safe
        {
            get
            {
                if (!this.tvSafes.Selection.GetSelected(out var model, out var iter))
                    return null;

                return model.GetValue(iter, MODEL_COLUMN_VALUE) as SolroTiarkSafe;
            }
        }

        /// <summary>
        /// Example: on page 1 of 3, Next is enabled, Next5 is disabled since 6 &gt; 3, and both
        /// Previous buttons are disabled. On page 3 of 8, Next5 is enabled since 8 ≤ 8, and
        /// Previous5 is disabled since 3 − 5 &lt; 1.
        /// </summary>
        private void SetControlStates()
        {
            this.lblPages.Text = string.Format(UIResources.lblOfX, this.numberOfPages);
            var page = this.txtPage.Value;
            this.butNext.Sensitive = page < numberOfPages;
            this.butNext5.Sensitive = (page + 5) <= this.numberOfPages;
            this.butPrevious.Sensitive = page > 1;
            this.butPrevious5.Sensitive = (page - 5) >= 1;
        }

        private void OnRefresh(object sender, System.EventArgs args)
        {
            // The finally block hides the wait indicator and updates the buttons even when the
            // fetch throws or returns no safes.
            UIService.ShowWaitProgress(MsgResources.LoadingSafeList);

            try
            {
                storeSafes.Clear();
                // Requests 50 safes at offset 0. The second value is the total count reported by
                // the server and may be null.
                var (safes, count) = SolroTiarkManager.GetSafes(this.host, this.virtualDirectory, this.token, 50, 0);
                if (safes is null)
                {
                    // This early exit leaves the page count and page entry from the previous load
                    // unchanged, although the store is already empty.
                    return;
                }

                foreach (var safe in safes)
                {
                    this.storeSafes.AppendValues(ImageResources.CredentialSolroTiarkSmall.ToPixbuf(), safe.SafeName, safe);
                }

                this.count = count.GetValueOrDefault();
                // Rounds up: 120 safes give ceil(2.4) = 3 pages. Zero safes give 0 pages, so the
                // entry's minimum also drops to 0.
                this.numberOfPages = (int)Math.Ceiling(this.count / (decimal)50);
                this.txtPage.Minimum = this.numberOfPages > 0 ? 1 : 0;
                this.txtPage.Maximum = this.numberOfPages;
                // The handler is detached while the entry is reset to 1; otherwise the change
                // would fetch page 1 a second time.
                this.txtPage.Changed -= OnPageChange;
                this.currentPage = this.txtPage.Value = 1;
                this.txtPage.Changed += OnPageChange;
            }
            finally
            {
                UIService.HideWaitProgress();
                this.SetControlStates();
            }
        }

        private void OnPageChange(object sender, System.EventArgs args)
        { 
            // An empty entry, such as while the user is typing, fetches nothing.
            if (string.IsNullOrEmpty(txtPage.Text)) return;

            var pageNumber = this.txtPage.Value;
            this.currentPage = pageNumber;

            UIService.ShowWaitProgress(MsgResources.LoadingSafeList);
            try
            {
                this.storeSafes.Clear();
                // Page numbers start at 1, so page 3 asks for 50 safes starting at offset (3 − 1)
                // × 50 = 100.
                var (safes, count) = SolroTiarkManager.GetSafes(this.host, this.virtualDirectory, this.token, 50, (pageNumber - 1) * 50);
                if (safes is not null)
                {
                    foreach (var safe in safes)
                    {
                        this.storeSafes.AppendValues(ImageResources.CredentialSolroTiarkSmall.ToPixbuf(), safe.SafeName, safe);
                    }
                }

                // The total is read again for every page, so the page count follows the server. A
                // null total gives 0 pages.
                this.count = count.GetValueOrDefault();
                this.numberOfPages = (int)Math.Ceiling(this.count / (decimal)50);

            }
            finally
            {
                this.SetControlStates();
                UIService.HideWaitProgress();
            }
        }

        private void OnPagePrevious(object sender, System.EventArgs args)
        {
            // The paging buttons only set the entry, and its Changed handler does the fetch.
            // SetControlStates enables each button only when its target page is within 1 and
            // numberOfPages.
            this.txtPage.Value = this.currentPage - 1;
        }

        private void OnPagePrevious5(object sender, System.EventArgs args)
        {
            this.txtPage.Value = this.currentPage - 5;
        }

        private void OnPageNext(object sender, System.EventArgs args)
        {
            this.txtPage.Value = this.currentPage + 1;
        }

        private void OnPageNext5(object sender, System.EventArgs args)
        {
            this.txtPage.Value = this.currentPage + 5;
        }

        private void OnSearchChange(object sender, System.EventArgs args)
        {
            this.filterSafes.Refilter();
        }

        private void OnSelectionChange(object sender, System.EventArgs args)
        {
            this.butOk.Sensitive = this.Safe is not null;
        }

        /// <summary>
        /// Row activation acts as OK only while OK is enabled.
        /// </summary>
        private void OnSelect(object sender, Gtk.RowActivatedArgs args)
        {
            if (this.butOk.Sensitive)
                this.butOk.Click();
        }
    }
}
