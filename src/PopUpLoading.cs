/*
 * Loading overlay that blocks input, spins an icon in 90-degree steps and hides itself after seven
 * seconds unless a caller hides it first.
 */
using System.Collections;
using EvneLin;
using UnityEngine;
using UnityEngine.UI;

public class PopUpLoading : PopUpBase2
{
    public int timeBackForm;
    public int loadCount;
    /// <summary>
    /// While true, the timeout also navigates back. A caller that sets it false skips that
    /// navigation once.
    /// </summary>
    public bool isBackForm;
    public RectTransform imageLoading;
    private static PopUpLoading _instance;

    public static PopUpLoading instance
    {
        get
        {
            if (_instance == null) _instance = Utils.FindSceneObjectsOfTypeAll<PopUpLoading>()[0];
            return _instance;
        }
    }

    public void OnEnable()
    {
        loadCount = 0;
        GUIManager2.instance.SetInputBlock(true);
        StartCoroutine(LoadFalse());
        StartCoroutine(TweenRotation());
    }

    private IEnumerator LoadFalse()
    {
        yield return new WaitForSeconds(7);
        if (isBackForm)
        {
            TopBar.instance.BackForm();
            if (FormArena.instance.gameObject.activeSelf) PopUpWarning.instance.Show("Network Error", "Please try again later.", 0f, true);
        }
        else
        {
            Debug.Log("???Loading:No Back Form");
            // Only the timeout restores it to true; if the overlay is hidden before then, the
            // false value carries into the next showing.
            isBackForm = true;
        }

        gameObject.SetActive(false);
        GUIManager2.instance.SetInputBlock(false);
    }

    private IEnumerator TweenRotation()
    {
        imageLoading.eulerAngles = new Vector3(0, 0, loadCount);
        loadCount -= 90;
        yield return new WaitForSeconds(0.15f);
        // Restarts itself with no end condition; Unity stops the chain when the object is
        // deactivated.
        StartCoroutine(TweenRotation());
    }

    public void OnDisable()
    {
        GUIManager2.instance.SetInputBlock(false);
        if (PopUpLeaderBoard.instance.gameObject.activeSelf)
        {
            // Lets the leaderboard show its empty or not-scored states after a load ends or times
            // out.
            PopUpLeaderBoard.instance.LoadFalse();
        }
    }
}
