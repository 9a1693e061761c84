/*
 * Rank-up pop-up: Show opens it, sizes the star image by level and copies the name and info texts
 * from the given cards into its own cards, then plays the show animation.
 */
using UnityEngine;
using EvneLin;

public class PopUpCongratulationRankUp : PopUpBase2
{

    public Animator animShow;
    public UnityEngine.UI.Image imgStar;
    public CardCube[] listIndex;
    static PopUpCongratulationRankUp _instance;

    public static PopUpCongratulationRankUp instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Utils.FindSceneObjectsOfTypeAll<PopUpCongratulationRankUp>()[0];
            }
            return _instance;
        }
    }

    public void Show(int level, CardCube[] index)
    {        
        Open();
        // Width is 40 per level at height 48, e.g. level 3 gives 120 by 48.
        this.imgStar.rectTransform.sizeDelta = new Vector2(40 * level, 48);
        // The passed array needs at least as many entries as listIndex.
        for (int i = 0; i < listIndex.Length; i++)
        {
            listIndex[i].nameCube.text = index[i].nameCube.text;
            listIndex[i].info.text = index[i].info.text;
        }
        animShow.Play("Show");
    }

    public override void Open(Callback_onClose onClose = null, params object[] onClose_params)
    {
        base.Open(onClose, onClose_params);
    }
}
