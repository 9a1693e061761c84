/*
 * Lets the player page through galaxy chapters, with one indicator dot per galaxy and the current
 * dot highlighted. On enable it finds the last unlocked galaxy and creates the dots. On the first
 * frame it snaps the page to that galaxy. After that, each frame it copies the scroll rect's
 * selected page into FormChapter.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterScrollControl : MonoBehaviour
{
	/// <summary>
	/// Index of the chapter whose dot is lit. Update compares it with the scroll selection to
	/// detect a page change.
	/// </summary>
	public int indexPast = 0;
	public Sprite dotOn, dotOff;
	
	public FactoryObject factoryDot;
	public bool isFirst;

	public ScrollSnapRect scrollSnapRect;

	// Use this for initialization
	void OnEnable ()
	{
		isFirst = true;

		for (int i = 0; i < ConfigManager.DATA_GAMESAVE ["galaxy"].Count; i++) {
			if (ConfigManager.DATA_GAMESAVE ["galaxy"] [i] ["isUnlocked"].ToBool ()) {
				// Keeps overwriting, so the last unlocked entry wins. For flags true, true, false
				// this gives 1. If none are unlocked, the previous value is kept.
				indexPast = i;
			}
		}
		factoryDot.CreateObj (ConfigManager.DATA_GAMESAVE ["galaxy"].Count);

		scrollSnapRect._lerp = false;
	}

	// Update is called once per frame
	void Update ()
	{
        if (isFirst) {
			scrollSnapRect.SetPage (indexPast);
			FormChapter.idChapterSelect = indexPast; 
			FormChapter.instance.ChangeSelectChapter ();
			isFirst = false;
		}

		// The Count check keeps selectedIndex inside the dot list. ChangeDotGlow then sets
		// indexPast, so this block runs once per page change.
		if (scrollSnapRect.selectedIndex != indexPast && factoryDot.listComponents.Count > scrollSnapRect.selectedIndex && !isFirst) {
			ChangeDotGlow (scrollSnapRect.selectedIndex);
			FormChapter.idChapterSelect = scrollSnapRect.selectedIndex; 
			FormChapter.instance.ChangeSelectChapter ();
		}
		FormChapter.instance.SetAlphaChapter ();
	}

	public void ChangeChapter (int index, float time = 3f)
	{
		// With 3 dots, an index of 5 clamps to 2.
		indexPast = Mathf.Clamp (index, 0, factoryDot.listComponents.Count - 1);
		scrollSnapRect.LerpToPage (indexPast, time);
		ChangeDotGlow (indexPast);
		FormChapter.idChapterSelect = indexPast;
		FormChapter.instance.ChangeSelectChapter ();
	}

	private void ChangeDotGlow (int indexNew)
	{
		for (int i = 0; i < factoryDot.listComponents.Count; i++) {
			factoryDot.listComponents [i].GetComponent<Image> ().sprite = dotOff;
		}
		factoryDot.listComponents [indexNew].GetComponent<Image> ().sprite = dotOn;
		indexPast = indexNew;
	}
}
