/*
 * One hero slot in the pre-fight popup. Its clicks, carrying its index, go to the galaxy form's
 * pre-fight popup, and it animates an optional top button and an icon glow.
 */
using UnityEngine;
using UnityEngine.UI;
using EvneLin;

public class PreFightHeroButton : MonoBehaviour {
	public ProgressBar progSta;
	public string consumableId;
	public TweenScale twnScale_quantity;
	public Image iconGlow;
	public CanvasGroup cgTop;
	public TweenAlpha twnAlphaTop;
	public TweenPosition twnPosTop;
	public Image icon;
	public GrowingGlow glow;
	public Text txtTopQuantity;
	public CanvasGroup cg;
	public string heroId;
	public int powerRating;
	public int heroType;
	public int index;
	public Button btnTop;
	public Text txtTop;
	public Text txtName;
	public Image imgArrow;
	public TweenScale twnScale_Lens;
	public ProgressBar prog;

	public void OnClickTop()
	{
		GUIManager.instance.formGalaxy.popUpPreFight.OnClickTop(index);
	}

	public void OnClick()
	{
		GUIManager.instance.formGalaxy.popUpPreFight.OnChooseHero(index, false);
	}


	public void ShowBtnTop(bool isShown)
	{
		// Raycast blocking switches at once, so a hidden button stops taking clicks while its fade
		// and slide are still reversing.
		cgTop.blocksRaycasts = isShown;

		if(isShown)
		{
			// The icon is activated only on show; hiding leaves it active.
			icon.gameObject.SetActive(true);
			twnAlphaTop.PlayForward();
			twnPosTop.PlayForward();
		}
		else
		{
			twnAlphaTop.PlayReverse();
			twnPosTop.PlayReverse();
		}
	}

	public void ShowGlow()
	{
		// Every tweener on the glow image is started together.
		UITweener[] tweens = iconGlow.GetComponents<UITweener>();
		Utils.PlayTweens(tweens, true, true, true);
	}
}
