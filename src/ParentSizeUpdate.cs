/*
 * Whenever this element's size changes, resizes the parent RectTransform to 0 along each enabled
 * axis, so the parent matches its anchor span.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParentSizeUpdate : MonoBehaviour {
    RectTransform m_ParentRect;

    public bool horizontal = true;
    public bool vertical = true;

	// Use this for initialization
	void Start () {
        m_ParentRect = transform.parent.GetComponent<RectTransform>();
	}

    /// <summary>
    /// Unity calls this on size changes, possibly before Start; m_ParentRect is still null then,
    /// and the call returns early.
    /// </summary>
    void OnRectTransformDimensionsChange()
    {
        if (m_ParentRect == null)
        {
            return;
        }

        if (horizontal)
        {
            m_ParentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
        }

        if (vertical)
        {
            m_ParentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        }
    }
}
