/*
 * Finds the PlayerData-tagged object once and caches its component, then on later frames copies
 * its health and cooldown into two text labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIController : MonoBehaviour
{
	public Text health;
	public Text time;

	PlayerData playerData;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update () {

		if (playerData == null)
		{
			GameObject objectPlayerData = GameObject.FindGameObjectWithTag("PlayerData");
			if (objectPlayerData == null)
				return;

			playerData = objectPlayerData.GetComponent<PlayerData>();
		}
		else
		{
			health.text = playerData.m_Health.ToString();
			time.text = playerData.getCooldown().ToString();
		}
	}
}
