using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An item of a ListBase: it keeps the data it was rendered from and shows its "label" and "value". Subclasses show
/// the rest of their data on top of this.
/// </summary>
public class ListItem : MonoBehaviour
{
	public Text txtLabel;
	public Text txtValue;
	// Shown while the item is the selected one of its list.
	public GameObject objSelected;

	public JsonData itemData;

	bool _isSelected;
	public bool isSelected
	{
		get
		{
			return _isSelected;
		}
		set
		{
			_isSelected = value;
			if (objSelected != null)
			{
				objSelected.SetActive(_isSelected);
			}
		}
	}

	// Renders the item again from its data, after the data has changed.
	public void RenderItem()
	{
		RenderItem(itemData);
	}

	public virtual void RenderItem(JsonData _itemData)
	{
		itemData = _itemData;
		if (_itemData == null)
		{
			return;
		}
		if (txtLabel != null && _itemData.ContainsKey("label"))
		{
			txtLabel.text = _itemData["label"].ToString();
		}
		if (txtValue != null && _itemData.ContainsKey("value"))
		{
			txtValue.text = _itemData["value"].ToString();
		}
	}
}
