/*
 * Modal dialog that shows a security group's ID, name and description and writes the edited name
 * and description back onto the GroupInfoEntity when OK passes validation. The ID text box also
 * feeds validation, which parses it back into a Guid for the duplicate-name check.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Management
{
    public class SecurityGroupInfoWindow : BaseModalDialog
    {
        #region Fields

        [Builder.Object] private readonly Entry txtID;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly TextView txtDescription;

		private readonly GroupInfoEntity groupInfo;
		private readonly ISecurityManager manager;

		#endregion

		#region Constructors

		public SecurityGroupInfoWindow(ISecurityManager manager, GroupInfoEntity groupInfo) : this(manager, groupInfo, BuilderHelper.CreateBuilder())
        {		
        }

		private SecurityGroupInfoWindow(ISecurityManager manager, GroupInfoEntity groupInfo, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.groupInfo = groupInfo;
			this.manager = manager;

            LoadGroupInfoSettings();
        }

        #endregion

        #region Methods

        private void LoadGroupInfoSettings()
        {
			// The ID is shown in upper case; ValidateData parses this same text back with new
			// Guid, which accepts either case.
			txtID.Text = groupInfo.ID.ToString().ToUpperInvariant();
			txtName.Text = groupInfo.Name;
			txtDescription.Buffer.Text = groupInfo.Description;
        }

        private bool ValidateData()
        {
            // The empty-name check runs first, so the duplicate lookup only ever sees a non-empty
            // name.
            if (string.IsNullOrEmpty(txtName.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheGroupNameIsRequired);
                return false;
            }

            // Passes the typed name, this group's ID and the manager to the duplicate check.
            if (GroupInfoManager.DuplicateExists(txtName.Text, new Guid(txtID.Text), manager))
            {
                UIManager.ShowValidationMessage(MsgResources.TheGroupAlreadyExists);
                return false;
            }

			return true;
        }

        #endregion

        #region Events

		/// <summary>
		/// The entity is only written after validation passes; a failed check shows a message and
		/// keeps the dialog open.
		/// </summary>
		private void OnOk(object sender, EventArgs args)
        {
            if(!ValidateData())
            {
                return;
            }
        
			groupInfo.Name = txtName.Text;
			// The description keeps at most its first 200 characters; a 250-character text is cut
			// to characters 0 through 199. The name gets no length limit.
			groupInfo.Description =  txtDescription.Buffer.Text.Length <= 200 ? txtDescription.Buffer.Text : txtDescription.Buffer.Text.Substring(0, 200);

			Respond(ResponseType.Ok);
        }

        #endregion
    }
}
