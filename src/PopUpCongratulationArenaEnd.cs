/*
 * Result pop-up for a rank change. Depending on the title index and whether an old image is given,
 * Show lays out an old and new rank pair with an arrow, or a single unlock view. Any rewards are
 * rendered as a centred row, and for title index 0 the arena reward for the selected rank type is
 * claimed. When the rank dropped through inactivity, rewards are hidden and an expiry note is
 * shown. Closing refreshes resources and then runs the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using EvneLin;

public class PopUpCongratulationArenaEnd : PopUpBase2
{
    public GameObject objExpired;
    public Text txtExpired;

    public Image nameTitle;
    public Sprite[] spriteNameTitle;    
    public Text nameRankOld;
    public Image imageRankOld;
    public Text nameRankNew;
    public Image imageRankNew;
    public Text nameRankUnlock;
    public Image imageRankUnlock;
    public Image iconRankDownUp;
    public Sprite[] spriteRankDownUp;
    public Animator animShow;
    public HorizontalLayoutGroup hlg;
    public ListBase listRewards;   
    System.Action OnClosePopUp;
    static PopUpCongratulationArenaEnd _instance;    
    public float itemWidth = 100f;
    
    public static PopUpCongratulationArenaEnd instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Utils.FindSceneObjectsOfTypeAll<PopUpCongratulationArenaEnd>()[0];
            }
            return _instance;
        }
    }   

    public void Show(JsonData data, string nameOld, string imageOld, string nameNew, string imageNew, int rankUp, int indexSpriteNameTitle, System.Action onClose = null, bool isExpired = false)
    {
        // Input is blocked before the pop-up opens.
        GUIManager2.instance.BlockInputFor(1);
        Open();
        imageRankOld.gameObject.SetActive(true);
        imageRankNew.gameObject.SetActive(true);
        imageRankUnlock.gameObject.SetActive(false);
        iconRankDownUp.gameObject.SetActive(true);
        nameRankOld.text = nameOld;        
        nameRankNew.text = nameNew;
        nameTitle.sprite = spriteNameTitle[indexSpriteNameTitle];
        // Title 0 uses arena rank sprites from Rank/SampleSize, and rankUp indexes
        // spriteRankDownUp to pick the arrow.
        if(indexSpriteNameTitle == 0)
        {
            imageRankOld.sprite = Resources.Load<Sprite>("Prefabs/GUI2/Rank/SampleSize/" + imageOld);
            imageRankNew.sprite = Resources.Load<Sprite>("Prefabs/GUI2/Rank/SampleSize/" + imageNew);
            iconRankDownUp.sprite = spriteRankDownUp[rankUp];
        }
        else if (string.IsNullOrEmpty(imageOld))
        {
            // An empty old image switches to the single unlock view, hiding the old/new pair and
            // the arrow.
            imageRankOld.gameObject.SetActive(false);
            imageRankNew.gameObject.SetActive(false);
            imageRankUnlock.gameObject.SetActive(true);
            iconRankDownUp.gameObject.SetActive(false);
            nameRankUnlock.text = nameNew;
            imageRankUnlock.sprite = Resources.Load<Sprite>("Prefabs/GUI2/Vip/" + imageNew);
        }
        else
        {
            // Otherwise both images come from the Vip folder and the arrow always uses
            // spriteRankDownUp[0].
            imageRankOld.sprite = Resources.Load<Sprite>("Prefabs/GUI2/Vip/" + imageOld);
            imageRankNew.sprite = Resources.Load<Sprite>("Prefabs/GUI2/Vip/" + imageNew);
            iconRankDownUp.sprite = spriteRankDownUp[0];
        }
        // Rewards are shown only when data has entries and the rank did not expire; otherwise
        // RenderList is called with null.
        if (data != null && data.Count > 0 && !isExpired)
        {
            listRewards.RenderList(data);
            // Same centring as in PopUpCongratulation: x = (-count * spacing / 2 + itemWidth / 2)
            // times the list's x scale.
            this.listRewards.transform.localPosition = new Vector3((-this.listRewards.listData.Count * this.hlg.spacing / 2f + itemWidth / 2f) * this.listRewards.transform.localScale.x, this.listRewards.transform.localPosition.y, this.listRewards.transform.localPosition.z);
        }
        else
        {
            listRewards.RenderList(null);
        }
        animShow.Play("Show");
        PlayAnimShowList();
        if(indexSpriteNameTitle == 0)
        {
            // The claim happens when the pop-up is shown, not when it closes.
            FirebaseMP.ClaimReward(FirebaseMP.selectedRankType);
        }
        OnClosePopUp = onClose;
        objExpired.SetActive(isExpired);
        if (isExpired)
        {
            // Config "expire" is in minutes, converted to days and rounded up: 10080 gives 7 days,
            // 10081 gives 8.
            txtExpired.text = "Your rank was decreased due to inactivity in Arena (more than <color=yellow>" + Mathf.CeilToInt((float)System.TimeSpan.FromMinutes(ConfigManager.CONFIG_Arena["time"]["expire"].ToFloat()).TotalDays) + " days</color>)";
        }
    }

    public override void Open(Callback_onClose onClose = null, params object[] onClose_params)
    {
        base.Open(onClose, onClose_params);
    }

    public override void Close()
    {
        base.Close();
        TopBar.instance.RefreshResource();
        if (OnClosePopUp != null)
        {
            OnClosePopUp();
        }
    }

    public void PlayAnimShowList()
    {
        // Same stagger as PopUpCongratulation: 0.5 s, then 0.3 s more per item, added to the
        // existing delays.
        float delayDefault = 0.5f;
        for (int i = 0; i < listRewards.items.Count; i++)
        {
            var tweens = listRewards.items[i].GetComponentsInChildren<UITweener>();
            foreach (var tween in tweens)
            {                
                tween.delay += delayDefault;
                tween.PlayFromStart();
            }
            listRewards.items[i].GetComponent<AutoAudio>().delay += delayDefault;
            delayDefault += 0.3f;
        }
    }
}
