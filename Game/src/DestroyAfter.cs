using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyAfter : MonoBehaviour
{

    public GameObject explosionParticleEffect;

    // The seconds to wait until the list object will be destroyed.
    public float seconds = 2f;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(DestroyGameObject(seconds));
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The effect is spawned unparented at this position, so it outlives the destroyed object.
    /// </summary>
    IEnumerator DestroyGameObject(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        //Gleichzeitige Ausblendung mit Particle-Effekt, falls vorhanden.
        if (explosionParticleEffect)
        {
            Instantiate(explosionParticleEffect, this.transform.position, Quaternion.identity);
        }

        //Objekt des GameObjects wird destroyed.
        Destroy(this.gameObject);
    }

}
