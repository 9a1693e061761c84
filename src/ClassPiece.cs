/*
 * List item for a class-piece cell: it tints the background by hero class, sets its opacity from
 * the entry's value and orients the text by index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;

public class ClassPiece : ListItem
{
	public CanvasGroup cg;

	public Image bg;

	public int index;


	public override void RenderItem(JsonData _itemData)
	{
		base.RenderItem(_itemData);

		if(_itemData != null)
		{
			// STEP 1: GET PIECE COLOR
			bg.color = ConfigManager.instance.heroColors[_itemData["heroClass"].ToInt()];
			bg.SetAlpha(0.75f);

			// STEP 2: GET INDEX
			index = _itemData["index"].ToInt();

			// STEP 3: SET BUTTON OPACITY
			int value = _itemData["value"].ToInt();

			// Value 0 gives a faint 0.25 cell, -1 gives 0.4, and every other value gives full
			// opacity. Any negative value also shows "?".
			if(value == 0) // BG
			{
				cg.alpha = 0.25f;
			}
			else
			{
				if(value == -1) // UNKNOWN
				{
					cg.alpha = 0.4f;
				}
				else // BASIC
				{
					cg.alpha = 1f;
				}

				if(value < 0)
				{
					txtValue.text = "?";
				}
			}
		}

		Align();
	}

	public void Align()
	{
		// STEP 1: ALIGN LABEL
		if(index.In(0,1,5))
		{
			txtLabel.transform.localScale = new Vector3(1,1,1);
		}
		else
		{
			// A scale of (-1,-1) turns the label upside down. The value text copies this scale so
			// both face the same way.
			txtLabel.transform.localScale = new Vector3(-1,-1,1);
		}

		// STEP 2: ALIGN TEXT
		txtValue.transform.localScale = txtLabel.transform.localScale;
	}
}
