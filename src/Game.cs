/*
 * Tracks the local client's lobby-to-game phase. While in the lobby, each frame rewrites the lobby
 * label with host or join status and the roster count. BeginGame is called from PlayerData's state
 * switch; it turns on the game-only objects, hides the lobby and starts the local match. EndGame
 * switches the music back and turns those objects off.
 */
using UnityEngine;
using UnityEngine.UI;

public class Game : MonoBehaviour
{
    public enum State
    {
        Lobby,
        Game,
        End
    }

    public GameObject[] m_GameOnlyGOs;
    public GameObject waitingInLobbyObject;

    private State m_State = State.Lobby;

    public State M_State {get{return m_State;}}


    void Update()
    {
        if(m_State == State.Lobby)
        {
            var label = waitingInLobbyObject.GetComponentInChildren<Text>();
            // Reads the Match singleton, so Match's Awake must already have run; example output:
            // "Hosted, waiting for players (2/4)".
            label.text = string.Format("{0}, waiting for players ({1}/{2})",
                                        Match.instance.m_IsServer ? "Hosted" : "Joined",
                                        Match.instance.m_Players.Count,
                                        Match.kGameSize);
        }
    }

    public void BeginGame()
    {
        m_State = State.Game;

        Debug.Log("[Game] Begin game.");

        MusicManager.PlayForGame();

        foreach(var go in m_GameOnlyGOs)
        {
            go.SetActive(true);
        }

        waitingInLobbyObject.SetActive(false);


        PlayerSpellCasterDrawer.instance.StartLocalMatch();
    }

    public void EndGame()
    {
        MusicManager.PlayForIntro();

        foreach(var go in m_GameOnlyGOs)
        {
            go.SetActive(false);
        }
    }

}
