/*
 * Counts down from duration, shows the time as MM:SS in the Text on the same object, and raises
 * onCountFinish once it reaches zero. Update reduces the time each frame, while a coroutine that
 * restarts itself redraws the text every 0.2 s.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CountdownController : MonoBehaviour {

    private Text text;

    public float duration;
    float currentTime;
	void Start () {
        text = GetComponent<Text>();
        currentTime = duration;
        StartCoroutine(updateTime(0));
	}

    public UnityEvent onCountFinish = new UnityEvent();

    IEnumerator updateTime(float delay)
    {
        yield return new WaitForSeconds(delay);
        text.text =secondsToString(currentTime);
        StartCoroutine(updateTime(0.2f));
    }

    // Update is called once per frame
    void Update(){
        // Each frame counts at most 0.03 s, so a long frame slows the clock instead of skipping
        // time.
        currentTime -= Mathf.Min(0.03f, Time.deltaTime);

        if (currentTime <= 0)
        {
            onCountFinish.Invoke();

            Destroy(this);
        }
    }

    string secondsToString(float secs)
    {
        TimeSpan result = TimeSpan.FromSeconds(secs);
        string str = string.Format("{0:D2}:{1:D2}",
                result.Minutes,
                result.Seconds);
        return str;
    }

    public void resetTime()
    {
        currentTime = duration;
    }
}
