/*
 * Shows the local player's cooldown as text with two decimals. It also drives the animator's Time
 * float. Each frame searches for an object tagged PlayerData whose component is local, until one
 * is found, and then reads its cooldown.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeController : MonoBehaviour
{
    public Text time;
    public Animator anim;
    private PlayerData playerData;
    private float maxTime;


    void Update()
    {
        if (playerData == null)
        {
            GameObject[] playerDataObjects = GameObject.FindGameObjectsWithTag("PlayerData");

            if (playerDataObjects == null)
            {
                return;
            }

            foreach (GameObject pd in playerDataObjects)
            {
                // Every tagged object must have a PlayerData component.
                if (pd.GetComponent<PlayerData>().isLocalPlayer)
                {
                    playerData = pd.GetComponent<PlayerData>();
                    maxTime = playerData.getCooldown();
                    // Replaces the value just read, so a cooldown of 2.5 gives Time 0.5.
                    maxTime = 5.0f;
                }
            }
        }
        else
        {
            time.text = playerData.getCooldown().ToString("F2");
            anim.SetFloat("Time", playerData.getCooldown() / maxTime);
        }
    }
}
