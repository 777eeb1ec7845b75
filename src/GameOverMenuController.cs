/*
 * Fills the game-over panel with the score, best and coin values, and when the score beats the
 * stored best it shows a firework child and plays a win sound. Awake sets up the audio source
 * once, and setValue then finds child Text components by fixed paths and starts the sound through
 * a coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


/*
 * use for GameOverMenu
 */

public class GameOverMenuController : MonoBehaviour {
    
    private AudioSource audioSource;

    private AudioClip clip;

    private void Awake()
    {
        this.audioSource = this.gameObject.AddComponent<AudioSource>();
        this.clip = Resources.Load("win", typeof(AudioClip)) as AudioClip;
        this.audioSource.volume = 1f;
        this.audioSource.clip = clip;
        this.audioSource.Stop();
    }

    // Set value with parameters
    public void setValue(int score, int best, int coin)
    {
        this.gameObject.SetActive(true);
        Text scoreText = this.transform.Find("Param/Score/Value").GetComponent<Text>();
        Text bestText = this.transform.Find("Param/Best/Value").GetComponent<Text>();
        Text coinText = this.transform.Find("Param/Coin").GetComponentInChildren<Text>();
        scoreText.text = score.ToString();
        // Shows the higher of the two values, so a new record appears as best at once: a score of
        // 12 against a best of 9 displays 12.
        bestText.text = Mathf.Max(score, best).ToString();
        coinText.text = coin.ToString();
        Transform firework = this.transform.Find("Firework");

        //if new best then unlock firework 
        if(score > best)
        {
            firework.gameObject.SetActive(true);
            StartCoroutine(playAudio(0f)); 
        }
    }

    IEnumerator playAudio(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.audioSource.time = 0f;
        this.audioSource.Play();
    }
}
