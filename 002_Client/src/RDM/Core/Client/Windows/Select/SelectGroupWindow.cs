/*
 * Lets the user choose a group from a ConnectionTreeView. After construction the caller passes the
 * starting group and the connections to LoadConnectionList. That method first empties the tree. It
 * then adds a group connection for each non-empty name that
 * GroupConnectionTypeManager.GetMultiGroups returns, loads the groups, and adds any name from the
 * shared tempGroups list that the tree lacks. Finally it collapses the tree and selects the
 * starting group. CurrentGroup reads the choice back from the tree, and the current-group button
 * re-selects the group passed in.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.Rpc;

namespace Client.Windows.Select
{
    public class SelectGroupWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butCurrentGroup;
        private readonly ConnectionTreeView treeVault;

        public string CurrentGroup => treeVault.CurrentGroup;

        /// <summary>
        /// Static, so every instance of the dialog shares these names; LoadConnectionList adds a
        /// node for each one that the loaded tree does not already contain.
        /// </summary>
        private static readonly List<string> tempGroups = new List<string>();

        /// <summary>
        /// Remembered so that OnCurrentGroup can return the selection to the starting group.
        /// </summary>
        private string loadedGroup;

        public SelectGroupWindow() : this(BuilderHelper.CreateBuilder())
        {

        }

        private SelectGroupWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);


            // Built in code around the raw builder widget rather than bound as a field; single
            // selection means CurrentGroup refers to at most one row.
            treeVault = new ConnectionTreeView(builder.GetRawOwnedObject("treeVault"))
            {
                UseOptionFilter = false,
                Selection = { Mode = SelectionMode.Single }
            };
            treeVault.OnDoubleClick += OnDoubleClick;
        }

        public void LoadConnectionList(string group, Connection[] connections, bool showSessionGroupOnly = false, bool showCredentialGroupOnly = false, bool showCurrentGroupButton = true)
        {
            treeVault.ShowSessionGroupOnly = showSessionGroupOnly;
            treeVault.ShowCredentialGroupOnly = showCredentialGroupOnly;
            loadedGroup = group;

            // Loading an empty array clears any rows left from an earlier call before the groups
            // are loaded.
            treeVault.LoadConnectionList(new Connection[] {}, true);

            // A copy, so the synthetic group connections added below never touch the caller's
            // array.
            List<Connection> multiGroupcConnections = new List<Connection>(connections);

            // Each group name from this list gets a synthetic group connection, so it appears in
            // the tree even when no passed connection lives in it.
            List<string> groups = GroupConnectionTypeManager.GetMultiGroups(group);
            foreach (string expandGroup in groups)
            {
                if (string.IsNullOrEmpty(expandGroup))
                {
                    continue;
                }

                Connection expandedGroupConnection = ConnectionManager.CreateGroupConnection(expandGroup);

                multiGroupcConnections.Add(expandedGroupConnection);
            }

            treeVault.LoadGroups(multiGroupcConnections.ToArray());

            foreach (var tempGroup in tempGroups)
            {
                // FindItem returns TreeIter.Zero when no row matches, and only then is the
                // temporary group added.
                if (treeVault.FindItem(tempGroup).Equals(TreeIter.Zero))
                {
                    var iter = treeVault.LoadGroup(tempGroup, false);

                    treeVault.ExpandRow(treeVault.Model.GetPath(iter), false);
                }
            }

            // Collapses every row, including those just expanded, before the starting group is
            // selected.
            treeVault.CollapseAll();

            treeVault.SelectGroup(group);
            // Callers can hide the button when returning to the starting group makes no sense.
            butCurrentGroup.Visible = showCurrentGroupButton;
        }

        private void OnDoubleClick(IConnectionSource source)
        {
            butOk.Click();
        }

        private void OnExpandAll(object sender, EventArgs args)
        {
            treeVault.ExpandAll();
        }

        private void OnCollapseAll(object sender, EventArgs args)
        {
            treeVault.CollapseAll();
        }

        private void OnCurrentGroup(object sender, EventArgs args)
        {
            treeVault.SelectGroup(loadedGroup);
        }
    }
}
