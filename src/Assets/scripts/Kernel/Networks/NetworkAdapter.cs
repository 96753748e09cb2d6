/*
 * Makes plain WWW requests to the puzzle service and creates tracked clients grouped under a
 * request-group name. Each new client first drops its group's finished clients and is then added,
 * so a group's list holds only unfinished clients plus the newest one. Closing a group closes
 * every client in it and forgets the group, so the next creation under that name starts a fresh
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.scripts.Kernel.Networks
{
    /// <summary>
    /// The game's way to the puzzle service. Connections made for a request group are kept until
    /// the group is closed, so a view can stop all of its downloads when it closes.
    /// </summary>
    public static class NetworkAdapter
    {
        private static readonly Dictionary<string, List<HttpAsyncClient>> Connections = new Dictionary<string, List<HttpAsyncClient>>();

        public static bool CheckInternetConnection()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static WWW GetFromPuzzleService(string url)
        {
            return new WWW(url);
        }

        public static WWW PostToPuzzleService(string url, WWWForm form)
        {
            return new WWW(url, form);
        }

        public static bool IsSuccess(WWW www)
        {
            // A request that is still downloading counts as failed, even though it has no error
            // yet.
            return www.isDone && string.IsNullOrEmpty(www.error);
        }

        public static HttpAsyncClient CreatePuzzleServiceConnection(string url, string requestGroup)
        {
            var client = new HttpAsyncClient(url);
            // Null and the empty name share one group.
            var group = requestGroup ?? string.Empty;
            List<HttpAsyncClient> clients;
            if (!Connections.TryGetValue(group, out clients))
            {
                clients = new List<HttpAsyncClient>();
                Connections.Add(group, clients);
            }
            clients.RemoveAll(c => c.IsFinished);
            clients.Add(client);
            return client;
        }

        public static void ClosePuzzleServiceConnections(string requestGroup)
        {
            var group = requestGroup ?? string.Empty;
            List<HttpAsyncClient> clients;
            if (Connections.TryGetValue(group, out clients))
            {
                clients.ForEach(client => client.Close());
                // The group is removed after its clients are closed, so those clients can no
                // longer be reached through it.
                Connections.Remove(group);
            }
        }
    }
}
