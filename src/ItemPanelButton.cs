/*
 * Toggles an item panel between shown and hidden and keeps the choice in PlayerPrefs under
 * "panel", defaulting to shown. Start places the panel at a fixed x for the saved state and sets
 * the Animator's "show" bool to match. Later switches change only the bool and let the animation
 * move the panel. panel must be assigned before Start.
 */
using UnityEngine;

public class ItemPanelButton : MonoBehaviour {
    public ItemPanelController panel;
    Animator m_Animator;
    string m_key = "panel";
	// Use this for initialization
	void Start () {
        m_Animator = panel.GetComponent<Animator>();

        if (isShow())
        {
            initShowPanel();
        }
        else
        {
            initHidePanel();
        }
	}

    public void switchPanel()
    {
        if(isShow())
        {
            hidePanel();
        }
        else
        {
            showPanel();
        }
    }

    public void showPanel()
    {
        panel.showPanel(true);
        // panel.showPanel runs before the bool is set, because it toggles children only while
        // "show" is still false.
        m_Animator.SetBool("show",true);
        setShow(true);
    }

    public void hidePanel()
    {
        m_Animator.SetBool("show", false);
        setShow(false);
    }

    public void initShowPanel()
    {
        panel.transform.position = new Vector3(-346.2f, panel.transform.position.y, panel.transform.position.z);
        m_Animator.SetBool("show", true);
        panel.showPanel(true);
        setShow(true);
    }
    public void initHidePanel()
    {
        panel.transform.position = new Vector3(126.4f,panel.transform.position.y, panel.transform.position.z);
        m_Animator.SetBool("show", false);
        // The preference is not written here, since this path runs only when the saved value is
        // not 1.
        panel.showPanel(false);
    }
    
    bool isShow()
    {
        return PlayerPrefs.GetInt(m_key, 1) == 1;
    }

    void setShow(bool isShow)
    {
        PlayerPrefs.SetInt(m_key, isShow ? 1 : 0);
        // Save writes immediately, so the choice survives a quit.
        PlayerPrefs.Save();
    }
}
