/*
 * Shows the stored coin total in a child Text, animates it toward the saved value on updateUI, and
 * opens the coin shop on request. Start reads the total from GamePref and attaches a
 * TextValueCountTo to that child Text, so updateUI called before Start does nothing. showShopCoin
 * instantiates the "ShopCoins" prefab under the upper canvas once and reuses it on later calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinController : MonoBehaviour {
    Text m_NumberTxt;
    
    public int coin = 0;
    public int coinAdded = 0;
    TextValueCountTo m_TextValueCountTo;
    ShopCoinController m_ShopCoin;
	// Use this for initialization
	void Start () {
        coin = GamePref.getCoin();
        m_NumberTxt = transform.GetComponentInChildren<Text>();
        m_NumberTxt.text = coin.ToString();
        m_TextValueCountTo = transform.GetComponentInChildren<Text>().gameObject.AddComponent<TextValueCountTo>();

    }

    public void addCoin(int num,float delay = 0)
    {
        // coinAdded only accumulates; the displayed target is reread from GamePref, not taken from
        // num.
        coinAdded += num;
        updateUI(delay);
        
    }

    public void updateUI(float delay = 0,float time= 0.6f)
    {
        if (m_TextValueCountTo != null)
        {
            m_TextValueCountTo.newValueTo(GamePref.getCoin(),time,delay);
        }
    }

    public void showShopCoin()
    {
        if(m_ShopCoin == null)
        {
            var shopCoin = Instantiate(Resources.Load("ShopCoins", typeof(Transform)) as Transform, UniGOFunc.upperCanvas().transform);
            m_ShopCoin = shopCoin.GetComponent<ShopCoinController>();
        }
        m_ShopCoin.show();
       
    }
}
