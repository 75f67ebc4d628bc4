/*
 * Draws a debug overlay that survives scene loads. It lists each roster entry's id and name from
 * Match.instance and has a button that toggles the list. Nothing is drawn until Match exists.
 */
using UnityEngine;

public class NetworkDebugger : MonoBehaviour
{
    private bool m_Show = true;
    private Rect m_Rect = new Rect(32, 192, 256, 256);

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void OnGUI()
    {
        if(Match.instance)
        {
            GUILayout.BeginArea(m_Rect);

            if(GUILayout.Button("Toggle show network IDs"))
            {
                m_Show = !m_Show;
            }

            if(m_Show)
            {
                foreach(var pair in Match.instance.m_Players)
                {
                    GUILayout.Label(string.Format("{0} - {1}", pair.Key, pair.Value.m_PlayerName));
                }
            }

            GUILayout.EndArea();
        }
    }
}
