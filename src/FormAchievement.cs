/*
 * Achievement list form. Open fades the form in and calls Refresh, which shows a loading
 * indicator, hides the list and asks GPSManager to sync achievements. The callback renders
 * CONFIG_ACHIEVEMENTS and fades the list back in. Close fades the form out, and OnFinishClosing,
 * as the fade's callback, deactivates it at zero alpha.
 */
using GooglePlayGames;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class FormAchievement : FormBase 
{
    public GameObject loading;

    public TweenAlpha twnAlpha_scrView;
    public CanvasGroup cg_scrView;
    public ListBase listAchievement;

    public AudioClip acGiftOpen;
    public AudioClip acGiftOpenFinish;
    public TweenAlpha twnAlpha_flare;
    public TweenAlpha twnAlpha_form;
    public CanvasGroup cgForm;

    public bool isRefreshed;

    public void OnFinishClosing()
    {
        if (cgForm.alpha <= 0)
        {
            gameObject.SetActive(false);
        }
    }

    public void Refresh()
    {
        loading.gameObject.SetActive(true);

        // Stopping the list fade before zeroing alpha keeps a running tween from raising it again
        // while loading.
        twnAlpha_scrView.enabled = false;
        cg_scrView.alpha = 0f;
        cg_scrView.interactable = false;

        GPSManager.Instance.SyncAchievements(OnAchievementSyncFinish);
    }

    public void OnAchievementSyncFinish(bool success)
    {
        Debug.Log("RENDER LIST ACHIEVEMENT: " + ConfigManager.CONFIG_ACHIEVEMENTS.ToFormatedJson());
        // The list is rendered from config whether or not the sync reported success.
        listAchievement.RenderList(ConfigManager.CONFIG_ACHIEVEMENTS);

        loading.gameObject.SetActive(false);

        twnAlpha_scrView.PlayFromStart();

        cg_scrView.interactable = true;
    }

    public void OnClickGoogle()
    {
        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    public override void Open()
    {
        base.Open();

        cgForm.alpha = 0f;
        twnAlpha_form.PlayForward();
        cgForm.interactable = true;

        Refresh();

        GUIManager.instance.ShowChars(false);
        GUIManager.instance.DisableStartButton();
    }

    public override void Close()
    {
        base.Close();
        twnAlpha_form.PlayReverse();
        cgForm.interactable = false;

        Debug.Log("Closing form achievement");
    }
}
