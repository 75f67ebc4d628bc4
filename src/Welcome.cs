using UnityEngine;
using UnityEngine.SceneManagement;

public class Welcome : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // This runs on every load of the welcome scene, including after a network shutdown.
        MusicManager.PlayForIntro();
	}
	
	// Update is called once per frame
	void Update () {

    }
}
