/*
 * Runs the coin shop panel: it shows the balance, starts a purchase for the tapped product and, on
 * success, adds the coins with a counting label and a flying coin. TouchButton stores the tapped
 * button and passes its sibling index to GlobalFunction.purchase with a callback that reads the
 * amount from the button's "Preview/NumberOfCoin" Text. addCoin saves the coins, refreshes a
 * CoinController, counts the shop label up and launches a clone of collectedCoinSimulate toward
 * the coin icon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ShopCoinController : MonoBehaviour
{
    Text m_NumberOfCoinTxt;
    Transform m_iconTarget;

    public CollectedCoinController collectedCoinSimulate;
    TextValueCountTo m_ValueCountTo;
    Transform m_btnTransform;

    public UnityEvent onCoinAdd = new UnityEvent();

    // Use this for initialization
    void Start()
    {
        // The layout must contain "Panel/Coins/NumberOfCoins" with a Text and a sibling "Icon",
        // which is where the flying coin lands.
        m_NumberOfCoinTxt = transform.Find("Panel/Coins/NumberOfCoins").GetComponent<Text>();
        m_iconTarget = m_NumberOfCoinTxt.transform.parent.Find("Icon");
        // The template stays hidden; only its clones are shown.
        collectedCoinSimulate.gameObject.SetActive(false);

        updateCoinUI();

        // This is added after the first updateCoinUI, which passes time 0 and so never uses it.
        m_ValueCountTo = m_NumberOfCoinTxt.gameObject.AddComponent<TextValueCountTo>();

        
    }

    public void TouchButton(Transform buttonTransform)
    {
        // Kept in a field because the purchase callback and addCoin both read the last tapped
        // button; a new tap before the callback replaces it.
        m_btnTransform = buttonTransform;
        UnityEvent onPurchased = new UnityEvent();
        onPurchased.AddListener(()=>{
            addCoin(int.Parse(m_btnTransform.Find("Preview/NumberOfCoin").GetComponent<Text>().text));

        });
        GlobalFunction.purchase(buttonTransform.GetSiblingIndex(), onPurchased);
    }


    public void addCoin(int num)
    {
        GamePref.addCoin(num);
        var coinController = FindObjectOfType<CoinController>();
        if(coinController != null)
        {
            coinController.updateUI();
        }
        // Arguments are time 1.5 and delay 0.6, so the label starts counting 0.6 s after the
        // purchase and lands at 2.1 s.
        updateCoinUI(1.5f, 0.6f);
        onCoinAdd.Invoke();

        // The clone is parented to the shop and deletes itself after its 0.7 s propel time.
        var collectedCoin = Instantiate(collectedCoinSimulate.transform, transform);
        var controller = collectedCoin.GetComponent<CollectedCoinController>();
        Debug.Log(controller);
        var preview = m_btnTransform.Find("Preview");
        controller.collectedCoinAnimation(controller.transform, preview, m_iconTarget, 1.2f, 0.4f, 0.7f, true);
    }

    void updateCoinUI(float time = 0, float delay = 0)
    {
        if (m_NumberOfCoinTxt == null)
        {
            return;
        }
        if (time != 0)
        {
            m_ValueCountTo.newValueTo(GamePref.getCoin(),time,delay);
            StartCoroutine(updateCoinLabelSize(time));
            
        }
        else
        {
            m_NumberOfCoinTxt.text = GamePref.getCoin().ToString();
            // Size 0 relative to anchors makes the coin box match its anchor span.
            m_NumberOfCoinTxt.transform.parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
        }
    }
    IEnumerator updateCoinLabelSize(float time)
    {
        yield return new WaitForSeconds(time);
        m_NumberOfCoinTxt.transform.parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
    }
    public void close()
    {
        this.gameObject.SetActive(false);
    }

    public void show()
    {
        updateCoinUI();
        // Moving to last sibling draws the shop above the other children of its parent.
        transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        Animation m_Animation=GetComponent<Animation>();
        // Rewinding to 0 replays "Anim" from the start on every show.
        m_Animation["Anim"].normalizedTime = 0;
        m_Animation.Play("Anim");
    }
}
