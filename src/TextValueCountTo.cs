/*
 * Counts a Text label toward a target number over a set time. newValueTo waits out the delay in a
 * coroutine, then takes the label's current integer as the start and sets the target. Update moves
 * the value each frame and writes it to the label at most once per 0.025 s, writing the exact
 * target once time is up. The Text must hold an integer when a count starts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TextValueCountTo : MonoBehaviour {
    Text m_Text;
    float m_TimeSinceRefresh = 0;
    float m_RefreshInterval = 0.025f;
    float m_CurrentValue = 0;

    float m_TotalTimeForChanging = 0;
    int m_NewVal = 0;
    float m_ElapsedTime;
	// Use this for initialization
	void Start () {
        m_Text = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
        // With a total time of 0, nothing runs.
        if(m_ElapsedTime< m_TotalTimeForChanging)
        {
            m_ElapsedTime += Time.deltaTime;
            if(m_ElapsedTime>=m_TotalTimeForChanging)
            {
                m_CurrentValue = m_NewVal;
                m_Text.text = m_NewVal.ToString();
            }
            else
            {
                
                var gap = m_NewVal - m_CurrentValue;
                // The time that remained before this frame, so the share is at most 1.
                var timeRemaining = m_TotalTimeForChanging - m_ElapsedTime + Time.deltaTime;
                // Each frame covers its share of the remaining gap, which gives a linear count: 0
                // to 100 over 1 s at 0.1 s frames adds 100×0.1/1 = 10, then 90×0.1/0.9 = 10.
                m_CurrentValue += gap * (Time.deltaTime / timeRemaining);
                m_TimeSinceRefresh += Time.deltaTime;
                if (m_TimeSinceRefresh > m_RefreshInterval)
                {
                    // Subtracting the interval keeps the leftover time, holding the refresh near
                    // 40 times per second.
                    m_TimeSinceRefresh -= m_RefreshInterval;
                    // The cast truncates toward zero, so 9.8 shows as 9.
                    m_Text.text = ((int)m_CurrentValue).ToString();
                }
            }
        }
	}

    public void newValueTo(int num, float time = 0.65f, float delay = 0)
    {
        
        StartCoroutine(_newValueTo(num, time, delay));
    }

    public IEnumerator _newValueTo(int num, float time = 0.65f, float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        m_TotalTimeForChanging = time;
        m_ElapsedTime = 0;
        m_NewVal = num;
        m_TimeSinceRefresh = 0;

        // Starting from the displayed number lets a count begun mid-count continue from what is
        // shown; non-integer text throws FormatException.
        m_CurrentValue = int.Parse(m_Text.text);
    }
}
