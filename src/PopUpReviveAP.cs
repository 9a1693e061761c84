/*
 * Runs a timed revive offer after the player's character dies. Open records the death time, slows
 * the game and prices the gold option, and Update counts the seconds down until it cancels and
 * declares char1 the winner. The player can pay gold or watch a rewarded video instead. The video
 * path is asynchronous, so the ad callback and OnApplicationFocus share queued flags, and
 * HandleAppFocus acts on them once the app has focus. Each successful path ends in Revive on
 * char0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class PopUpReviveAP : MonoBehaviour
{
    /// <summary>
    /// Revive sets this to true, but only outside the editor and the debug login.
    /// </summary>
    public bool used = false;
    public Text txtTime;
    public Text txtVideoHP;
    public Text txtGoldHP;
    public Text txtGoldPrice;
    public TweenColor twnColorGold;
    private bool clickedVideo = false;
    private int reviveTime = 10;
    private float deadTime;
    private float videoHP = 0.4f;
    private float goldHP = 0.7f;
    public int goldPrice = 1000;
    private bool isAppFocused = false;
    private bool queuedForCancel = false;
    private bool isQueuedVideoReward = false;

    public void OnClickVideo()
    {
        OnClickVideoReward();
    }

    public void OnClickGold()
    {

        // The editor and the debug login skip both this balance check and the charge below.
        if (Application.platform == RuntimePlatform.WindowsEditor || ConfigManager.isLoggedInDebug || ConfigManager.DATA_GAMESAVE["gold"].ToInt() >= goldPrice)
        {

            if (Application.platform != RuntimePlatform.WindowsEditor && ConfigManager.isLoggedInDebug == false)
            {
                ConfigManager.AddCurrency(CurrencyType.gold, -goldPrice, true, ItemSource.GalaxyReviveAP);
            }
            Close();
            Revive(goldHP);
            ConfigManager.SaveGame();
            AnalyticManager.Instance.ReportEvent("REVIVE_AP_GOLD", string.Empty);
        }
        else
        {
            // When there is not enough gold, only the price tween plays and the popup stays open.
            twnColorGold.PlayFromStart();
        }
    }

    public void OnClickCancel()
    {
        try
        {
            Debug.Log("AP_VIDEO_REVIVE POPUP CANCEL");
            GameManager.instance.SetWin(GameManager.instance.char1);

            Close();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    public void Revive(float healthPerc)
    {
        if (Application.platform != RuntimePlatform.WindowsEditor && ConfigManager.isLoggedInDebug == false)
        {
            used = true;
        }

        GameManager.instance.char0.Revive(healthPerc);
    }

    public void Open()
    {
        clickedVideo = false;
        AdmobManager.Instance.RequestRewardBasedVideo();
        isQueuedVideoReward = false;
        queuedForCancel = false;
        // realtimeSinceStartup ignores Time.timeScale, so the countdown in Update runs in real
        // seconds.
        deadTime = Time.realtimeSinceStartup;

        GameManager.instance.PlaySlowMotionEffect(0.01f, reviveTime);

        gameObject.SetActive(true);

        // The price grows with aiPowerRating as a share of maxAIPowerRating. For example, mult 1,
        // min 500, max 1000 and perc 0.5 give ceil(1 * (500 + 500)) = 1000 gold.
        var perc = (float)GameManager.aiPowerRating / ConfigManager.maxAIPowerRating;
        goldPrice = Mathf.CeilToInt(ConfigManager.goldCostMult_GalaxyReviveAP * (ConfigManager.rewardGalaxyMinGold + ConfigManager.rewardGalaxyMaxGold * perc));
        this.txtGoldPrice.text = goldPrice.ToString();
    }

    public void Close()
    {
        Debug.Log("AP_VIDEO_REVIVE POPUP CLOSE");
        gameObject.SetActive(false);
    }


    // Use this for initialization
    void Start()
    {
        this.txtVideoHP.text = Mathf.RoundToInt(this.videoHP * 100) + "% HP";
        this.txtGoldHP.text = Mathf.RoundToInt(this.goldHP * 100) + "% HP";
    }

    // Update is called once per frame
    void Update()
    {
        // With reviveTime 10 and 3.2 s gone, the label shows ceil(6.8) = 7. After 10 s the offer
        // cancels, and Close deactivates the object so Update stops running.
        if (Time.realtimeSinceStartup > deadTime + reviveTime)
        {
            OnClickCancel();
        }
        else
        {
            txtTime.text = (Mathf.CeilToInt(Mathf.Clamp(reviveTime - (Time.realtimeSinceStartup - deadTime), 0, reviveTime)) + "");
        }
    }

    public void OnClickVideoReward()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            Close();
            // In the editor, a finished video is simulated by queuing the reward and faking the
            // focus event.
            isQueuedVideoReward = true;
            OnApplicationFocus(true);
        }
        else
        {
            if (AdmobManager.Instance.CheckVideo())
            {
                clickedVideo = true;
                AdmobManager.Instance.ShowRewardBasedVideo(OnFinishVideoReward);
            }
            else
            {
                // If the ad is not ready, another load is requested and the popup stays open.
                AdmobManager.Instance.RequestRewardBasedVideo();
                ConfigManager.ShowToast("Video is not yet loaded.");
            }
        }
    }

    void OnFinishVideoReward(AdsCallback ac)
    {
        // Any result other than Finished queues a cancel instead. If the app does not have focus
        // yet, OnApplicationFocus handles the queued flags later.
        if (ac != null)
        {
            if (ac.result == AdsResult.Finished)
            {
                isQueuedVideoReward = true;
                if (isAppFocused)
                {
                    HandleAppFocus(true);
                }
            }
            else
            {
                queuedForCancel = true;
                if (isAppFocused)
                {
                    HandleAppFocus(true);
                }
            }
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        isAppFocused = focus;
        HandleAppFocus(focus);
    }
    private void HandleAppFocus(bool focus)
    {
        if (focus)
        {
            // The popup is hidden on return from the ad, even when the reward was not earned.
            if (clickedVideo && gameObject.activeSelf)
            {
                Close();
            }

            if (isQueuedVideoReward)
            {
                this.isQueuedVideoReward = false;
                // The coroutine runs on GameManager because this object may already be inactive,
                // and a coroutine cannot start on an inactive object.
                GameManager.instance.StartCoroutine(DelayReviveVideo());
                AnalyticManager.ReportEventParam("VideoAds", "Location", VideoAdsLocation.APGalaxyRevive.ToString());
            }
            else if (queuedForCancel)
            {
                OnClickCancel();
            }
        }
    }

    IEnumerator DelayReviveVideo()
    {
        // The revive waits for one physics step before it happens.
        yield return new WaitForFixedUpdate();
        this.Revive(this.videoHP);
    }
}
