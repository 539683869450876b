/*
 * Edits the SSH algorithm preferences of a terminal connection (cipher, host key, key exchange and
 * MAC) in a TerminalAlgorithmSupportView. Loading starts from a default SshAlgorithms and applies
 * each of the four stored strings to it in turn through
 * DaldevelTerminalManager.SshAlgorithmUpdate, then pushes the result into the panel. Saving reads
 * the panel back and converts each list to a string with SshAlgorithmString, passing the matching
 * list from a fresh default beside it. Loading and saving each come in two forms: one works on a
 * Connection, the other on four loose strings.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;

namespace Client.Windows.Select
{
    public class TerminalAlgorithmSupportSettingsWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Box boxTerminalAlgorithmSupportPanel;

        /// <summary>
        /// Created in code and placed in boxTerminalAlgorithmSupportPanel; every load and save goes
        /// through it.
        /// </summary>
        TerminalAlgorithmSupportView TerminalAlgorithmSupportPanel;

        public TerminalAlgorithmSupportSettingsWindow() : this(BuilderHelper.CreateBuilder())
        {

        }

        private TerminalAlgorithmSupportSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            TerminalAlgorithmSupportPanel = new TerminalAlgorithmSupportView();
            boxTerminalAlgorithmSupportPanel.Add(TerminalAlgorithmSupportPanel);
        }

        private void OnResetDefault(object sender, EventArgs e)
        {
            // Only the panel is reset; no connection changes until a save method is called.
            TerminalAlgorithmSupportPanel.LoadSshAlgorithms(new SshAlgorithms());
        }

        public void LoadConnectionInControls(Connection connectionToLoad)
        {
            // One default object receives all four updates in turn, so each string changes the
            // same instance before the panel is loaded.
            var sshAlgorithm = new SshAlgorithms();


            // Requires connectionToLoad and its Terminal to be non-null, since both are
            // dereferenced here.
            DaldevelTerminalManager.SshAlgorithmUpdate(connectionToLoad.Terminal.SshAlgorithmCipherList, sshAlgorithm);
            DaldevelTerminalManager.SshAlgorithmUpdate(connectionToLoad.Terminal.SshAlgorithmHostKeyList, sshAlgorithm);
            DaldevelTerminalManager.SshAlgorithmUpdate(connectionToLoad.Terminal.SshAlgorithmKexList, sshAlgorithm);
            DaldevelTerminalManager.SshAlgorithmUpdate(connectionToLoad.Terminal.SshAlgorithmMacList, sshAlgorithm);

            TerminalAlgorithmSupportPanel.LoadSshAlgorithms(sshAlgorithm);
        }

        /// <summary>
        /// Takes its strings in the same order that the tuple overload of
        /// SaveConnectionFromControls returns them, so the values can round-trip without a
        /// Connection.
        /// </summary>
        public void LoadConnectionInControls(string cipher, string hostKey, string kex, string mac)
        {
            var sshAlgorithm = new SshAlgorithms();


            DaldevelTerminalManager.SshAlgorithmUpdate(cipher, sshAlgorithm);
            DaldevelTerminalManager.SshAlgorithmUpdate(hostKey, sshAlgorithm);
            DaldevelTerminalManager.SshAlgorithmUpdate(kex, sshAlgorithm);
            DaldevelTerminalManager.SshAlgorithmUpdate(mac, sshAlgorithm);

            TerminalAlgorithmSupportPanel.LoadSshAlgorithms(sshAlgorithm);
        }

        public void SaveConnectionFromControls(Connection connection)
        {
            // A fresh default instance supplies the baseline list passed with each edited list.
            var basicSshAlgorithm = new SshAlgorithms();
            var newSshAlgorithms = TerminalAlgorithmSupportPanel.SaveSshAlgorithms();


            connection.Terminal.SshAlgorithmCipherList = DaldevelTerminalManager.SshAlgorithmString(newSshAlgorithms.GetCipherList(), basicSshAlgorithm.GetCipherList());
            connection.Terminal.SshAlgorithmHostKeyList = DaldevelTerminalManager.SshAlgorithmString(newSshAlgorithms.GetHostKeyList(), basicSshAlgorithm.GetHostKeyList());
            connection.Terminal.SshAlgorithmKexList = DaldevelTerminalManager.SshAlgorithmString(newSshAlgorithms.GetKexList(), basicSshAlgorithm.GetKexList());
            connection.Terminal.SshAlgorithmMacList = DaldevelTerminalManager.SshAlgorithmString(newSshAlgorithms.GetMacList(), basicSshAlgorithm.GetMacList());
        }

        /// <summary>
        /// Returns the strings in the order cipher, host key, key exchange, MAC, which matches the
        /// parameters of the string overload of LoadConnectionInControls.
        /// </summary>
        public (string, string, string, string) SaveConnectionFromControls()
        {
            var basicSshAlgorithm = new SshAlgorithms();
            var newSshAlgorithms = TerminalAlgorithmSupportPanel.SaveSshAlgorithms();

            var cipher = DaldevelTerminalManager.SshAlgorithmString(newSshAlgorithms.GetCipherList(), basicSshAlgorithm.GetCipherList());
            var hostKey = DaldevelTerminalManager.SshAlgorithmString(newSshAlgorithms.GetHostKeyList(), basicSshAlgorithm.GetHostKeyList());
            var kex = DaldevelTerminalManager.SshAlgorithmString(newSshAlgorithms.GetKexList(), basicSshAlgorithm.GetKexList());
            var mac = DaldevelTerminalManager.SshAlgorithmString(newSshAlgorithms.GetMacList(), basicSshAlgorithm.GetMacList());

            return (cipher, hostKey, kex, mac);
        }
    }
}
