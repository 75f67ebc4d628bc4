/*
 * Picks the local player's PlayerData from the tagged objects and records its health at that
 * moment as the maximum, then each frame shows current health and drives the animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthController : MonoBehaviour
{
	public Text health;
	PlayerData playerData;
	float maxHealth;

	public Animator anim;
	
	// Update is called once per frame
	void Update () {
		
		if (playerData == null)
		{
			GameObject [] objectsPlayerData = GameObject.FindGameObjectsWithTag("PlayerData");
			if (objectsPlayerData == null)
				return;
			foreach (GameObject objectPlayerData in objectsPlayerData) 
			{
				if (objectPlayerData.GetComponent<PlayerData>().isLocalPlayer)
				{
					playerData = objectPlayerData.GetComponent<PlayerData>();
					maxHealth = playerData.m_Health;
				}
			}
		}
		else
		{
			health.text = playerData.m_Health.ToString();
			// The ratio rises as health falls: maximum 100 and current 50 give 2.
			anim.SetFloat("Health", maxHealth/playerData.m_Health);
		}
	}
}
