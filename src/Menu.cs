/*
 * A menu item that starts intro music, sets the animator's hover flag while the mouse is over it,
 * and loads the Game scene on click.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
	private Animator anim;
	
	// Use this for initialization
	private void Start () {
		MusicManager.PlayForIntro ();

		anim = gameObject.GetComponent<Animator> ();
	}

	private void OnMouseEnter()
	{
		anim.SetBool ("ClickSection", true);
	}

	private void OnMouseExit()
	{
		anim.SetBool ("ClickSection", false);
	}

	private void OnMouseDown()
	{
		SceneManager.LoadScene ("Game");
	}
}
