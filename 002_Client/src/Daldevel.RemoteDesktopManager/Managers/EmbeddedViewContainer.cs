using Client.Interfaces;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The place of an embedded view in the main window: the view, and whether its session is connected.
    /// </summary>
    public class EmbeddedViewContainer
    {
        #region Constructors
        public EmbeddedViewContainer(IEmbeddedView embeddedView)
        {
            this.EmbeddedView = embeddedView;
        }
        #endregion

        #region Properties
        public IEmbeddedView EmbeddedView { get; }

        /// <summary>
        /// Whether the view's session is connected; a view without a session of its own counts as connected.
        /// </summary>
        public bool IsConnected => !(this.EmbeddedView is BaseEmbeddedView) || EmbeddedViewManager.IsConnected(this.EmbeddedView);
        #endregion
    }
}
