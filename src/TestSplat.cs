/*
 * A coroutine binds a new 32x32 texture to the material's _Control slot, then paints one random
 * pixel black every tenth of a second, forever.
 */
using System.Collections;
using UnityEngine;

public class TestSplat : MonoBehaviour {

	IEnumerator Start()
    {
        Texture2D tex = new Texture2D(32,32);
        GetComponent<Renderer>().material.SetTexture("_Control", tex);
        while (true)
        {
            tex.SetPixel(Random.Range(0, 32), Random.Range(0, 32), Color.black);
            tex.Apply();
            yield return new WaitForSeconds(0.1f);
        }
    }
}
