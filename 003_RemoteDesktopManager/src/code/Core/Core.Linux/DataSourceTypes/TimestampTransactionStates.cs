/*
 * Holds transaction states stamped with the local creation time. Each one starts with a fresh
 * system state and an empty vault dictionary, so lookups on Vaults work before any data arrives.
 */
using Daldevel.Hub.Clients;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    using Hub = global::Daldevel.Hub;

    public class TimestampTransactionStates : TransactionStates
    {
        public TimestampTransactionStates()
        {
            this.UpdatedOn = DateTime.Now;
            this.System = new Hub.Clients.HubTransactionState();
            this.Vaults = new Dictionary<string, VaultTransactionState>();
        }

        public DateTime UpdatedOn { get; set; }
    }
}
