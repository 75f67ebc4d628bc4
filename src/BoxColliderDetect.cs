/*
 * Each grid cell keeps a marked flag and its grid coordinates; marking picks a random texture and
 * shows the mesh only while marked.
 */
using UnityEngine;

public class BoxColliderDetect : MonoBehaviour {
    public int x,y;
    private bool marked;
    public Texture2D[] textures;

    public void SetMarked(bool value)
    {
        marked = value;
        gameObject.GetComponent<Renderer>().material.mainTexture = textures[Random.Range(0, textures.Length)];
        GetComponent<MeshRenderer>().enabled = marked;
    }

    public bool isMarked()
    {
        return marked;
    }
    
}
