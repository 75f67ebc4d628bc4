/*
 * Makes one world unit one screen pixel, with the world origin at the screen's bottom-left.
 */
using UnityEngine;

public class CameraFrustumSetter : MonoBehaviour
{
    void Start ()
    {
        GetComponent<Camera>().orthographicSize = (Screen.height/2f);
        gameObject.transform.position = new Vector3(Screen.width/2f, Screen.height/2f, 0);

    }
    void Update ()
    {

    }
}
