using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings
{
	public partial class SshTunnelConnectionSettingsView
	{
#pragma warning disable CS0649 // Set by the builder.
		[Builder.Object] private readonly Label lblPrivateKeyFilename;
#pragma warning restore CS0649

		private static readonly string[] SourceAddresses = { "localhost", "127.0.0.1", "0.0.0.0" };

		private static readonly Daldevel.RemoteDesktopManager.PrivateKeyType[] PrivateKeyTypes =
		{
			Daldevel.RemoteDesktopManager.PrivateKeyType.None,
			Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHKeyFile,
			Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHData,
			Daldevel.RemoteDesktopManager.PrivateKeyType.RepositoryConnection,
			Daldevel.RemoteDesktopManager.PrivateKeyType.DatabaseConnection,
			Daldevel.RemoteDesktopManager.PrivateKeyType.LocalSearch,
			Daldevel.RemoteDesktopManager.PrivateKeyType.SSHAgent
		};

		private static readonly Daldevel.RemoteDesktopManager.ProxyMode[] ProxyModes =
		{
			Daldevel.RemoteDesktopManager.ProxyMode.GlobalProxySettings,
			Daldevel.RemoteDesktopManager.ProxyMode.LinkedProxy,
			Daldevel.RemoteDesktopManager.ProxyMode.CustomProxy
		};

		/// <summary>
		/// Shows the entry's terminal settings in the view.
		/// </summary>
		private void LoadSettings()
		{
			var terminal = connection.Terminal;
			var engine = EngineCurrencyManager.DataSourceEngine;

			// General
			txtHost.Text = terminal.Host ?? string.Empty;
			butPort.Port = terminal.HostPort > 0 ? terminal.HostPort : butPort.DefaultPort;
			txtUsername.Text = terminal.Username ?? string.Empty;
			txtPassword.Password = terminal.Password ?? string.Empty;
			chkAlwaysAskPassword.Active = terminal.AlwaysAskForPassword;
			txtPasswordPromptString.Text = terminal.ExpectedPasswordPrompt ?? string.Empty;
			chkUseSmartcard.Active = terminal.UseSmartcard;
			cbCertificateMethod.PopulateLocalized<SmartCardCertificateMethod>(CertifityMethod);
			txtPIN.Password = terminal.SmartcardPin ?? string.Empty;

			// Port forward
			var portForward = terminal.PortForwards?.FirstOrDefault();
			var forwardMode = portForward?.Mode ?? PortForwardMode.Local;
			cbMode.PopulateLocalized<PortForwardMode>(value => value == forwardMode);

			foreach (string address in SourceAddresses)
			{
				storeSourceAddress.AppendValues(address, address);
			}

			cbSourceAddress.Entry.Text = string.IsNullOrEmpty(portForward?.Source) ? SourceAddresses[0] : portForward.Source;
			butSourcePort.Port = portForward != null && portForward.SourcePort > 0 ? portForward.SourcePort : butSourcePort.DefaultPort;
			txtDestinationHost.Text = portForward?.Destination ?? string.Empty;
			butDestinationPort.Port = portForward != null && portForward.DestinationPort > 0 ? portForward.DestinationPort : butDestinationPort.DefaultPort;

			chkUseDynamicPort.Active = connection.VPN.UseDynamicPort;
			cbForceLocalhost.PopulateLocalized<DefaultBoolean>(ForceLocalhostWithDynamicPort);

			// Private key
			cbPrivateKeyType.PopulateLocalizedFromList(PrivateKeyTypes, PrivateKeyType);

			if (engine != null)
			{
				Array.ForEach(engine.Connections.Where(c => c.ConnectionType == ConnectionType.PrivateKey).OrderBy(c => c.NameFull).ToArray(), AppendPrivateKeyConnectionID);
			}

			PrivateKeyConnectionID = connection.PrivateKeyConnectionID;
			txtPrivateKeyName.Text = connection.PrivateKeySearchString ?? string.Empty;
			txtPrivateKeyFilename.Text = terminal.PrivateKeyFileName ?? string.Empty;
			privateKeyData = terminal.PrivateKeyData ?? string.Empty;
			privateKeyFileName = terminal.PrivateKeyFileName ?? string.Empty;
			txtPrivateKeyData.Buffer.Text = privateKeyData;
			txtPrivateKeyPassPhrase.Password = terminal.PrivateKeyPassPhrase ?? string.Empty;
			chkAlwaysPromptForPassphrase.Active = terminal.PrivateKeyPromptForPassPhrase;

			// Proxy
			cbProxyMode.PopulateLocalizedFromList(ProxyModes, ProxyMode);

			if (engine != null)
			{
				Array.ForEach(engine.Connections.Where(c => c.ConnectionType == ConnectionType.Proxy || c.ConnectionType == ConnectionType.ProxyTunnel).OrderBy(c => c.NameFull).ToArray(), AppendLinkedProxy);
			}

			cbProxyType.PopulateLocalized<TelnetTerminalProxyType>(ProxyType);
			txtProxyHost.Text = terminal.ProxyHost ?? string.Empty;
			butProxyPort.Port = terminal.ProxyHostPort;
			txtProxyUsername.Text = terminal.ProxyUsername ?? string.Empty;
			txtProxyPassword.Password = terminal.ProxyPassword ?? string.Empty;
			chkAlwaysAskPassword2.Active = terminal.ProxyPromptForPassword;
			chkConsiderProxyingLocalHostConnections.Active = terminal.ProxyLocalHostConnections;
			cbProxyDnsLookup.PopulateLocalized<TelnetTerminalDnsLookupType>(ProxyDnsLookup);
			txtProxyTelnetCommand.Text = terminal.ProxyTelnetCommand ?? string.Empty;
			txtProxyExcludedHosts.Text = terminal.ProxyExcludedHosts ?? string.Empty;

			// SSH gateways
			chkUseSSHGateway.Active = terminal.UseSSHGateway;
			Array.ForEach(terminal.SSHGateways ?? new SSHGateway[0], AppendSSHGateway);

			// Logs
			chkEnableLogging.Active = terminal.EnableLogging;
			cbLogPathType.PopulateLocalized<TerminalLogPathType>(LogPathType);
			txtLogPath.Text = terminal.LogPath ?? string.Empty;
			txtLogFilename.Text = terminal.LogFilename ?? string.Empty;
			sbVerbose.Value = terminal.VerboseLevel;

			// Advanced
			cbAlwaysAcceptFingerPrint.PopulateLocalized<DefaultBoolean>(AlwaysAcceptFingerPrint);
			cbInternetProtocol.PopulateLocalized<Daldevel.RemoteDesktopManager.InternetProtocol>(InternetProtocol);
			cbInteractiveAuthenticationInTerminal.PopulateLocalized<DefaultBoolean>(InteractiveAuthentificationInTerminal);
			chkShowLogs.Active = terminal.ShowLogs;
			cbAlgorithmSupportMode.PopulateLocalized<TerminalAlgorithmSupportMode>(AlgorithmSupportMode);
			cbMinimumDiffieHellmanKeySizeMode.PopulateLocalized<TerminalMinimumDiffieHellmanKeySizeMode>(MinimumDiffieHellmanKeySizeMode);
			sbMinimumDiffieHellmanKeySize.Value = terminal.MinimumDiffieHellmanKeySizeValue > 0 ? terminal.MinimumDiffieHellmanKeySizeValue : 1024;
			cbIgnoreSubstituteCharacter.PopulateLocalized<DefaultBoolean>(IgnoreSubstituteCharacter);
			cbDisconnectAction.PopulateLocalized<TerminalDisconnectAction>(DisconnectAction);
			sbReconnectDelay.Value = terminal.ReconnectDelay;
			chkEnableTCPKeepalives.Active = terminal.EnableTCPKeepalives;
			sbKeepaliveInterval.Value = terminal.TCPKeepaliveInterval;
			chkHideWhenConnectionSuccessful.Active = terminal.HideOnConnect;
			chkUseSshAuthenticationAgent.Active = terminal.TryAgent;
			chkAllowSshAuthenticationAgentForwarding.Active = terminal.AllowAgentForwarding;
			chkNoShell.Active = terminal.NoShell;
			chkSkipEnvironmentVariableSetup.Active = terminal.SkipEnvironmentVariableSetup;
			chkEnableGssApiAuthentication.Active = terminal.GssApiAuthentication;
			chkEnableGssApiCredentialDelegation.Active = terminal.GssApiCredentialDelegation;
			cbDisplayErrorMessages.PopulateLocalized<DefaultBoolean>(DisplayErrorMessage);

			OnSetControlStatesPrivateKey(this, EventArgs.Empty);
			OnSetControlStatesLogs(this, EventArgs.Empty);
			OnSetControlStatesSshGateway(this, EventArgs.Empty);
			OnSetControlStatesAdvanced(this, EventArgs.Empty);
			OnSetControlStatesProxy(this, EventArgs.Empty);
		}

		/// <summary>
		/// Shows the fields of the chosen kind of private key, and lets the pass phrase be typed unless it is asked for each time.
		/// </summary>
		private void OnSetControlStatesPrivateKey(object sender, EventArgs args)
		{
			var type = cbPrivateKeyType.GetActiveIter(out TreeIter iter)
				? (Daldevel.RemoteDesktopManager.PrivateKeyType)storePrivateKeyType.GetValue(iter, COMBOBOX_VALUE)
				: Daldevel.RemoteDesktopManager.PrivateKeyType.None;

			bool fromVault = type == Daldevel.RemoteDesktopManager.PrivateKeyType.RepositoryConnection || type == Daldevel.RemoteDesktopManager.PrivateKeyType.DatabaseConnection;
			bool fromFile = type == Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHKeyFile;
			bool fromData = type == Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHData;
			bool bySearch = type == Daldevel.RemoteDesktopManager.PrivateKeyType.LocalSearch;

			SetVisible(sgVault, fromVault);
			cbPrivateKeyConnectionID.Visible = fromVault;
			butBrowsePrivateKeyRepository.Visible = fromVault;
			butEditPersonalPrivateKey.Visible = fromVault;

			lblPrivateKeyName.Visible = bySearch;
			txtPrivateKeyName.Visible = bySearch;

			lblPrivateKeyFilename.Visible = fromFile;
			txtPrivateKeyFilename.Visible = fromFile;
			butPrivateKey.Visible = fromFile || fromData;
			boxPrivateKeyData.Visible = fromData;

			SetVisible(sgPrivateKeyPassphrase, fromFile || fromData);
			chkAlwaysPromptForPassphrase.Visible = fromFile || fromData;
			txtPrivateKeyPassPhrase.Sensitive = !chkAlwaysPromptForPassphrase.Active;
		}

		/// <summary>
		/// Lets the log settings be changed when logging is on, showing the path or the file name that the chosen kind of log name asks for.
		/// </summary>
		private void OnSetControlStatesLogs(object sender, EventArgs args)
		{
			var pathType = cbLogPathType.GetActiveIter(out TreeIter iter)
				? (TerminalLogPathType)storeLogPathType.GetValue(iter, COMBOBOX_VALUE)
				: TerminalLogPathType.AutomaticName;

			cbLogPathType.Sensitive = chkEnableLogging.Active;
			SetVisible(sgLogPath, pathType == TerminalLogPathType.CustomLogPath);
			SetVisible(sgLogFilename, pathType == TerminalLogPathType.CustomFileName);
			txtLogPath.Sensitive = chkEnableLogging.Active;
			txtLogFilename.Sensitive = chkEnableLogging.Active;
		}

		/// <summary>
		/// Shows the linked proxy or the custom proxy fields, after the proxy mode chosen.
		/// </summary>
		private void OnSetControlStatesProxy(object sender, EventArgs args)
		{
			var mode = cbProxyMode.GetActiveIter(out TreeIter iter)
				? (Daldevel.RemoteDesktopManager.ProxyMode)storeProxyMode.GetValue(iter, COMBOBOX_VALUE)
				: Daldevel.RemoteDesktopManager.ProxyMode.GlobalProxySettings;

			SetVisible(sgLinkedProxy, mode == Daldevel.RemoteDesktopManager.ProxyMode.LinkedProxy);
			boxProxyCustom.Visible = mode == Daldevel.RemoteDesktopManager.ProxyMode.CustomProxy;
			txtProxyPassword.Sensitive = !chkAlwaysAskPassword2.Active;
		}

		private static void SetVisible(SizeGroup group, bool visible)
		{
			foreach (Widget widget in group.Widgets)
			{
				widget.Visible = visible;
			}
		}
	}
}
