/*
 * Keeps track of which SignalR group each connection ID is in. It holds a concurrent map from
 * group key to a record with the set of connection IDs, and mirrors every change into the hub's
 * IGroupManager. Adding a client first takes it out of any group whose set already holds it, so
 * the client is moved rather than joined to a second group. Removing a client drops the group
 * record once its set becomes empty. Each public lookup or change ends by calling a virtual hook
 * that subclasses can override, and every lookup by client ID scans all groups in turn.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

namespace syriRia.eTerminalService.Services.SignalR
{
    public abstract class SignalRClientManagerBase : ISignalRServiceInternalUseOnly
    {
        /// <summary>
        /// Per-group record kept in mGroups, holding the group key, a timestamp and the connection
        /// IDs currently in the group.
        /// </summary>
        public class SignalRGroupData
        {
            public SignalRGroupData(string groupKey)
            {
                // Set to local time when the record is created; LastSync is not changed anywhere
                // else in this class.
                LastSync = DateTime.Now;
                GroupKey = groupKey;
                // HashSet is not thread-safe even though the dictionary is concurrent, so adding
                // and removing a client lock it.
                Clients = new HashSet<string>();
            }

            public string GroupKey { get; private set; }
            public DateTime LastSync { get; set; }
            public HashSet<string> Clients { get; set; }
        }

        /// <summary>
        /// Group key to record; an entry exists only while at least one client was added and not
        /// all were removed since.
        /// </summary>
        private ConcurrentDictionary<string, SignalRGroupData> mGroups = new ConcurrentDictionary<string, SignalRGroupData>();

        
        public bool HasActiveGroup(string groupKey)
        {
            return mGroups.ContainsKey(groupKey);
        }

        public int GetActiveClients(string groupKey)
        {
            if (mGroups.ContainsKey(groupKey))
            {
                return mGroups[groupKey].Clients.Count;
            }
            return 0;
        }

        public async Task AddOrUpdateClientAsync(IGroupManager manager, string groupKey, string clientID)
        {
            // Linear scan for the first group whose set contains the connection; null when the
            // client is new.
            string oldGroupName = mGroups.Where(x => x.Value.Clients.Contains(clientID)).Select(x => x.Key).FirstOrDefault();            
            if (!string.IsNullOrEmpty(oldGroupName))
            {
                HashSet<string> oldClients = mGroups[oldGroupName].Clients;
                lock (oldClients) { oldClients.Remove(clientID); }
                await manager.RemoveFromGroupAsync(clientID, oldGroupName);
            }
            // If another call adds the same key between the check and TryAdd, TryAdd returns false
            // and the next line reads that call's record, so the client still lands in the shared
            // set.
            if (!mGroups.ContainsKey(groupKey)) mGroups.TryAdd(groupKey, new SignalRGroupData( groupKey ));
            HashSet<string> clients = mGroups[groupKey].Clients;
            lock (clients) { clients.Add(clientID); }
            await manager.AddToGroupAsync(clientID, groupKey, CancellationToken.None);
            // The hook runs after the hub group manager has accepted the connection.
            On_AddClient(groupKey, clientID, mGroups[groupKey]);
        }
        public virtual void On_AddClient(string envIDWithRoomToken, string clientID, SignalRGroupData group) { }

        public bool ClientExists(string clientID, out string envIDWithRoomToken)
        {
            envIDWithRoomToken = mGroups.Where(x => x.Value.Clients.Contains(clientID)).Select(x => x.Key).FirstOrDefault();
            SignalRGroupData grpData = !string.IsNullOrEmpty(envIDWithRoomToken) ? mGroups.GetValueOrDefault(envIDWithRoomToken) : null;
            On_ClientExists(envIDWithRoomToken, clientID, grpData);
            bool retVal = !string.IsNullOrEmpty(envIDWithRoomToken);
            return retVal;
        }
        public virtual void On_ClientExists(string envIDWithRoomToken, string clientID, SignalRGroupData group) { }

        public async Task RemoveClientAsync(IGroupManager manager, string clientID, Exception disconnectException)
        {
            var groupKey = mGroups.Where(x => x.Value.Clients.Contains(clientID)).Select(x => x.Key).FirstOrDefault();
            SignalRGroupData grpData = !string.IsNullOrEmpty(groupKey) ?  mGroups.GetValueOrDefault(groupKey) : null;
            if (!string.IsNullOrEmpty(groupKey) && grpData != null)
            {                
                lock (grpData.Clients) { grpData.Clients.Remove(clientID); }
                await manager.RemoveFromGroupAsync(clientID, groupKey);
                // An emptied group is dropped through the Utility Remove extension, so
                // HasActiveGroup reports false afterwards.
                if (grpData.Clients.Count == 0)
                {
                    mGroups.Remove(groupKey);
                }
            }
            // Also called when the client was in no group, with a null key and a null group.
            On_RemoveClient(groupKey, clientID, grpData);
        }
        public virtual void On_RemoveClient(string envIDWithRoomToken, string clientID, SignalRGroupData group) { }

        
    }
}
