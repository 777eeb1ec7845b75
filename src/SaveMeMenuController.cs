/*
 * Shows a timed revive offer that the player can accept by paying coins or by watching a rewarded
 * ad. startUI builds a 10-second countdown whose end calls closeMenu. A purchase raises
 * onBuyComplete, and closing without one raises onClose. The bought and buying flags stop
 * closeMenu while an ad is pending or after a purchase, and raycastTarget switches input on the
 * menu's graphics except those marked with ChangeExclude.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using GoogleMobileAds.Api;

public class SaveMeMenuController : MonoBehaviour
{
    private Animator animator;

    private CountdownController countdown;

    /// <summary>
    /// Set by buyComplete and reset in startUI; closeMenu does nothing while it is true.
    /// </summary>
    private bool bought = false;

    /// <summary>
    /// True from the ad request until its success or failure callback arrives.
    /// </summary>
    private bool buying = false;

    private int coinCost = 500;

    private void Awake()
    {
    }

    public UnityEvent onBuyComplete;

    public UnityEvent onClose;

    public void startUI()
    {
        this.gameObject.SetActive(true);
        //Countdown
        Text timeText = this.transform.Find("Panel/Time/Value").GetComponent<Text>();
        // Removes any earlier countdowns before adding a new one, so a reopened menu does not keep
        // an old timer that could also call closeMenu.
        foreach (CountdownController oldCountdown in timeText.GetComponents<CountdownController>())
            Destroy(oldCountdown);
        countdown = timeText.gameObject.AddComponent<CountdownController>();
        countdown.duration = 10f;
        countdown.onCountFinish = new UnityEvent();
        countdown.onCountFinish.AddListener(this.closeMenu);
        countdown.resetTime();

        if (this.animator == null)
            this.animator = GetComponent<Animator>();
        animator.SetBool("show", true);
        bought = false;
        raycastTarget(true);
    }

    public void buyByCoin()
    {
        // Deducts 500 only when the balance covers it; otherwise the coin displays shake and
        // nothing else changes.
        if (GamePref.getCoin() >= coinCost)
        {
            GamePref.addCoin(-coinCost);
            this.buyComplete();
            this.updateCoinUI();
        }
        else
        {
            this.notEnoughCoin();
        }
    }

    public void buyByAds()
    {
        UnityEvent rewardComplete = new UnityEvent();
        rewardComplete.AddListener(this.buyByAdsComplete);
        UnityEvent rewardCloseUnfinished = new UnityEvent();
        rewardCloseUnfinished.AddListener(this.buyByAdsFailed);
        GlobalFunction.saveMeRequest(rewardComplete, rewardCloseUnfinished);
        buying = true;
        // Clearing onCountFinish and restarting the timer means the countdown cannot close the
        // menu while the ad is running.
        countdown.onCountFinish = new UnityEvent();
        countdown.resetTime();
    }

    public void buyByAdsComplete()
    {
        buying = false;
        this.buyComplete();
    }

    public void buyByAdsFailed()
    {
        buying = false;
        // A failed ad restores the 10-second timeout with closeMenu attached, so the player can
        // still choose again.
        this.countdown.duration = 10f;
        this.countdown.onCountFinish = new UnityEvent();
        countdown.onCountFinish.AddListener(this.closeMenu);
        countdown.resetTime();
    }

    public void buyComplete()
    {
        bought = true;
        this.animator.SetBool("show", false);
        countdown.onCountFinish = new UnityEvent();
        countdown.resetTime();
        // A coroutine cannot start on an inactive object, so the 1-second delayed hide is used
        // only when the menu is active; otherwise it is deactivated at once.
        if (this.gameObject.activeInHierarchy && this.gameObject.activeSelf)
        {
            StartCoroutine(this.deactivateGameObject(1f));
        }
        else
        {
            this.gameObject.SetActive(false);
        }
        onBuyComplete.Invoke();
        this.raycastTarget(false);
    }

    IEnumerator deactivateGameObject(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.gameObject.SetActive(false);
    }

    public void closeMenu()
    {
        // Skipped while an ad is pending or after a purchase, so onClose can never follow
        // onBuyComplete.
        if (buying || bought)
            return;
        this.gameObject.SetActive(false);
        countdown.onCountFinish = new UnityEvent();
        countdown.resetTime();
        onClose.Invoke();
        this.raycastTarget(false);
    }

    private void updateCoinUI()
    {
        foreach (CoinController coin in FindObjectsOfType<CoinController>())
        {
            coin.updateUI(0f, 0.6f);
        }
    }

    private void notEnoughCoin()
    {
        foreach (CoinController coin in FindObjectsOfType<CoinController>())
        {
            iTween.ShakePosition(coin.gameObject, new Vector2(8f, 8f), 0.5f);
        }
    }

    private void raycastTarget(bool raycast)
    {
        Text[] texts = this.GetComponentsInChildren<Text>(true);
        foreach (Text text in texts)
        {
            // Graphics carrying a ChangeExclude component keep their current raycast setting.
            if(text.GetComponent<ChangeExclude>() == null)
                text.raycastTarget = raycast;
        }
        Image[] images = this.GetComponentsInChildren<Image>(true);
        foreach (Image image in images)
        {
            if (image.GetComponent<ChangeExclude>() == null)
                image.raycastTarget = raycast;
        }
    }

}
