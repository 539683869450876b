/*
 * Keeps per-type counts of the entries held by a ConnectionEngine and, on request, a tally of
 * variable-like tokens found in their serialized form. The constructor subscribes to the engine's
 * internal connection list, so any Dirty event sets a flag. SetCounts recounts only when that flag
 * is set, so repeated calls between changes do no work. EntryCount and VirtualGroupCount are
 * computed on every read, while Variables is filled only when GenerateExtendedStats is called.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class ConnectionEngineStats
    {
        bool isDirty;
        internal ConnectionEngineStats(ConnectionEngine engine)
        {
            Engine = engine;

            engine.InternalConnectionList.Dirty += InternalConnectionList_Dirty;
        }

        public int CertificateCount { get; private set; }
        public int ContactCount { get; private set; }
        public int CredentialCount { get; private set; }
        public int DataEntryCount { get; private set; }
        public int DocumentCount { get; private set; }
        /// <summary>
        /// Sums the entry kinds but leaves out GroupCount, ItemCount, CertificateCount, VPNCount
        /// and SynchronizerCount, because certificates are already inside DocumentCount and VPN and
        /// synchronizer entries inside SessionCount; for example, 3 sessions, 2 credentials and 1
        /// document give 6.
        /// </summary>
        public int EntryCount { get { return SessionCount + DataEntryCount + CredentialCount + SubConnectionCount + DocumentCount + ContactCount + SessionScriptToolCount; } }
        public int GroupCount { get; private set; }
        public int ItemCount { get; private set; }
        public int SessionCount { get; private set; }
        public int SessionScriptToolCount { get; private set; }
        public int SubConnectionCount { get; private set; }
        public int SynchronizerCount { get; private set; }
        public Items[] Variables { get; private set; }

        /// <summary>
        /// Counts group names used by non-group entries that no real group entry carries. Each
        /// Group is split on ';', so "A;B" yields "A" and "B", and each piece is expanded by
        /// Connection.SplitGroup. Duplicates are dropped and real group names removed before
        /// counting, and the whole cache is rescanned on every read.
        /// </summary>
        public int VirtualGroupCount
        {
            get
            {
                var allGroups = Engine.Groups;
                var connections = Engine.ConnectionsCache.Except(allGroups).ToArray();

                var allGroupsName = allGroups.Select(c => c.Group).ToArray();
                var connectionGroups = connections.Select(c => c.Group.Split(';')).SelectMany(g => g).Select(Connection.SplitGroup).SelectMany(g => g).Distinct().ToList();
                return connectionGroups.Except(allGroupsName).Count();
            }
        }
        public int VPNCount { get; private set; }
        internal ConnectionEngine Engine { get; private set; }

        /// <summary>
        /// Serializes all connections to one string and counts tokens of letters, digits or
        /// underscores wrapped in % or $. For example, "$HOST$" twice and "%USER%" once give
        /// [$HOST$ 2, %USER% 1], ordered by count descending, then by name. Any exception sets
        /// Variables to null rather than keeping an older result.
        /// </summary>
        public void GenerateExtendedStats()
        {
            try
            {
                var entries = SerializationManager.SaveObjectToString(Engine.Connections);

                Regex r = new Regex(@"[%\$][a-zA-Z0-9_]+[%\$]");

                var matches = r.Matches(entries);

                var parseResult = matches.Cast<Match>().Select(m => m.Value).ToList();

                Variables = parseResult.GroupBy(t => t).Select(g => new Items { Name = g.Key, Count = g.Count() }).OrderByDescending(t => t.Count).ThenBy(t => t.Name).ToArray();
            }
            catch
            {
                Variables = null;
            }
        }

        internal void SetCounts()
        {
            // Does nothing until the list raises Dirty; isDirty starts false, so all counts read
            // zero before the first Dirty event.
            if (!isDirty)
            {
                return;
            }

            // Cleared before counting, so a Dirty raised while the loop runs marks the counts for
            // another pass.
            isDirty = false;

            SessionCount = 0;
            GroupCount = 0;
            CredentialCount = 0;
            DataEntryCount = 0;
            DocumentCount = 0;
            CertificateCount = 0;
            ContactCount = 0;
            SessionScriptToolCount = 0;
            SubConnectionCount = 0;
            ItemCount = 0;
            SynchronizerCount = 0;
            VPNCount = 0;

            try
            {
                // Iterates a ToArray snapshot. An exception inside is logged and ends the loop,
                // leaving the counts from the entries seen so far.
                foreach (var c in Engine.InternalConnectionList.ToArray())
                {
                    if (c == null)
                    {
                        continue;
                    }

                    // Child counts are added before the PleaseSelect skip, so children of such
                    // entries are still counted.
                    SubConnectionCount += c.ChildrenCount;

                    if (c.ConnectionType == ConnectionType.PleaseSelect)
                    {
                        continue;
                    }

                    if (!c.SharedTemplate)
                    {
                        ItemCount++;
                    }

                    // The first matching category wins, so each entry lands in at most one of
                    // these counters. ItemCount above is counted separately and includes groups.
                    if (ConnectionDefinitionManager.IsGroupType(c, true))
                    {
                        GroupCount++;
                    }
                    else if (ConnectionDefinitionManager.IsCredentialType(c, true))
                    {
                        CredentialCount++;
                    }
                    else if (ConnectionDefinitionManager.IsDataEntryType(c, true))
                    {
                        DataEntryCount++;
                    }
                    else if (ConnectionDefinitionManager.IsSessionType(c, true))
                    {
                        if (c.ConnectionType == ConnectionType.VPN)
                        {
                            VPNCount++;
                        }
                        else if (c.ConnectionType == ConnectionType.Synchronizer)
                        {
                            SynchronizerCount++;
                        }

                        SessionCount++;
                    }
                    else if (ConnectionDefinitionManager.IsSessionScriptToolType(c, true))
                    {
                        SessionScriptToolCount++;
                    }
                    else if (ConnectionDefinitionManager.IsDocumentType(c, true))
                    {
                        if (c.Document.DocumentType == DocumentConnectionType.Certificate)
                        {
                            CertificateCount++;
                        }
                        DocumentCount++;
                    }
                    else if (ConnectionDefinitionManager.IsContactType(c, true))
                    {
                        ContactCount++;
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }
        }

        void InternalConnectionList_Dirty()
        {
            isDirty = true;
        }

        public class Items
        {
            public int Count { get; set; }
            public string Name { get; set; }
        }
    }
}
