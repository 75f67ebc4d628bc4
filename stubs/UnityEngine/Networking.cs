// Stands in for the Unity engine's networking and matchmaking service, in one process: an
// in-process list of matches, and a host whose remote clients the start connects, drops and sends
// commands for. No real network: [Command] and [ClientRpc] methods called on the host run at once,
// as on a host, and [SyncVar] fields are plain fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer { get; internal set; }
    }

    public class NetworkConnection
    {
        public int connectionId;
        internal GameObject player;
    }

    public static class NetworkServer
    {
        internal static readonly Dictionary<int, NetworkConnection> connections = new Dictionary<int, NetworkConnection>();
        static int nextId;

        // The player of connection 0, the host's own client, is the local player.
        public static void AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            conn.player = player;
            foreach (var b in player.components.OfType<NetworkBehaviour>()) b.isLocalPlayer = conn.connectionId == 0;
        }

        internal static void Open(int id)
        {
            var conn = new NetworkConnection { connectionId = id };
            connections[id] = conn;
            nextId = id + 1;
            NetworkManager.singleton.OnServerAddPlayer(conn, 0);
        }

        // A remote client joins the running host and gets the next connection id.
        public static void Connect()
        {
            if (connections.Count == 0) throw new InvalidOperationException("no host is running");
            Open(nextId);
        }

        public static void Disconnect(int id)
        {
            if (connections.Remove(id, out var conn)) NetworkManager.singleton.OnServerDisconnect(conn);
        }

        public static void Error(int id, int errorCode) => NetworkManager.singleton.OnServerError(connections[id], errorCode);

        // The client of connection id sends a [Command]: it runs on the server's copy of its player.
        public static void Command(int id, string method, params string[] args)
        {
            foreach (var b in connections[id].player.components.OfType<NetworkBehaviour>())
            {
                var m = Engine.Method(b.GetType(), method);
                if (m?.GetCustomAttribute<CommandAttribute>() == null) continue;
                var values = m.GetParameters().Select((p, i) => p.ParameterType.IsEnum
                    ? Enum.Parse(p.ParameterType, args[i])
                    : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture));
                Engine.Send(b, method, values.ToArray());
                return;
            }
            throw new MissingMethodException("no command " + method);
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        internal static NetworkManager singleton;

        public string matchName;
        public uint matchSize;
        public GameObject playerPrefab;
        public NetworkMatch matchMaker;
        public List<MatchDesc> matches = new List<MatchDesc>();

        public void StartMatchMaker()
        {
            singleton = this;
            matchMaker = new NetworkMatch();
        }

        public virtual void OnMatchList(ListMatchResponse response) => matches = response.matches;

        // Starts the host, whose own client is connection 0.
        public virtual void OnMatchCreate(CreateMatchResponse response)
        {
            if (response.success) NetworkServer.Open(0);
        }

        // Starts a client of the host elsewhere; with no real network, nothing comes from that host.
        public virtual void OnMatchJoined(JoinMatchResponse response) { }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { }
        public virtual void OnServerError(NetworkConnection conn, int errorCode) { }

        // Stops the host or client and drops this host's listed match.
        public static void Shutdown()
        {
            NetworkServer.connections.Clear();
            NetworkMatch.listed.Remove(NetworkMatch.hosted);
            NetworkMatch.hosted = null;
        }
    }
}

namespace UnityEngine.Networking.Match
{
    public enum NetworkID : ulong { }

    public class MatchDesc
    {
        public NetworkID networkId;
        public string name;
        public int currentSize, maxSize;
    }

    public class BasicResponse
    {
        public bool success;
    }

    public class ListMatchResponse : BasicResponse
    {
        public List<MatchDesc> matches;
    }

    public class CreateMatchResponse : BasicResponse { }

    public class JoinMatchResponse : BasicResponse { }

    // The matchmaker over an in-process list of matches; it answers at once.
    public class NetworkMatch
    {
        public delegate void ResponseDelegate<T>(T response);

        internal static readonly List<MatchDesc> listed = new List<MatchDesc>();
        internal static MatchDesc hosted;
        static ulong lastId;

        static MatchDesc List(string name, int currentSize, int maxSize)
        {
            var match = new MatchDesc { networkId = (NetworkID)(++lastId), name = name, currentSize = currentSize, maxSize = maxSize };
            listed.Add(match);
            return match;
        }

        // What the start calls for a match that a host elsewhere runs, with players of 4 in it.
        public static void ListElsewhere(string name, int players) => List(name, players, 4);

        public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, ResponseDelegate<ListMatchResponse> callback) =>
            callback(new ListMatchResponse
            {
                success = true,
                matches = listed.Where(m => m.name.Contains(matchNameFilter)).Skip(startPageNumber * resultPageSize).Take(resultPageSize).ToList()
            });

        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, ResponseDelegate<CreateMatchResponse> callback)
        {
            hosted = List(matchName, 1, (int)matchSize);
            callback(new CreateMatchResponse { success = true });
        }

        // Succeeds while the match has room; fails when it is full or gone.
        public void JoinMatch(NetworkID netId, string matchPassword, ResponseDelegate<JoinMatchResponse> callback)
        {
            var match = listed.FirstOrDefault(m => m.networkId == netId);
            bool room = match != null && match.currentSize < match.maxSize;
            if (room) match.currentSize++;
            callback(new JoinMatchResponse { success = room });
        }
    }
}
