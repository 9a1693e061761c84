/*
 * Shows a promotional pack pop-up. It picks a pack id from a static pool, fills the name,
 * description, price, icon and reward list from config, and buys the pack's sku when the player
 * taps buy. RefreshPool builds the pool from the days since first launch, the last saved promo
 * pack id and a per-session show counter. TryShow resets that counter on daily launch, records the
 * purchase location and calls Show, which updates the counter and rebuilds the pool for the next
 * call. A coroutine keeps a countdown to the saved next refresh time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class PopUpStarterPack : PopUpBase2
{
    public GameObject objSpecialStarterDay;
    public bool isAlreadyShown;

    public static string idPack;

    public Text textName;

    public Text textInfo;

    public Text textPrice;

    public Image imagePack;

    public ListBase listReward;

    public Text textTimeCountdown;

    public Button buttonBuy;
    
    private static PopUpStarterPack _instance;
    /// <summary>
    /// Caches the first PopUpStarterPack returned by the scene lookup helper on first access; later
    /// accesses reuse it.
    /// </summary>
    public static PopUpStarterPack instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpStarterPack>()[0];
            }
            return _instance;
        }
    }

    /// <summary>
    /// Each enable starts a new countdown loop.
    /// </summary>
    public void OnEnable()
    {
        StartCoroutine(TimeCountdown());
    }

    /// <summary>
    /// Candidate pack ids for TryShow; duplicates raise that id's chance in the random pick.
    /// </summary>
    public static List<string> pool;
    /// <summary>
    /// Set to the last saved pack id once the starter period is over; TryShow then flags that id as
    /// discounted.
    /// </summary>
    private static string discountedDailyId;
    private static bool isDiscounted = true;

    public static void RefreshPool()
    {
        pool = new List<string>();

        int daysFromFirstLaunch = ConfigManager.GetDaysFromFirstLaunch();
        JsonData starterPacksConfig = ConfigManager.CONFIG_Game["starterPacks"];
        // For example, with 7 configured starter packs, days up to 7 count as the starter period,
        // and day 7 also turns on the special-day object.
        bool isStarterPack = daysFromFirstLaunch <= starterPacksConfig.Count;

        // Takes the last element of the saved promo packIds list.
        string lastPackBought = ConfigManager.DATA_GAMESAVE["promo"]["packIds"][ConfigManager.DATA_GAMESAVE["promo"]["packIds"].Count - 1].ToString();
        if (!string.IsNullOrEmpty(lastPackBought))
        {
            pool.Add(lastPackBought);
        }

        if (isStarterPack)
        {
            if (daysFromFirstLaunch == starterPacksConfig.Count && instance != null)
            {
                instance.objSpecialStarterDay.SetActive(true);
            }
        }
        else
        {
            discountedDailyId = lastPackBought;
            // While the session counter is below 2, the pool is just the last pack, added twice in
            // total; after that it holds every promo_pack key except that one and any key
            // containing "starter".
            if (ConfigManager.DATA_GAMESAVE["iapPopUp"]["totalShown"].ToInt() < 2)
            {
                pool.Add(lastPackBought);
            }
            else
            {
                for (int i = 0; i < ConfigManager.CONFIG_Equips["promo_pack"].Count; i++)
                {
                    string key = ExtensionMethods.GetKeyByIndex(ConfigManager.CONFIG_Equips["promo_pack"], i);
                    if (key == lastPackBought || key.Contains("starter")) continue;
                    pool.Add(key);
                }
            }
        }
    }

    public static void InitSession()
    {
        // Resets the per-session show counter that RefreshPool compares against 2, and saves at
        // once.
        ConfigManager.DATA_GAMESAVE["iapPopUp"]["totalShown"] = 0;
        ConfigManager.SaveGame();
    }

    public static void Validate()
    {
        // Builds the pool only when none exists yet; later rebuilds happen in Show.
        if (pool == null) RefreshPool();
    }

    public static bool TryShow(IAP_PopUp_Location location)
    {
        if (instance.isAlreadyShown) return false;
        if (ConfigManager.isOnGUITutorial || !TutorialManagerGUI.isTutDone("E3a")) return false;
        // default(IAP_PopUp_Location) is the enum's zero value, so a location left unset also
        // starts a new session.
        if (location == IAP_PopUp_Location.dailyAppLaunch || location == default(IAP_PopUp_Location))
        {
            InitSession();
        }
        Validate();
        // Showing after a match clears GameManager's pending sale flag.
        if (location == IAP_PopUp_Location.endGameGalaxy || location == IAP_PopUp_Location.endGameVersus)
        {
            GameManager.showSalePopUp = false;
        }
        // Records where the purchase came from; other locations leave Purchaser.currentIAPLocation
        // unchanged.
        switch (location)
        {
            case IAP_PopUp_Location.doneTutUpgrade:
                Purchaser.currentIAPLocation = IAPLocation.PopUpSale_doneTutUpgrade;
                break;
            case IAP_PopUp_Location.dailyAppLaunch:
                Purchaser.currentIAPLocation = IAPLocation.PopUpSale_dailyAppLaunch;
                break;
            case IAP_PopUp_Location.endGameGalaxy:
                Purchaser.currentIAPLocation = IAPLocation.PopUpAfterPlay_galaxy;
                break;
            case IAP_PopUp_Location.endGameVersus:
                Purchaser.currentIAPLocation = IAPLocation.PopUpAfterPlay_versus;
                break;
            default:
                break;
        }
        // The int overload of Random.Range excludes its max, so every pool index can be drawn.
        string packId = pool[UnityEngine.Random.Range(0, pool.Count)];
        // Starter packs and the daily discounted id are flagged as discounted, which makes Show
        // display price rather than fullPrice.
        if (packId.Contains("starter") || (!string.IsNullOrEmpty(discountedDailyId) && discountedDailyId == packId)) {
            isDiscounted = true;
        }
        Debug.Log($"PopUpStarterPack.TryShow: {location.ToString()}; discounted: {isDiscounted}");
        instance.Show(packId);
        return true;
    }

    public void Show(string packId)
    {
        idPack = packId;
        Validate();

        // Updates the session counter before rebuilding the pool, so the next TryShow sees the new
        // count.
        ConfigManager.DATA_GAMESAVE["iapPopUp"].AddOrSetInt("totalShown", 1);
        RefreshPool();

        textName.text = ConfigManager.CONFIG_Equips["promo_pack"][idPack]["name"].ToString();

        textInfo.text = ConfigManager.CONFIG_Equips["promo_pack"][idPack]["desc"].ToString();

        textPrice.text = isDiscounted
            ? ConfigManager.mergedInventoryConfig[idPack]["price"].ToString()
            : ConfigManager.mergedInventoryConfig[idPack]["fullPrice"].ToString();

        // The icon is loaded from Resources by pack id, so the sprite's file name must match the
        // id.
        imagePack.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + idPack);

        listReward.RenderList(ListBase.ItemsConfigToListData(ConfigManager.CONFIG_Equips["promo_pack"][idPack]["content"], "x"), false);

        Open();
    }

    public void OnClickBuy()
    {
        // Closes the pop-up first, then buys the sku; in the Windows editor the store is bypassed
        // and Purchaser.OnIapDone completes the purchase directly.
        Close();

        string sku = ConfigManager.CONFIG_Equips["promo_pack"][idPack]["sku"].ToString();
        
        if (Application.platform == RuntimePlatform.WindowsEditor)
        { 
            Purchaser.OnIapDone(sku);
        }
        else
        {
            Purchaser.Instance.BuyProductID(sku);
        }
    }

    public IEnumerator TimeCountdown()
    {
        // nextRefresh is read as DateTime ticks and compared with server time rather than the
        // device clock; after a one-second wait each run starts a fresh coroutine.
        TimeSpan ts = new DateTime(ConfigManager.DATA_GAMESAVE["promo"]["nextRefresh"].ToLong()) - FirebaseMP.GetServerTime();
        textTimeCountdown.text = ts.ToStringHHMMSS(false);
        yield return new WaitForSeconds(1);
        StartCoroutine(TimeCountdown());
    }
}
