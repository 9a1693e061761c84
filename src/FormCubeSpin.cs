/*
 * Runs the cube spin screen, from its opening through the stop tap to the reward result. OnEnable
 * resets the prompt and flash, gives each spin component its array index, and blocks top bar
 * input. StopSpin sets the static CubeComponentSpin.isStop flag shared by every component and
 * starts the flash. SpinCompleted reads the FormCube.cubeComponentInfoList entry at indexReward,
 * wraps it in a one-element JSON array and returns to FormCube with a congratulation popup.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class FormCubeSpin : FormBase2
{
    public Text txtTapToStop;
    public TweenAlpha twnAlpha_Flash;

    /// <summary>
    /// SpinCompleted reads this entry of FormCube.cubeComponentInfoList, so it must be a valid
    /// index there before the spin completes.
    /// </summary>
    public static int indexReward = 0;

    public CubeComponentSpin[] cubeComponentSpin;

    public static int INDEX_CARD_REWARD;
    public static string idCube = null;

    static FormCubeSpin _instance = null;
    public static FormCubeSpin instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormCubeSpin>()[0];
            }
            return _instance;
        }
    }

    bool compensatedHero = false;

    /// <summary>
    /// Restores top bar input however the form is left, undoing the block set in OnEnable.
    /// </summary>
    void OnDisable()
    {
        TopBar.instance.cgAll.blocksRaycasts = true;
    }

    public void OnEnable()
    {
        AnalyticManager.SetScreen(ScreenName.Cubes_Spin);
        txtTapToStop.text = "TAP TO STOP";
        txtTapToStop.color = Color.white;

        twnAlpha_Flash.enabled = false;
        twnAlpha_Flash.GetComponent<Image>().SetAlpha(0);

        for (int i = 0; i < cubeComponentSpin.Length; i++)
        {
            cubeComponentSpin[i].idCard = i;
        }

        TopBar.instance.cgAll.blocksRaycasts = false;

        txtTapToStop.text = "TAP TO STOP";
        txtTapToStop.color = Color.white;


        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.StartRollingCube);
    }

    public void StopSpin()
    {
        // The flag makes repeated taps do nothing after the first one.
        if (!CubeComponentSpin.isStop)
        {
            CubeComponentSpin.isStop = true;

            TutorialManagerGUI.OnFinishAction(TutorialActionGUI.StopRollingCube);

            PlayAnimStopSpin();

            txtTapToStop.text = "STOPPING...";
            txtTapToStop.SetAlpha(0.5f);
        }

            
    }

    public void SpinCompleted()
    {
        TopBar.instance.cgAll.blocksRaycasts = true;

        int index = indexReward;

        JsonData jdData = JsonMapper.ToObject("[]");
        JsonData jd = new JsonData();
        // A character reward whose saved exp already reaches expLevels[5] is shown as icon "rep"
        // with value "x5000" instead of the character.
        if (FormCube.cubeComponentInfoList[index].type == "character" && ConfigManager.DATA_GAMESAVE["bosses"][FormCube.cubeComponentInfoList[index].key]["exp"].ToFloat() >= ConfigManager.CONFIG_Game["expLevels"][5].ToFloat())
        {
            jd["icon"] = "rep";
            jd["value"] = "x5000";
        }
        else
        {
            jd["icon"] = FormCube.cubeComponentInfoList[index].key;
            jd["value"] = FormCube.cubeComponentInfoList[index].nameDisplay;
            // The "duplicated" field is added only when it is nonzero.
            if (FormCube.cubeComponentInfoList[index].expDuplicated != 0)
            {
                jd["duplicated"] = FormCube.cubeComponentInfoList[index].expDuplicated;
            }
        }

        jdData.Add(jd);
        if (FormCube.cubeComponentInfoList[index].type == "character" && !compensatedHero)
        {
            //notify rateus dialog
            if (ConfigManager.CONFIG_CHARACTERS[FormCube.cubeComponentInfoList[index].key]["rare"].ToString() != "Common")
            {
                PopUpRateUs.instance.Open();
            }
        }
        ChangeForm(FormCube.instance);
        PopUpCongratulation.instance.Show(jdData);
    }

    public void PlayAnimStopSpin()
    {
        twnAlpha_Flash.PlayFromStart();
    }
}
