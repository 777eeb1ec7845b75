/*
 * Runs the in-game item panel with four slots: "shield", "health", "freeze" and "superarrow". The
 * touched methods buy an effect for the price parsed from the slot's Text and charge only when the
 * player method reports success. The take methods add one stored item, fly the picked-up object to
 * its slot and refresh the counts after the flight. updateUI writes each count from GamePref into
 * its slot; a count of 0 dims the icon and disables its ButtonLurchController. Coin displays are
 * refreshed or shaken through every CoinController in the scene.
 */
using UnityEngine;
using UnityEngine.UI;


public class ItemPanelController : MonoBehaviour {

    PlayingSceneController m_SceneController;
    // Use this for initialization
    void Start()
    {
        m_SceneController = FindObjectOfType<PlayingSceneController>();
        updateUI();
    }

    public void touchedShield()
    {
        // The price is the first Text found under the slot, parsed as an integer; a non-numeric
        // label throws FormatException.
        var num = int.Parse(transform.Find("shield").GetComponentInChildren<Text>().text);
        // For example, 40 coins against a price of 50 shakes the coin displays and buys nothing,
        // while 60 coins with a successful addShield leaves 10.
        if (GamePref.getCoin() >= num)
        {
            // Coins are deducted only when addShield returns true, so a refused effect costs
            // nothing.
            if (m_SceneController.player.addShield(false,5))
            {
                GamePref.addCoin(-num);
                updateCoinUI();
            }
        }
        else
        {
            notEnoughCoin();
        }
        
    }

    public void touchedHealth()
    {
        var num = int.Parse(transform.Find("health").GetComponentInChildren<Text>().text);

        if(GamePref.getCoin()>=num)
        {
            if (m_SceneController.player.addHealth(100))
            {
                GamePref.addCoin(-num);
                updateCoinUI();
            }
        }
        else
        {
            notEnoughCoin();
        }
        
    }

    public void touchedFreeze()
    {
        var num = int.Parse(transform.Find("freeze").GetComponentInChildren<Text>().text);

        if (GamePref.getCoin() >= num)
        {
            if (m_SceneController.player.freezeEnemy(false))
            {
                GamePref.addCoin(-num);
                updateCoinUI();
            }
        }
        else
        {
            notEnoughCoin();
        }
    }

    public void touchedSA()
    {
        var num = int.Parse(transform.Find("superarrow").GetComponentInChildren<Text>().text);

        if (GamePref.getCoin() >= num)
        {
            if (m_SceneController.player.superArrow())
            {
                GamePref.addCoin(-num);
                updateCoinUI();
            }
        }
        else
        {
            notEnoughCoin();
        }
    }




    public void takeHealthItem(Transform item, float time)
    {
        GamePref.addHealth(1);
        takeItem(item, transform.Find("health"), time);
        // The refresh is delayed by time, the length of the flight, so the count changes as the
        // item arrives.
        Invoke("updateUI", time);
    }

    public void takeShieldItem(Transform item, float time)
    {
        GamePref.addShield(1);
        takeItem(item, transform.Find("shield"), time);
        Invoke("updateUI", time);
    }

    public void takeFreezeItem(Transform item, float time)
    {
        GamePref.addFreeze(1);
        takeItem(item, transform.Find("freeze"), time);
        Invoke("updateUI", time);
    }

    public void takeSuperArrowItem(Transform item,float time)
    {
        GamePref.addSA(1);
        takeItem(item,transform.Find("superarrow"), time);
        Invoke("updateUI", time);
    }

    public void takeItem(Transform item, Transform target, float time)
    {
        // Removing the physics parts first keeps gravity and collisions from acting against the
        // tween.
        Destroy(item.GetComponent<Rigidbody2D>());
        Destroy(item.GetComponent<BoxCollider2D>());
        iTween.MoveTo(item.gameObject, iTween.Hash("position", target.position, "easeType", "linear", "time", time));
        
        // The item is destroyed when the tween ends.
        Destroy(item.gameObject, time);
    }

    void updateCoinUI()
    {
        var coinControllers = FindObjectsOfType<CoinController>();
        foreach (var e in coinControllers)
        {
            e.updateUI();
        }
    }

    void notEnoughCoin()
    {
        var coinControllers = FindObjectsOfType<CoinController>();
        foreach (var e in coinControllers)
        {
            // A shake of 8 units on x and y for 0.5 s signals too few coins.
            iTween.ShakePosition(e.gameObject, new Vector2(8, 8), 0.5f);
        }
    }

    public void updateUI()
    {
        updateShield();
        updateHealth();
        updateFreeze();
        updateSA();
    }

    void updateShield()
    {
        var item = transform.Find("shield");
        if(item==null)
        {
            return;
        }

        int num = GamePref.getShield();
        updateUI(item, num);
        
    }

    void updateHealth()
    {
        var item = transform.Find("health");
        if (item == null)
        {
            return;
        }
        int num = GamePref.getHealth();
        updateUI(item, num);
     
    }

    void updateFreeze()
    {
        var item = transform.Find("freeze");
        if (item == null)
        {
            return;
        }
        int num = GamePref.getFreeze();
        updateUI(item, num);
         
    }

    void updateSA()
    {
        var item = transform.Find("superarrow");
        if (item == null)
        {
            return;
        }
        int num = GamePref.getSA();
        updateUI(item, num);
        
    }

    void updateUI(Transform item, int num)
    {
        // Each slot needs a "number/text" Text, an "icon" Image and a ButtonLurchController on
        // itself, or these lookups throw NullReferenceException.
        var numTxt = item.Find("number/text").GetComponent<Text>();
        numTxt.text = num.ToString();
        var icon = item.Find("icon").GetComponent<Image>();
        var lurch = item.GetComponent<ButtonLurchController>();
        // Zero or negative counts set icon alpha 0.3 and disable the lurch, so presses stop
        // animating and raising onTouched; otherwise alpha returns to 1.
        if (num<=0)
        {
            lurch.enabled = false;
            float alpha = 0.3f;
            icon.color = changeAlpha(icon.color, alpha);

        }
        else
        {
            lurch.enabled = true;
            float alpha = 1;
            icon.color = changeAlpha(icon.color, alpha);
        }
        
    }

    Color changeAlpha(Color color,float num)
    {
        return new Color(color.r,color.g,color.b,num);
    }

    public void showPanel(bool active)
    {
       
       
        // The if has no braces and covers the whole foreach, so children are toggled only while
        // the Animator's "show" is false.
        if(!GetComponent<Animator>().GetBool("show"))
        foreach (Transform child in transform)
        {
           child.gameObject.SetActive(active);
        }
    }

    public void _showPanel()
    {
        showPanel(true);
    }

    public void _hidePanel()
    {
        showPanel(false);
    }
}
