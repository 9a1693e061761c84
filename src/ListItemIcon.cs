using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list item with an icon: the item's id and type, its icon (from "icon": the item or currency icons ConfigManager
/// holds, else the sprite of that name under Prefabs/GUI2/ItemIcons) and the marks the screens set on it (claimed, active,
/// duplicated with the exp it gave).
/// </summary>
public class ListItemIcon : ListItem
{
	const string ICON_PATH = "Prefabs/GUI2/ItemIcons/";

	public string idItem;
	public string typeItem;

	public Button button;
	public Image imgIcon;
	public Image imgClaimed;
	public Image activeObj;
	public GameObject duplicatedObj;
	public Text txtExp;

	public TweenAlpha tweenAlpha;
	public TweenPosition tweenPosition;

	public override void RenderItem(JsonData _itemData)
	{
		base.RenderItem(_itemData);
		if (_itemData == null)
		{
			return;
		}
		if (_itemData.ContainsKey("id"))
		{
			idItem = _itemData["id"].ToString();
		}
		if (imgIcon != null && _itemData.ContainsKey("icon"))
		{
			string icon = _itemData["icon"].ToString();
			Sprite sprite;
			if (ConfigManager.instance == null
				|| (!ConfigManager.instance.itemIcons.TryGetValue(icon, out sprite) && !ConfigManager.instance.currencyTypeIcons.TryGetValue(icon, out sprite))
				|| sprite == null)
			{
				sprite = Resources.Load<Sprite>(ICON_PATH + icon);
			}
			imgIcon.sprite = sprite;
		}
	}
}
