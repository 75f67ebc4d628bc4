/*
 * Shows a player's state on this character: each frame it pushes the owner's name and health into
 * an opponent health bar slot, and sets the death animation once health falls below zero. Cast and
 * spell animations share one flag, so a new one cannot start while another is running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;


public class LocalPlayerRepr : MonoBehaviour {

	public int healthBarSlot;
	public PlayerData owner;
	public Animator myAnimator;
	public bool playerIsDead;
	public int localID;
	bool canShotAnim = true;

	void Awake(){

		// Starts disabled, so Update only runs after other code enables this component.
		this.enabled = false;
	}

	void Start(){

		myAnimator = GetComponent<Animator>();

	}

	void Update(){
		
		if ((owner != null) && (owner.m_Health < 0)) {

			myAnimator.SetBool("Dead", true);
			// Clearing the flag stops later cast or spell animations from starting.
			canShotAnim = false;
		}

		OpponentHealthBars.opponentHealth.SetActive(healthBarSlot, true);
		OpponentHealthBars.opponentHealth.SetName(healthBarSlot, owner.m_PlayerName);
		OpponentHealthBars.opponentHealth.SetHealth(healthBarSlot,(int)owner.m_Health);
	}

	public IEnumerator ShowStartCastAnim(){


		if (canShotAnim == true) {

			canShotAnim = false;
			myAnimator.SetBool ("Cast", true);
			yield return new WaitForSeconds (2.0f);
			canShotAnim = true;
		}

		yield return null;

	}

	public IEnumerator ShowStartSpellAnim(){


		if (canShotAnim == true) {

			canShotAnim = false;
			myAnimator.SetBool ("UseSpell", true);
			yield return new WaitForSeconds (2.0f);
			canShotAnim = true;
		}

		yield return null;

	}

	void CreateMyLabel(){



	}


	void OnParticleCollision(GameObject other){

		// Any particle hit plays the spell animation, unless an animation is already running.
		StartCoroutine(ShowStartSpellAnim());

	}


}
