using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.Controls
{
    /// <summary>
    /// The button beside a password entry that reveals or hides the password: its image and tooltip say what a click does.
    /// </summary>
    public class PasswordVisibilityButton : Gtk.Button
    {
        #region Variables
        private bool isRevealed;
        #endregion

        #region Constructors
        public PasswordVisibilityButton(IntPtr raw) : base(raw)
        {
            this.UpdateLook();
        }
        #endregion

        #region Properties
        public bool IsRevealed
        {
            get => this.isRevealed;
            set
            {
                this.isRevealed = value;
                this.UpdateLook();
            }
        }
        #endregion

        #region Methods
        private void UpdateLook()
        {
            this.Image = new Gtk.Image(this.isRevealed ? ImageResources.RibbonViewPasswordSmall.ToPixbuf() : ImageResources.RibbonViewSmall.ToPixbuf());
            this.TooltipText = this.isRevealed ? UIResources.lblHidePassword : UIResources.lblRevealPassword;
        }
        #endregion
    }
}
