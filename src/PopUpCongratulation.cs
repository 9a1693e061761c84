/*
 * Reward pop-up. The Show overloads turn a single item, a dictionary of item ids and quantities,
 * or item config into a JSON list of icon and "xN" value entries. That list is rendered as a
 * centred row, the show animation plays with each reward appearing in turn, and clicks are blocked
 * briefly. Closing reports the DoneFirstCube tutorial action, refreshes resources and runs the
 * callback given to Show.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;
using EvneLin;

public class PopUpCongratulation : PopUpBase2
{
    public Animator animShow;
    public HorizontalLayoutGroup hlg;
    public ListBase listRewards;
    static PopUpCongratulation _instance;
    public float itemWidth = 100f;
    /// <summary>
    /// Replaced on every Show, so a Show without a callback clears the previous one.
    /// </summary>
    public System.Action OnClosePopUp;
    public GameObject blockClick;

    public static PopUpCongratulation instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Utils.FindSceneObjectsOfTypeAll<PopUpCongratulation>()[0];
            }
            return _instance;
        }
    }

    public void Show(string itemId, int quantity, System.Action onClose = null)
    {
        JsonData jd = JsonMapper.ToObject("[]");
        JsonData item = new JsonData();
        item["icon"] = itemId;
        item["value"] = "x" + quantity;
        jd.Add(item);
        this.Show(jd, false, onClose);
    }

    public void Show(System.Collections.Generic.Dictionary<string, int> itemsIdQuantity, System.Action onClose = null)
    {
        JsonData jd = JsonMapper.ToObject("[]");
        foreach (var kvp in itemsIdQuantity)
        {            
            JsonData item = new JsonData();
            item["icon"] = kvp.Key;
            item["value"] = "x" + kvp.Value;
            jd.Add(item);
        }
        this.Show(jd, false, onClose);
    }

    public void Show(JsonData data, bool isConfig = false, System.Action onClose = null)
    {
        Open();
        this.OnClosePopUp = onClose;
        if (isConfig)
        {
            // Raw item config is first converted with ListBase.ItemsConfigToListData.
            data = ListBase.ItemsConfigToListData(data, "x");
        }
        listRewards.RenderList(data);
        // Centres the row by item count: e.g. 3 items, spacing 120, itemWidth 100 and scale 1 give
        // x = -180 + 50 = -130.
        this.listRewards.transform.localPosition = new Vector3((-this.listRewards.listData.Count * this.hlg.spacing / 2f + itemWidth / 2f) * this.listRewards.transform.localScale.x, this.listRewards.transform.localPosition.y, this.listRewards.transform.localPosition.z);
        animShow.Play("Show");
        PlayAnimShowList();
        TopBar.instance.RefreshResource();
        StartCoroutine(BlockClick());
    }

    IEnumerator BlockClick()
    {
        // Covers input for 0.4 seconds after showing.
        blockClick.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        blockClick.SetActive(false);
    }

    public override void Open(Callback_onClose onClose = null, params object[] onClose_params)
    {
        base.Open(onClose, onClose_params);
    }

    public override void Close()
    {
        base.Close();
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.DoneFirstCube);
        TopBar.instance.RefreshResource();
        if (OnClosePopUp != null)
        {
            OnClosePopUp();
        }
    }

    public void PlayAnimShowList()
    {
        float delayDefault = 0.5f;
        for (int i = 0; i < listRewards.items.Count; i++)
        {
            var tweens = listRewards.items[i].GetComponentsInChildren<UITweener>();
            foreach (var tween in tweens)
            {                
                // Added to each tween's and AutoAudio's existing delay; items start at 0.5 s and
                // each next one 0.3 s later (0.5, 0.8, 1.1 and so on).
                tween.delay += delayDefault;
                tween.PlayFromStart();
            }
            listRewards.items[i].GetComponent<AutoAudio>().delay += delayDefault;
            delayDefault += 0.3f;
        }
    }
}
