/*
 * Base class for the credential resolvers. Subclasses override Execute to fill UserName, Domain,
 * Password and the other result properties, and call the base Execute to record an analytics
 * event. They report through HasPromptForCredentials whether resolving would prompt. The resolve
 * mode controls interaction: the subclasses check Disabled themselves, the shown subclasses allow
 * pickers only in DisplayResultOnFailure, and TerminateSessionOnFailure silences the message
 * helpers here. InjectDynamicValue lets a subclass preset its selection from the owner's per-tab
 * dynamic value, which it reads through GetCredentialDynamicValue.
 */
using Daldevel.RemoteDesktopManager.CredentialRepository.Enums;
using Daldevel.RemoteDesktopManager.Log;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Linq;
using System.Security;
using Daldevel.RemoteDesktopManager.UITasks;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialResolver
	{
		/// <summary>
		/// Under TerminateSessionOnFailure no dialog is shown; ShowMessage and ShowWarningMessage
		/// follow the same rule.
		/// </summary>
		protected void ShowErrorMessage(String message)
		{
			if (this.CredentialResolveMode == Daldevel.RemoteDesktopManager.CredentialResolveMode.TerminateSessionOnFailure)
			{
				return;
			}

			Kernel.UIService.ShowErrorMessage(message, false);
		}

		protected void ShowMessage(String message)
		{
			if (this.CredentialResolveMode == Daldevel.RemoteDesktopManager.CredentialResolveMode.TerminateSessionOnFailure)
			{
				return;
			}

			Kernel.UIService.ShowMessage(message);
		}

		protected void ShowWarningMessage(String message)
		{
			if (this.CredentialResolveMode == Daldevel.RemoteDesktopManager.CredentialResolveMode.TerminateSessionOnFailure)
			{
				return;
			}

			Kernel.UIService.ShowWarningMessage(message, false);
		}

		/// <summary>
		/// Returns true; the subclasses shown call it only for the analytics side effect and ignore
		/// the result.
		/// </summary>
		public virtual bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			Kernel.AnalyticsService.AddCredentialConnectionEvent(credConnection);
			return true;
		}

		public virtual bool HasPromptForCredentials(Connection connection)
		{
			return false;
		}

		/// <summary>
		/// The three permission flags start as true.
		/// </summary>
		public CredentialResolver(CredentialsConnection credentialsConnection, Daldevel.RemoteDesktopManager.CredentialResolveMode credentialResolveMode = Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
		{
			this.credentialsConnection = credentialsConnection;
			this.CredentialResolveMode = credentialResolveMode;
			this.CanUseInsecure = true;
			this.CanViewPassword = true;
			this.CanUsePassword = true;
		}

		/// <summary>
		/// Succeeds only when the data entry has the User type. User name, domain and password come
		/// from the entry; email and UPN come from the connection's meta information.
		/// </summary>
		protected bool ResolveDataEntry(Connection defaultCredentials)
		{
			if (!defaultCredentials.DataEntry.HasType(DataEntryConnectionType.User))
			{
				return false;
			}

			this.UserName = defaultCredentials.DataEntry.UserName;
			this.Domain = defaultCredentials.DataEntry.Domain;
			this.Password = defaultCredentials.DataEntry.Password;
			this.AssociatedEmail = defaultCredentials.MetaInformation.AssociatedEmail;
			this.UPN = defaultCredentials.MetaInformation.UPN;
			return true;
		}

		/// <summary>
		/// The password is stored only as a SecureString, and the Password property converts to and
		/// from it on every get and set.
		/// </summary>
		private System.Security.SecureString password;

		public Daldevel.RemoteDesktopManager.CredentialResolveMode CredentialResolveMode { get; set; }
		public CredentialsConnection credentialsConnection { get; protected set; }
		public string UserName { get; protected set; }
		public string Domain { get; protected set; }

		public string Password
		{
            get { return Daldevel.Utils.StringUtils.FromSecureString(this.password); }
            protected set { this.password = Daldevel.Utils.StringUtils.ToSecureString(value); }
        }

		/// <summary>
		/// Copies the resolved fields into an add-on CredentialInfo, converting Password back from
		/// the secure string.
		/// </summary>
		public global::RemoteDesktopManager.AddOn.CredentialInfo ToCredentialInfo()
		{
			global::RemoteDesktopManager.AddOn.CredentialInfo credentialInfo = new global::RemoteDesktopManager.AddOn.CredentialInfo();
			credentialInfo.UserName = this.UserName;
			credentialInfo.Password = this.Password;
			credentialInfo.Domain = this.Domain;
			credentialInfo.Description = this.Description;
			return credentialInfo;
		}

		public string AssociatedEmail { get; protected set; }
		public string UPN { get; protected set; }
		public DataPrivateKey DataPrivateKey { get; set; }
		public OTPInfo OTPInfo { get; set; }
		public string Description { get; protected set; }

		//Use this to prevent users from using/seeing their credentials to multiple tabs
		public bool CanUseInsecure { get; set; }
		public bool CanViewPassword { get; set; }
		public bool CanUsePassword { get; set; }

		/// <summary>
		/// Does nothing by default; resolvers that support dynamic values override it.
		/// </summary>
		public virtual void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
		{
		}

		/// <summary>
		/// Picks the dynamic value that belongs to the tab being resolved; for example VpnTab reads
		/// owner.VPN.CredentialDynamicValue. A null owner, or a destination not listed such as
		/// ToolsTab, gives an empty string.
		/// </summary>
		protected static String GetCredentialDynamicValue(Connection owner, CredentialRepositoryDestination destination)
		{
			if (owner == null)
			{
				return String.Empty;
			}

			String input;
			switch (destination)
			{
				case CredentialRepositoryDestination.Default:
					input = owner.CredentialDynamicValue;
					break;
				case CredentialRepositoryDestination.VpnTab:
					input = owner.VPN.CredentialDynamicValue;
					break;
				case CredentialRepositoryDestination.DataEntryTab:
					input = owner.DataEntry.CredentialDynamicValue;
					break;
				case CredentialRepositoryDestination.GatewayTab:
					input = owner.RDP.GatewayCredentialDynamicValue;
					break;
				default:
					input = String.Empty;
					break;
			}

			return input;
		}
	}
}
