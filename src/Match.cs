/*
 * Runs matchmaking and the player roster on top of Unity's NetworkManager. On start it lists
 * matches under a fixed name, then joins the first one found or hosts a new match of kGameSize
 * slots. The server creates a PlayerData object for each connection, keyed by connection id in
 * m_Players, and removes it on disconnect or error; PlayerData instances also register themselves,
 * so clients fill the roster too. Once the roster is full, the server waits a short frame delay
 * and tells every client to begin through the local player's RPC. Shutting down clears this state
 * and loads the Welcome scene.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Networking.Match;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;

public class Match : NetworkManager
{
    public const int kGameSize = 4;

    public bool printNetworkLogs = false;

    public static Match instance;

    public PlayerData m_LocalPlayer;
    private Game m_Game;

    private readonly string kGameName = "Blood Magic (GGJ2016 Vilnius)";

    public bool m_IsServer;

    public Dictionary<int, PlayerData> m_Players = new Dictionary<int, PlayerData>();

    /// <summary>
    /// Set once the start RPC has gone out, so the full-roster check in Update fires only once per
    /// session.
    /// </summary>
    private bool m_EnteredGame;

    /// <summary>
    /// Frames to wait after the roster fills before the game starts; counted down in Update.
    /// </summary>
    private int m_EnteredGameDelay = 30;

    public StringBuilder matchEventLog = new StringBuilder();

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        m_Game = GetComponent<Game>();

        matchName = kGameName;
        matchSize = kGameSize;

        StartMatchMaker();
        // Asks for up to 20 matches on page 0, filtered by the game name; the reply arrives in
        // OnMatchList.
        matchMaker.ListMatches(0, 20, kGameName, OnMatchList);
    }

    public override void OnMatchList(ListMatchResponse response)
    {
        base.OnMatchList(response);

        if(printNetworkLogs) Debug.LogFormat("[Match] Found {0} matches.", response.matches.Count);

        JoinOrCreate();
    }

    private void JoinOrCreate()
    {
        if (matches.Count == 0)
        {
            Debug.Log("[Match] No matches found. Hosting.");
            matchMaker.CreateMatch(kGameName, kGameSize, true, string.Empty, OnMatchCreate);
            m_IsServer = true;
        }
        else
        {
            Debug.Log("[Match] Match found. Joining.");

            // Takes the first listed match; a failed join shuts the network down and reloads the
            // Welcome scene.
            matchMaker.JoinMatch(matches[0].networkId, string.Empty, OnMatchJoinedCustom);
            m_IsServer = false;
        }
    }

    public void OnMatchJoinedCustom(JoinMatchResponse response)
    {
        if(!response.success)
        {
            Debug.Log("[Match] Failed to join.");

            ShutdownNetwork();
            return;
        }

        // Only a successful response reaches the base handler.
        base.OnMatchJoined(response);
    }


    // Server side from below.

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        // The connection id becomes the player's game id, so ids need not be contiguous.
        int id = conn.connectionId;

        if(printNetworkLogs) Debug.LogFormat("[Match] Player {0} connected.", id);

        var go = (GameObject)Instantiate(base.playerPrefab, Vector3.zero, Quaternion.identity);
        var data = go.GetComponent<PlayerData>();

        data.m_ID = id;
        data.m_Health = 100;

        RegisterNewPlayer(data);

        NetworkServer.AddPlayerForConnection(conn, go, playerControllerId);

        if(data.isLocalPlayer)
        {
            Debug.Log("Assign local player: " + data);

            m_LocalPlayer = data;
        }
    }

    public void RegisterNewPlayer(PlayerData data)
    {
        if(data.m_ID == PlayerData.kInvalidId)
        {
            return;
        }

        if(data.isLocalPlayer)
        {
            Debug.Log("Assign local player: " + data);

            m_LocalPlayer = data;
        }

        // Both OnServerAddPlayer and PlayerData.Start call this, so on a host the same player can
        // arrive twice; the key check keeps the first entry.
        if(!m_Players.ContainsKey(data.m_ID))
        {
            m_Players.Add(data.m_ID, data);
        }
    }

    public override void OnServerDisconnect(NetworkConnection conn)
    {
        int id = conn.connectionId;

        if(printNetworkLogs) Debug.LogFormat("[Match] Player {0} disconnected.", id);

        m_Players.Remove(id);
    }

    public override void OnServerError(NetworkConnection conn, int errorCode)
    {
        int id = conn.connectionId;

        if(printNetworkLogs) Debug.LogFormat("[Match] Player {0} connection error {1}.", id, errorCode);

        m_Players.Remove(id);
    }

    // Common logic from below.

    public IEnumerable<PlayerData> GetAllRemotePlayers(PlayerData localPLayer)
    {
        return instance.m_Players.Values.Where(p => p != localPLayer);
    }

    void Update()
    {
        if(!m_IsServer) return;

        if(!m_EnteredGame && m_Players.Count == kGameSize)
        {
            // With a delay of 30, the start fires on the 31st full-roster frame, because the
            // decrement happens before the test.
            if(--m_EnteredGameDelay < 0)
            {
                // Sent through the local player's object, so m_LocalPlayer must already be
                // assigned on the server.
                m_LocalPlayer.RpcHandleGameStateSwitch(Game.State.Game);

                m_EnteredGame = true;
                m_EnteredGameDelay = 30;
            }

        }
    }

    void OnApplicationQuit()
    {
        ShutdownNetwork();
    }

    void OnApplicationPause(bool paused)
    {
        if(paused)
        {
            ShutdownNetwork();
        }
    }

    void ShutdownNetwork()
    {
        NetworkManager.Shutdown();

        m_Players.Clear();
        m_EnteredGame = false;
        m_EnteredGameDelay = 30;

        m_Game.EndGame();

        SceneManager.LoadScene("Welcome");
    }
}
