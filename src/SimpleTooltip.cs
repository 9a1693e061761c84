/*
 * Displays one tooltip bubble over a world point or a followed transform, mirroring its mask and
 * background so the bubble stays inside the screen. Show sets the text, expanding a <ttd=key/> tag
 * from the tooltip config, along with position and options, then arms a two-frame countdown.
 * Update follows the anchor, plays the width and fade tweens when the countdown reaches zero,
 * ticks the lifetime and re-aligns every frame. Hide resets state and calls the onHide callback.
 * OnFinishHide deactivates the object once it is fully transparent.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;

public class SimpleTooltip : BaseGameObject {
	public int alignType;
	public RectTransform rtArrow;
	public RectTransform rtMask;
	public RectTransform rtBG;
	public RectTransform rectT;
	public bool isAutoHide;
	public bool isOpened;
	public TweenWidthU twnWidthU;
	public CanvasGroup cg_tooltip;
	public TextMeshProUGUI txtTooltip;
	public TweenAlpha twnAlpha_tooltip;
	public Transform attachObject;
	public Action OnHide;
	public Vector3 targetWorldPos;
	public int pointerHeight = 37;
	public float lifeTime = -1;
	public Vector3 posOffset = new Vector3();

	/// <summary>
	/// Counts frames left before the open tweens play; -1 means idle. Show sets 2, so the tweens
	/// start on the third Update and read the background width then, not the zero set in Show.
	/// </summary>
	int playTweenNextFrame = -1;

	#region API
	public void Show(string str, Vector3 pos, Transform attachObj = null, bool isAutoHide = false, float lifeTime = -1, int alignType = 0, Action onHide = null, Vector3 posOffset = new Vector3())
	{
		this.posOffset = posOffset;
		rtBG.sizeDelta = Vector2.zero;
		this.alignType = alignType;

		if(rectT == null)
		{
			rectT = GetComponent<RectTransform>();
		}

		gameObject.SetActive(true);

		//Parse <ttd=X/>
		if(str.Contains("<ttd="))
		{
			// Example: "Hit <ttd=k/> now" splits into "Hit ", the key "k" and " now". Only the
			// first tag is expanded.
			int foundInd = str.IndexOf("<ttd=");
			string firstPart = str.Substring(0, foundInd);
			string secondPart = str.Substring(foundInd + 5);
			foundInd = secondPart.IndexOf("/>");
			string thirdPart = secondPart.Substring(foundInd + 2);
			secondPart = secondPart.Substring(0, foundInd);

			str = firstPart + ConfigManager.CONFIG_TOOLTIP[secondPart].ToString() + thirdPart;
		}
			
		txtTooltip.text = str;
		attachObject = attachObj;

		// With an anchor set, Update positions the tooltip each frame instead.
		if(attachObj == null)
		{
			MoveToWorldPos(pos);
		}

		isOpened = true;
		this.isAutoHide = isAutoHide;
		playTweenNextFrame = 2;
		// The mask starts at zero width so the width tween can grow it.
		rtMask.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
		
		this.lifeTime = lifeTime;
		OnHide = onHide;
		
		ResetAlign();
		Align(true);
	}

	public void Hide()
	{
		playTweenNextFrame = -1;
		isOpened = false;
		twnAlpha_tooltip.enabled = false;
		twnAlpha_tooltip.GetComponent<CanvasGroup>().alpha = 0f;
		isAutoHide = false;

		if(OnHide != null)
		{
			OnHide();
		}
	}

	public void OnFinishHide()
	{
		if(cg_tooltip.alpha <= 0)
		{
			gameObject.SetActive(false);
		}
	}
	
	public void MoveToWorldPos(Vector3 worldPos)
	{
		targetWorldPos = worldPos;
		// The offset is added in world space before projecting to screen coordinates.
		Vector2 scenePos = GUIManager.instance.mainCamera.WorldToScreenPoint(targetWorldPos + (posOffset != new Vector3() ? posOffset : Vector3.zero));
		rectT.position = scenePos;
	}

	public void ResetAlign()
	{
		rtMask.localScale = new Vector3 (1,1,1);
		txtTooltip.transform.localScale = rtMask.localScale;
		rtBG.localScale = rtMask.localScale;
		rtBG.anchoredPosition = new Vector2 (rtBG.anchoredPosition.x, pointerHeight);
	}
	
	/// <summary>
	/// alignType 0 flips horizontally when x plus the target width passes half the screen width,
	/// and type 1 flips when x is right of centre; other types keep x. For example, x 300 plus
	/// width 200 on a 1000-wide screen gives 500, which is not above 500, so there is no flip.
	/// Vertically, the bubble flips down when the background's top would pass half the screen
	/// height.
	/// </summary>
	public void Align(bool isForced = false)
	{
		if(alignType == 0)
		{
			if(rectT.anchoredPosition.x + twnWidthU.to > Screen.width / 2)
			{
				if(rtMask.localScale.x > 0)
				{
					rtMask.localScale = new Vector3(-1, 1, 1);
					txtTooltip.transform.localScale = rtMask.localScale;
				}
			}
			else
			{
				if(rtMask.localScale.x < 0)
				{
					rtMask.localScale = new Vector3(1, 1, 1);
					txtTooltip.transform.localScale = rtMask.localScale;
				}
			}
		}
		else if(alignType == 1)
		{
			if(rectT.anchoredPosition.x > 0)
			{
				if(rtMask.localScale.x > 0)
				{
					rtMask.localScale = new Vector3(-1, 1, 1);
					txtTooltip.transform.localScale = rtMask.localScale;
				}
			}
			else
			{
				if(rtMask.localScale.x < 0)
				{
					rtMask.localScale = new Vector3(1, 1, 1);
					txtTooltip.transform.localScale = rtMask.localScale;
				}
			}
		}
		
		if(rectT.anchoredPosition.y + rtBG.anchoredPosition.y + rtBG.sizeDelta.y > Screen.height / 2)
		{
			if(rtMask.localScale.y > 0)
			{
				rtMask.localScale = new Vector3(rtMask.localScale.x, -1, 1);
				rtBG.localScale = rtMask.localScale;
				// While flipped on y, the background is shifted by its own height above the
				// pointer height.
				rtBG.anchoredPosition = new Vector2(rtBG.anchoredPosition.x, pointerHeight + rtBG.sizeDelta.y);
			}
		}
		else
		{
			if(rtMask.localScale.y < 0)
			{
				rtMask.localScale = new Vector3(rtMask.localScale.x, 1, 1);
				rtBG.localScale = rtMask.localScale;
				rtBG.anchoredPosition = new Vector2(rtBG.anchoredPosition.x, pointerHeight);
			}
		}
	}
	#endregion
	
	#region updates and events
	protected override void Update ()
	{
		base.Update ();
		
		if(GUIManager.instance != null)
		{
			// While the gate is closed or opening, the tooltip does not follow, tween, count down
			// or re-align.
			if(GUIManager.instance.isGateClosed || GUIManager.instance.isOpeningGate)
			{
				return;
			}
		}
		
		if(attachObject != null)
		{
			MoveToWorldPos(attachObject.position);
		}
		
		if(playTweenNextFrame > 0)
		{
			playTweenNextFrame --;
		}
		else if(playTweenNextFrame == 0)
		{
			playTweenNextFrame = -1;
			twnWidthU.to = rtBG.sizeDelta.x + 35;
			twnWidthU.PlayFromStart(false);
			twnAlpha_tooltip.PlayFromStart(false);
		}
		
		// lifeTime counts down in real time. Once it is no longer positive but still above -1, one
		// Hide runs and lifeTime becomes -1, so -1 means no expiry.
		if(lifeTime > 0)
		{
			lifeTime -= RealTime.deltaTime;
		}
		else if(lifeTime > -1)
		{
			lifeTime = -1;
			Hide();
		}
		
		Align();
	}

	void OnDisable()
	{
		attachObject = null;
	}
	#endregion
}
