using System.Globalization;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows.TemporaryAccess
{
    /// <summary>
    /// Lists the temporary access requests of the data source, the most recent first.
    /// </summary>
    public class ViewTemporaryAccessRequestsWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly ListStore storeRequests;
        #endregion

        #region Constructors
        public ViewTemporaryAccessRequestsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ViewTemporaryAccessRequestsWindow(Builder builder) : base(builder.GetRawOwnedObject("ViewTemporaryAccessRequestsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            foreach (AccessRequestEntity request in (TemporaryAccessManager.GetAccessRequests(true) ?? new AccessRequestEntity[0]).OrderByDescending(r => r.RequestedDate))
            {
                this.storeRequests.AppendValues(request.RequestedLoggedUserName ?? string.Empty, request.RequestedAction.ToString(), request.RequestedDate.ToString(CultureInfo.CurrentCulture), request.RequestedDurationDisplay ?? string.Empty, request.Status.ToString());
            }
        }
        #endregion
    }
}
