/*
 * In-memory caches keyed by Guid, plus two exception types that carry the attachment or connection
 * that failed decryption. HubCache maps a data source to one value, HubVaultCache adds a
 * repository level, and HubConnectionCache adds a connection level below that. Each Get throws
 * unless the matching Contains is true, so callers test first. Set overwrites any existing value.
 */
using Daldevel.Json;
using Daldevel.RemoteDesktopManager.Managers.Helpers.Hub;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Utils.Hub;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.Hub
{
    public class HubAttachmentDecryptionException : Daldevel.Hub.Clients.ApiException
    {
        /// <summary>
        /// The status code is 487 and the other base arguments are empty or null. The decryption
        /// text is kept in the hiding Message property.
        /// </summary>
        public HubAttachmentDecryptionException(AttachmentItem attachmentItem, string message) : base(string.Empty, 487, string.Empty, null, null)
        {
            AttachmentItem = attachmentItem;
            Message = message;
        }

        public AttachmentItem AttachmentItem { get; set; }
        /// <summary>
        /// The new modifier hides the base Message, so code holding this object as ApiException or
        /// Exception reads the base value, not this one.
        /// </summary>
        public new string Message { get; set; }
    }

    public class HubConnectionDecryptionException : Daldevel.Hub.Clients.ApiException
    {
        public HubConnectionDecryptionException(Connection connection, string message) : base(string.Empty, 487, string.Empty, null, null)
        {
            Connection = connection;
            Message = message;
        }

        public Connection Connection { get; set; }
        public new string Message { get; set; }
    }

    public static class ApiExceptionExtensions
    {
        /// <summary>
        /// Only a status code of exactly 404 counts as not found.
        /// </summary>
        public static bool IsNotFound(this Daldevel.Hub.Clients.ApiException ex)
        {
            return ex.StatusCode == 404;
        }
    }

    public class HubCache<T>
    {
        public void Set(Guid dataSourceId, T item)
        {
            items[dataSourceId] = item;
        }

        public void Remove(Guid dataSourceId)
        {
            // Removing an absent key does nothing.
            items.Remove(dataSourceId);
        }

        public bool Contains(Guid dataSourceId)
        {
            return items.ContainsKey(dataSourceId);
        }

        /// <summary>
        /// A missing key gives ArgumentOutOfRangeException naming the parameter, instead of the
        /// dictionary's KeyNotFoundException.
        /// </summary>
        public T Get(Guid dataSourceId)
        {
            if (!Contains(dataSourceId))
            {
                throw new ArgumentOutOfRangeException(nameof(dataSourceId), "Call contains before get.");
            }

            return items[dataSourceId];
        }

        private readonly Dictionary<Guid, T> items = new Dictionary<Guid, T>();
    }

    public class HubVaultCache<T>
    {
        public void Set(Guid dataSourceId, Guid repositoryId, T item)
        {
            // The inner dictionary is created on the first Set for a data source.
            if (!items.ContainsKey(dataSourceId))
            {
                items.Add(dataSourceId, new Dictionary<Guid, T>());
            }

            items[dataSourceId][repositoryId] = item;
        }

        /// <summary>
        /// Clear drops every repository entry under one data source at once.
        /// </summary>
        public void Clear(Guid dataSourceId)
        {
            items.Remove(dataSourceId);
        }

        public void Remove(Guid dataSourceId, Guid repositoryId)
        {
            // An unknown pair is ignored. Removing the last repository leaves an empty inner
            // dictionary behind, which Contains still handles.
            if (!Contains(dataSourceId, repositoryId))
            {
                return;
            }

            items[dataSourceId].Remove(repositoryId);
        }

        public bool Contains(Guid dataSourceId, Guid repositoryId)
        {
            // Short-circuit evaluation keeps the inner lookup from running when the data source is
            // missing.
            return items.ContainsKey(dataSourceId) && items[dataSourceId].ContainsKey(repositoryId);
        }

        public T Get(Guid dataSourceId, Guid repositoryId)
        {
            if (!Contains(dataSourceId, repositoryId))
            {
                throw new ArgumentOutOfRangeException(nameof(repositoryId), "Call contains before get.");
            }

            return items[dataSourceId][repositoryId];
        }

        private readonly Dictionary<Guid, Dictionary<Guid, T>> items = new Dictionary<Guid, Dictionary<Guid, T>>();
    }

    public class HubConnectionCache<T>
    {
        /// <summary>
        /// Both intermediate levels are created on demand, so Set works on a fresh cache. For
        /// example, Set(d, r, c, x) on an empty cache adds d, then r under d, then stores x under
        /// c.
        /// </summary>
        public void Set(Guid dataSourceId, Guid repositoryId, Guid connectionId, T item)
        {
            if (!items.ContainsKey(dataSourceId))
            {
                items.Add(dataSourceId, new Dictionary<Guid, Dictionary<Guid, T>>());
            }

            if (!items[dataSourceId].ContainsKey(repositoryId))
            {
                items[dataSourceId].Add(repositoryId, new Dictionary<Guid, T>());
            }

            items[dataSourceId][repositoryId][connectionId] = item;
        }

        /// <summary>
        /// There is no per-connection removal. Clear removes all repositories and connections under
        /// a data source.
        /// </summary>
        public void Clear(Guid dataSourceId)
        {
            items.Remove(dataSourceId);
        }

        public bool Contains(Guid dataSourceId, Guid repositoryId, Guid connectionId)
        {
            return items.ContainsKey(dataSourceId) && items[dataSourceId].ContainsKey(repositoryId) && items[dataSourceId][repositoryId].ContainsKey(connectionId);
        }

        public T Get(Guid dataSourceId, Guid repositoryId, Guid connectionId)
        {
            if (!Contains(dataSourceId, repositoryId, connectionId))
            {
                throw new ArgumentOutOfRangeException(nameof(connectionId), "Call contains before get.");
            }

            return items[dataSourceId][repositoryId][connectionId];
        }

        private readonly Dictionary<Guid, Dictionary<Guid, Dictionary<Guid, T>>> items = new Dictionary<Guid, Dictionary<Guid, Dictionary<Guid, T>>>();
    }

}
