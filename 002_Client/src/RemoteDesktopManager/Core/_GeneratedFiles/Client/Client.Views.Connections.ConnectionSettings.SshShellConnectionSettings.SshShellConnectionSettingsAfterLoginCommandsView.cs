/*
 * Edits the list of commands run after an SSH shell login, along with an enter-after-command flag
 * and a delay value. The constructor binds the builder widgets, translates them, then fills
 * commandStore from the connection. The add and remove handlers change only the store. Save reads
 * the store back in row order into the connection's terminal settings.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Utils;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public class SshShellConnectionSettingsAfterLoginCommandsView : BaseSshShellConnectionSettingsView
    {
        /// <summary>
        /// Column 0 of commandStore holds the command text; Save and SelectedCommand both read it
        /// by this index.
        /// </summary>
        private const int COMMAND_INDEX = 0;

        [Builder.ObjectAttribute]
        private readonly CheckButton ckbAutomaticEnter;

        [Builder.ObjectAttribute]
        private readonly SpinButton spinDelay;

        [Builder.ObjectAttribute]
        private readonly TreeView treeCommands;

        [Builder.ObjectAttribute]
        private readonly TreeStore commandStore;

        [Builder.ObjectAttribute]
        private readonly Entry txtCommand;

        [Builder.ObjectAttribute]
        private readonly Button butAdd;

        [Builder.ObjectAttribute]
        private readonly Button butRemove;
        
        public SshShellConnectionSettingsAfterLoginCommandsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect must run first because it assigns the readonly [Builder.Object] fields and
        /// connects the handlers; Translate and LoadSettings would otherwise touch null widgets.
        /// </summary>
        private SshShellConnectionSettingsAfterLoginCommandsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            LoadSettings(connection);
        }

        /// <summary>
        /// Yields the text of the selected row, or null when no row is selected; OnCommandSelected
        /// relies on that null to disable Remove.
        /// </summary>
        string SelectedCommand
        {
            get
            {
                if (treeCommands.Selection.GetSelected(out ITreeModel _model, out TreeIter iter))
                {
                    return _model.GetValue(iter, COMMAND_INDEX)?.ToString();
                }

                return null;
            }
        }

        /// <summary>
        /// Walks the store from the first row with IterNext, so the saved order matches the list
        /// order: rows "cd /tmp" then "ls" save as ["cd /tmp", "ls"]. An empty store saves an empty
        /// array rather than null. Nothing here can fail, so it always returns true.
        /// </summary>
        public override bool Save(Connection connection)
        {
            List<string> commands = new List<string>();
            if (commandStore.GetIterFirst(out TreeIter iter))
            {
                do
                {
                    commands.Add(commandStore.GetValue(iter, COMMAND_INDEX)?.ToString());
                } while (commandStore.IterNext(ref iter));
            }

            connection.Terminal.AfterConnectMacros = commands.IsEmpty() ? new string[0] : commands.ToArray();
            connection.Terminal.AfterConnectMacroEnterAfterCommand = ckbAutomaticEnter.Active;
            connection.Terminal.AfterConnectMacroDelay = spinDelay.ValueAsInt;

            return true;
        }
        
        void LoadSettings(Connection connection)
        {
            // Rows are appended in array order, so the list shows the commands in their saved
            // order.
            connection.Terminal.AfterConnectMacros.ForEach(value => commandStore.AppendValues(value));
            ckbAutomaticEnter.Active = connection.Terminal.AfterConnectMacroEnterAfterCommand;
            spinDelay.Value = connection.Terminal.AfterConnectMacroDelay;
        }

        /// <summary>
        /// Only null or empty text is rejected, so a whitespace-only command is still added; the
        /// entry is cleared after a successful add.
        /// </summary>
        private void OnAddCommand(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(txtCommand.Text))
            {
                return;
            }

            commandStore.AppendValues(txtCommand.Text);
            
            txtCommand.Text = string.Empty;
        }

        /// <summary>
        /// Does nothing when no row is selected.
        /// </summary>
        private void OnRemoveCommand(object sender, EventArgs args)
        {
            if (treeCommands.Selection.GetSelected(out ITreeModel _model, out TreeIter iter))
            {
                commandStore.Remove(ref iter);
            }
        }

        /// <summary>
        /// Keeps Add enabled only while the entry has text, matching the check in OnAddCommand.
        /// </summary>
        private void OnCommandTextChange(object sender, EventArgs args)
        {
            butAdd.Sensitive = !string.IsNullOrEmpty(txtCommand.Text);
        }

        private void OnCommandSelected(object sender, EventArgs args)
        {
            butRemove.Sensitive = SelectedCommand != null;
        }
    }
}
