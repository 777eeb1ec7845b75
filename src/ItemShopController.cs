/*
 * Sells one stored item of four kinds for a fixed 50 coins each, adding to GamePref counts. Every
 * buy checks the balance, adds the item, subtracts the price and refreshes all ItemPanelController
 * and CoinController displays. With too few coins it shakes the coin displays instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemShopController : MonoBehaviour
{

    /// <summary>
    /// Prices are fixed here, not read from labels as the in-game panel does.
    /// </summary>
    private int cost_shield = 50;
    private int cost_health = 50;
    private int cost_freeze = 50;
    private int cost_sa = 50;



    // Use this for initialization
    void Start()
    {

    }

    public void buyShield()
    {
        
        // Exactly 50 coins is enough, since >= lets the balance reach 0.
        if (GamePref.getCoin() >= cost_shield)
        {
            GamePref.addShield(1);
            GamePref.addCoin(-cost_shield);
            updateCoinUI();
        }
        else
        {
            notEnoughCoin();
        }
        
    }

    public void buyHealth()
    {
        
        if (GamePref.getCoin() >= cost_health)
        {
            GamePref.addHealth(1);
            GamePref.addCoin(-cost_health);
            updateCoinUI();
        }
        else
        {
            notEnoughCoin();
        }
       
    }

    public void buyFreeze()
    {
        
        if (GamePref.getCoin() >= cost_freeze)
        {
            GamePref.addFreeze(1);
            GamePref.addCoin(-cost_freeze);
            updateCoinUI();
        }
        else
        {
            notEnoughCoin();
        }
        
    }

    public void buySA()
    {
        
        if (GamePref.getCoin() >= cost_sa)
        {
            GamePref.addSA(1);
            GamePref.addCoin(-cost_sa);
            updateCoinUI();
        }
        else
        {
            notEnoughCoin();
        }
        
    }

    void notEnoughCoin()
    {
        var coinControllers = FindObjectsOfType<CoinController>();
        foreach (var e in coinControllers)
        {
            iTween.ShakePosition(e.gameObject, new Vector2(8, 8), 0.5f);
        }
    }

    void updateCoinUI()
    {
        // Item panels are refreshed first, then coin totals, in the same call.
        var itemPanels = FindObjectsOfType<ItemPanelController>();
        foreach (var e in itemPanels)
        {
            e.updateUI();
        }
        var coinControllers = FindObjectsOfType<CoinController>();
        foreach (var e in coinControllers)
        {
            e.updateUI();
        }
    }

}
