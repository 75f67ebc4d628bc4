/*
 * Places a particle effect at the caster and aims it just above the target. It then plays the
 * particles, stops them after 1.75 seconds and destroys the object 2.75 seconds later.
 * FireAtTarget starts this timing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpellEffectRepresentation : MonoBehaviour
{
    ParticleSystem particles;
    void Start()
    {
     

    }

    void Update()
    {
        
    }

    public void FireAtTarget(Vector2 origin, Vector2 target)
    {

        gameObject.transform.position = new Vector3(origin.x, origin.y, -5);

        // Aims 0.75 units above the target's position.
        target   = new Vector2(target.x, target.y + 0.75f);


        gameObject.transform.LookAt(target); 

        particles = GetComponent<ParticleSystem>();
        particles.Play();
        
        StartCoroutine( ManagerEffectLifetime());

       

    }

    IEnumerator  ManagerEffectLifetime()
    {
        
        yield return new WaitForSeconds(1.75f);
        particles.Stop();
        yield return new WaitForSeconds(2.75f);
        Destroy(this.gameObject);

    }
}
