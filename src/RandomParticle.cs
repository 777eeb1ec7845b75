/*
 * Fires random firework bursts inside this rect: each pass clones one of the child particle
 * systems, places it at a random point, plays the FireWork clip and destroys the clone after two
 * seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RandomParticle : MonoBehaviour {
	private RectTransform m_rectTransform;
	private ParticleSystem[] m_particleSystems;

	private AudioClip audioClip;
	private AudioSource audioSource;

	public float periodMin = 1;
	public float periodMax = 1;

	// Use this for initialization
	void Start () {
		audioClip = Resources.Load("FireWork", typeof(AudioClip)) as AudioClip;
		audioSource = gameObject.AddComponent<AudioSource> ();
		audioSource.volume = 1f;
		m_rectTransform = GetComponent<RectTransform> ();
		// Read once, including inactive ones, so later clones under this object never become
		// templates.
		m_particleSystems = transform.GetComponentsInChildren<ParticleSystem> (true);
		// Only the first wait may be shorter than periodMin, since it starts from 0.
		StartCoroutine(generateParticle(Random.Range(0, periodMax)));
	}

	IEnumerator generateParticle(float second) {
		yield return new WaitForSeconds(second);
		generateParticle ();
		// Each pass starts a fresh coroutine and lets the current one end.
		StartCoroutine(generateParticle(Random.Range(periodMin, periodMax)));
	}
	void generateParticle() {
		ParticleSystem particleSystem = UniGOFunc.Instantiate (m_particleSystems [Random.Range (0, m_particleSystems.Length)].transform, transform).GetComponent<ParticleSystem> ();
		// One random draw for each axis, so bursts fall anywhere inside the rect.
		Vector2 point = new Vector2 (Random.Range (m_rectTransform.rect.min.x, m_rectTransform.rect.max.x), Random.Range (m_rectTransform.rect.min.y, m_rectTransform.rect.max.y));
		particleSystem.transform.position = m_rectTransform.TransformPoint (point);
		particleSystem.gameObject.SetActive (true);
		audioSource.PlayOneShot (audioClip);
		// Destroys the cloned GameObject after 2 seconds.
		Destroy(particleSystem.gameObject, 2);
	}
}
