using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A cube type button of FormLottery, with its place in the row and the cubes a roll of it takes. Show makes it clickable
/// or not, and shown or hidden.
/// </summary>
public class ListItemCubeType : MonoBehaviour
{
	public int index;
	public Text txtQuantity;
	public CanvasGroup cg;

	public void Show(bool isInteractable, bool isShown)
	{
		cg.interactable = isInteractable;
		cg.blocksRaycasts = isInteractable;
		cg.alpha = isShown ? 1f : 0f;
	}
}
