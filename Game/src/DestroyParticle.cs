/*
 * Destroys the particle object after its duration plus start lifetime, for example 2 + 1 = 3
 * seconds.
 */
using UnityEngine;

public class DestroyParticle : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
        ParticleSystem particleSys = GetComponent<ParticleSystem>();

        float duration = particleSys.main.duration + particleSys.main.startLifetimeMultiplier;

        Destroy (gameObject, duration);
    }
}
