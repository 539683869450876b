using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The entries of a connection engine, sorted by group and name, with the group entries by group path and the
    /// entries by ID kept until the list changes.
    /// </summary>
    public class InternalConnectionList
    {
        #region Members
        private readonly List<Connection> connections = new List<Connection>();
        private readonly object syncRoot = new object();
        private Dictionary<string, Connection> groupsCached;
        private Dictionary<Guid, Connection> parentsCached;
        private bool sorted = true;
        #endregion

        #region Events
        public event Action Dirty;
        #endregion

        #region Properties
        /// <summary>
        /// The group entries by group path, case-insensitive.
        /// </summary>
        public Dictionary<string, Connection> GroupsCached
        {
            get
            {
                lock (this.syncRoot)
                {
                    if (this.groupsCached == null)
                    {
                        this.groupsCached = new Dictionary<string, Connection>(StringComparer.OrdinalIgnoreCase);
                        foreach (var group in this.connections.Where(c => c.ConnectionType == ConnectionType.Group && !string.IsNullOrEmpty(c.Group)))
                        {
                            this.groupsCached[group.GroupMain] = group;
                        }
                    }

                    return this.groupsCached;
                }
            }
        }

        /// <summary>
        /// A copy of the entries.
        /// </summary>
        public Connection[] List
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.connections.ToArray();
                }
            }
        }

        /// <summary>
        /// The entries that have sub-entries, by ID.
        /// </summary>
        public Dictionary<Guid, Connection> ParentsCached
        {
            get
            {
                lock (this.syncRoot)
                {
                    if (this.parentsCached == null)
                    {
                        this.parentsCached = new Dictionary<Guid, Connection>();
                        foreach (var parent in this.connections.Where(c => c.HasChildren))
                        {
                            this.parentsCached[parent.ID] = parent;
                        }
                    }

                    return this.parentsCached;
                }
            }
        }
        #endregion

        #region Methods
        public void Add(Connection connection)
        {
            lock (this.syncRoot)
            {
                this.connections.Add(connection);
            }

            this.MarkAsDirty();
        }

        public void Clear(bool dispose)
        {
            lock (this.syncRoot)
            {
                if (dispose)
                {
                    this.connections.ForEach(c => c.Dispose());
                }

                this.connections.Clear();
            }

            this.MarkAsDirty();
        }

        public void MarkAsDirty()
        {
            lock (this.syncRoot)
            {
                this.groupsCached = null;
                this.parentsCached = null;
                this.sorted = false;
            }

            this.Dirty?.Invoke();
        }

        public bool Remove(Connection connection)
        {
            bool removed;
            lock (this.syncRoot)
            {
                removed = this.connections.RemoveAll(c => c.ID == connection.ID) > 0;
            }

            if (removed)
            {
                this.MarkAsDirty();
            }

            return removed;
        }

        /// <summary>
        /// Sorts the entries by group then name, unless they are sorted already and <paramref name="force"/> is false.
        /// </summary>
        public void Sort(bool force)
        {
            lock (this.syncRoot)
            {
                if (this.sorted && !force)
                {
                    return;
                }

                this.connections.Sort(ConnectionComparison);
                this.sorted = true;
            }
        }

        public Connection[] ToArray()
        {
            return this.List;
        }

        private static int ConnectionComparison(Connection x, Connection y)
        {
            var result = string.Compare(x.Group ?? string.Empty, y.Group ?? string.Empty, StringComparison.CurrentCultureIgnoreCase);
            return result != 0 ? result : string.Compare(x.Name ?? string.Empty, y.Name ?? string.Empty, StringComparison.CurrentCultureIgnoreCase);
        }
        #endregion
    }
}
