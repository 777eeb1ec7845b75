/*
 * Plays a one-shot blood spray from the child BloodParticleSystem and then destroys itself.
 * Callers set angle, duration, lifeTime and rateOverTimeScale before Start. Start stops the
 * system, scales its emission rate, applies the timing, tilts it by -angle about X and plays it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Events;

public class BloodController : MonoBehaviour
{

    [System.NonSerialized]
    public float angle;

    ParticleSystem bloodParticleSystem;
    [System.NonSerialized]
    public float duration=1;
    [System.NonSerialized]
    public  float lifeTime=5;
    [System.NonSerialized]
    public float rateOverTimeScale=1;
    void Start()
    {
        bloodParticleSystem = transform.Find("BloodParticleSystem").GetComponent<ParticleSystem>();
        // Stopped first because Unity does not accept a new main duration while the system plays.
        bloodParticleSystem.Stop();
        var em = bloodParticleSystem.emission;
        em.rateOverTime = em.rateOverTime.constant * rateOverTimeScale;
        var main = bloodParticleSystem.main;
        main.duration = duration;
        main.startLifetime = lifeTime;
        bloodParticleSystem.transform.rotation=Quaternion.Euler(-angle,bloodParticleSystem.transform.eulerAngles.y,bloodParticleSystem.transform.eulerAngles.z);
        bloodParticleSystem.Play();
        // Waits for the last particle, emitted at the end of duration, to live out lifeTime: 1 + 5
        // gives 6 seconds.
        StartCoroutine(autoDestroy(duration+lifeTime));
    }
    IEnumerator autoDestroy(float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy(gameObject);
    }
    void enableCollision(bool value)
    {
        var colm = bloodParticleSystem.collision;
        colm.enabled = value;
    }
}
