using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Windows
{
    /// <summary>
    /// Edits the addresses that the browser extension takes as the same site as a web entry's.
    /// </summary>
    public class EquivalentUrlsWindow : BaseModalDialog
    {
        #region Variables

        [Builder.Object] private readonly FlowBox flowUrls;
        [Builder.Object] private readonly Button btnAdd;
        [Builder.Object] private readonly Button btnOk;

        #endregion

        #region Constructor

        public EquivalentUrlsWindow(EquivalentUrlItem[] equivalentUrlItems, bool isViewMode) : this(equivalentUrlItems, isViewMode, BuilderHelper.CreateBuilder())
        {
        }

        private EquivalentUrlsWindow(EquivalentUrlItem[] equivalentUrlItems, bool isViewMode, Builder builder) : base(builder.GetRawOwnedObject("EquivalentUrlsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            foreach (EquivalentUrlItem item in equivalentUrlItems ?? new EquivalentUrlItem[0])
            {
                this.flowUrls.Add(new EquivalentUrlSettingsItem(new EquivalentUrlItem { Url = item.Url, CompareType = item.CompareType }));
            }

            this.flowUrls.ShowAll();

            if (isViewMode)
            {
                this.flowUrls.SetReadOnly();
                this.btnAdd.Sensitive = false;
                this.btnOk.Sensitive = false;
            }
        }

        #endregion

        #region Properties

        public EquivalentUrlItem[] EquivalentUrlItems { get; private set; }

        #endregion

        #region UI Events

        private void OnAdd(object sender, EventArgs args)
        {
            var item = new EquivalentUrlSettingsItem();
            this.flowUrls.Add(item);
            item.ShowAll();
        }

        private void OnOk(object sender, EventArgs args)
        {
            var items = new List<EquivalentUrlItem>();

            foreach (EquivalentUrlSettingsItem settingsItem in this.flowUrls.Children.OfType<EquivalentUrlSettingsItem>())
            {
                if (settingsItem.Save() && !string.IsNullOrWhiteSpace(settingsItem.EquivalentUrlItem.Url))
                {
                    items.Add(settingsItem.EquivalentUrlItem);
                }
            }

            this.EquivalentUrlItems = items.ToArray();
            this.Respond(ResponseType.Ok);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
        }

        #endregion
    }
}
