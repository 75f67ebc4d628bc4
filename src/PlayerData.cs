/*
 * Holds one player's networked state and carries spells from client to server and back. Id, health
 * and name are SyncVars written on the server, and each instance registers itself with Match on
 * Start. On the local player, Update fires every kCooldown seconds, reads spells from the Pattern
 * component on the main camera and sends each one through CmdSend with a random remote target. The
 * server validates the command, enforces its own cooldown and applies health changes in
 * HandleSpellEffects. It then broadcasts the caster and final target through RpcHandleCmdOnClient
 * so every client draws the spell. The same object also relays the lobby-to-game switch.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;

public class PlayerData : NetworkBehaviour
{
    public const int kInvalidId = -1;


    [SyncVar]
    public int m_ID = kInvalidId;
    [SyncVar]
    public float m_Health;
    [SyncVar]
    public string m_PlayerName;

    private Game m_Game;
    private Pattern m_SpellSource;
    private const float kCooldown = 5;
    private float m_Cooldown;
    private float m_ServerCastTime = -kCooldown;
    
    void Awake()
    {
        tag = "PlayerData";

        m_Game = FindObjectOfType<Game>();
        // Camera.main must exist and carry a Pattern component when this object is created.
        m_SpellSource = Camera.main.GetComponent<Pattern>();

    }

    void Start()
    {
        Match.instance.RegisterNewPlayer(this);

        if(isLocalPlayer)
        {
            // Runs on the server, so the name reaches other clients through the m_PlayerName
            // SyncVar.
            CmdSetName(System.Environment.UserName);
        }
    }

    [Command]
    private void CmdSetName(string name)
    {
        m_PlayerName = name;
    }

    [Command]
    private void CmdSend(ClientComandEnum command, int targetID)
    {
        // Drops values outside the enum, since the argument comes from a client.
        if(!System.Enum.IsDefined(typeof(ClientComandEnum), command)) return;

        // Targeted spells need a registered target, so kInvalidId, which is sent when there are no
        // opponents, stops here.
        if((command == ClientComandEnum.HealOpponent || command == ClientComandEnum.DoOpponentDamage)
            && !Match.instance.m_Players.ContainsKey(targetID))
        {
            return;
        }

        // The server keeps the cooldown too. The spells of one tick arrive in the same frame, and one
        // frame of slack covers the client counting its cooldown in whole frames.
        if(Time.time != m_ServerCastTime)
        {
            // The first cast passes because m_ServerCastTime starts at -kCooldown. With kCooldown
            // 5 and a 0.02 s frame, a new tick needs at least 4.98 s since the last accepted one.
            if(Time.time - m_ServerCastTime < kCooldown - Time.deltaTime) return;
            m_ServerCastTime = Time.time;
        }

        // Random spells replace targetID with the player actually hit, so the RPC draws on that
        // player.
        targetID = HandleSpellEffects(command, m_ID, targetID);

        RpcHandleCmdOnClient(command, m_ID, targetID);
    }


    [ClientRpc]
    public void RpcHandleCmdOnClient(ClientComandEnum command, int casterID, int targetID)
    {
        PlayerSpellCasterDrawer.instance.DrawSpellOnPlayer(command, casterID, targetID);
    }

    int HandleSpellEffects(ClientComandEnum command, int casterID, int targetID)
    {
        int numberOfPlayers = Match.instance.m_Players.Count;
        // Ids are connection ids, which need not run 0..n-1 once a player has left, so random picks
        // go through this list.
        var ids = Match.instance.m_Players.Keys.ToList();
        int randomTarget;

        switch (command)
        {
            case ClientComandEnum.HealMyself:
                Match.instance.m_Players[casterID].m_Health += 1;
                break;
            case ClientComandEnum.HealRandomOpponent:
                if (numberOfPlayers == 1) break;
                    
                // Random.value can return 1, which gives index numberOfPlayers, so the loop
                // rerolls that as well as the caster's own id; the single-player break above keeps
                // a valid pick available.
                randomTarget = (int)Mathf.Floor(Random.value * numberOfPlayers);
                while (randomTarget == numberOfPlayers || ids[randomTarget] == casterID)
                {
                    randomTarget = (int)Mathf.Floor(Random.value * numberOfPlayers);
                }
                randomTarget = ids[randomTarget];
                Match.instance.m_Players[randomTarget].m_Health += 1;
                return randomTarget;
            case ClientComandEnum.HealOpponent:
                if(numberOfPlayers == 1) break;

                Match.instance.m_Players[targetID].m_Health += 1;
                break;
            case ClientComandEnum.TakeDamage:
                Match.instance.m_Players[casterID].m_Health -= 2;
                break;
            case ClientComandEnum.DoRandomOpponentDamage:
                if (numberOfPlayers == 1) break;
                    
                randomTarget = (int)Mathf.Floor(Random.value * numberOfPlayers);
                while (randomTarget == numberOfPlayers || ids[randomTarget] == casterID)
                {
                    randomTarget = (int)Mathf.Floor(Random.value * numberOfPlayers);
                }
                randomTarget = ids[randomTarget];
                Match.instance.m_Players[randomTarget].m_Health -= 2;
                return randomTarget;
            case ClientComandEnum.DoOpponentDamage:
                if (numberOfPlayers == 1) break;
                    
                Match.instance.m_Players[targetID].m_Health -= 2;
                return targetID;
            case ClientComandEnum.DoDamageAllOpponents:
                var allPlayers = Match.instance.m_Players;
                foreach (int i in allPlayers.Keys)
                {
                    if(i != casterID)
                    {
                        allPlayers[i].m_Health -= 1;
                    }
                }
                break;
            default:
                Debug.LogError("No such spell/command. Repot a bug please");
                break;
        }
        return targetID;
    }


    [ClientRpc]
    public void RpcHandleGameStateSwitch(Game.State state)
    {
        HandleGameStateSwitch(state);
    }

    /// <summary>
    /// Only the Game state acts here; Lobby and End do nothing.
    /// </summary>
    public void HandleGameStateSwitch(Game.State state)
    {
        if(state == Game.State.Game)
        {
            m_Game.BeginGame();
        }
    }


    void Update()
    {
        if(!isLocalPlayer) return;

        m_Cooldown -= Time.deltaTime;

        if(m_Cooldown > 0) return;

        // Resets rather than adding, so leftover negative time is dropped and ticks are at least
        // kCooldown apart.
        m_Cooldown = kCooldown;
        
        var spells = m_SpellSource.GetSpells();
        
        foreach(var spell in spells)
        {
            // Integer Random.Range excludes the upper bound, so opponent is a valid index whenever
            // any opponents exist.
            var opponents = Match.instance.GetAllRemotePlayers(this).ToArray();

            int opponent = Random.Range(0, opponents.Length);

            CmdSend(spell, opponents.Length > 0 ? opponents[opponent].m_ID : kInvalidId);
        }
    }

    void OnGUI()
    {
        if(!isLocalPlayer) return;

        GUILayout.Label(string.Format("Local player id: {0} name: {1}", m_ID, m_PlayerName));
        GUILayout.Label(string.Format("Health: {0}", m_Health));
        GUILayout.Label(string.Format("Cooldown: {0}", m_Cooldown));
    }

    public float getCooldown()
    {
        return m_Cooldown;
    }
}
