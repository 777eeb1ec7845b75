using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Counts a Text's integer value toward a target over a fixed duration.
/// </summary>
public class TextValueCountTo : MonoBehaviour {
    Text m_Text;
    float m_Delay = 0;
    /// <summary>
    /// The label refreshes at most every 0.025 s, while the value keeps moving each frame.
    /// </summary>
    float m_TimeToChangeValue = 0.025f;
    float m_demicalPartAccountator = 0;

    float m_TotalTimeForChanging = 0;
    int m_NewVal = 0;
    float m_AccountatotTotalTime;
	// Use this for initialization
	void Start () {
        m_Text = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
        if(m_AccountatotTotalTime< m_TotalTimeForChanging)
        {
            m_AccountatotTotalTime += Time.deltaTime;
            if(m_AccountatotTotalTime>=m_TotalTimeForChanging)
            {
                m_demicalPartAccountator = m_NewVal;
                m_Text.text = m_NewVal.ToString();
            }
            else
            {
                
                var newDif = m_NewVal - m_demicalPartAccountator;
                // The time that remained before this frame, so the share is at most 1.
                var timeRemaining = m_TotalTimeForChanging - m_AccountatotTotalTime + Time.deltaTime;
                // Closes the share of the remaining gap that this frame is of the remaining time,
                // which lands on the target at the end.
                m_demicalPartAccountator += newDif * (Time.deltaTime / timeRemaining);
                m_Delay += Time.deltaTime;
                if (m_Delay > m_TimeToChangeValue)
                {
                    m_Delay -= m_TimeToChangeValue;
                    // Shown values are truncated, and the exact target is written on the final
                    // frame.
                    m_Text.text = ((int)m_demicalPartAccountator).ToString();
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
        // A later call that finishes its delay first can be overwritten by an earlier one with a
        // longer delay.
        yield return new WaitForSeconds(delay);
        m_TotalTimeForChanging = time;
        m_AccountatotTotalTime = 0;
        m_NewVal = num;
        m_Delay = 0;

        // Starts from the text on screen, so it must already hold a plain integer.
        m_demicalPartAccountator = int.Parse(m_Text.text);
    }
}
