using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// A list of ListItems made from data: RenderList renders each entry of the data (an array, or an object's values) on
/// an item under itemContainer, made from itemPrefab when there are not enough, and destroys the items left over. On
/// Start the list takes the items already placed under its container (a fixed layout such as a class wheel) as its
/// first items, and hides the item prefab when it is a template standing in the scene.
/// </summary>
public class ListBase : MonoBehaviour
{
	public GameObject itemPrefab;
	public Transform itemContainer;

	public List<ListItem> items;
	public JsonData listData;

	Transform container
	{
		get { return itemContainer != null ? itemContainer : transform; }
	}

	protected virtual void Start()
	{
		if (items == null)
		{
			items = new List<ListItem>();
		}
		if (items.Count == 0)
		{
			foreach (Transform child in container)
			{
				ListItem placed = child.GetComponent<ListItem>();
				if (placed != null && (itemPrefab == null || child.gameObject != itemPrefab))
				{
					items.Add(placed);
				}
			}
		}
		if (itemPrefab != null && itemPrefab.transform.root == transform.root)
		{
			itemPrefab.SetActive(false);
		}
	}

	/// <summary>
	/// Renders the data on the list's items. With reuseItems the items already there are rendered again; without it
	/// they are destroyed and every item is made anew. Null data empties the list.
	/// </summary>
	public virtual void RenderList(JsonData data, bool reuseItems = true)
	{
		listData = data;
		if (items == null)
		{
			items = new List<ListItem>();
		}
		if (!reuseItems)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i] != null)
				{
					Destroy(items[i].gameObject);
				}
			}
			items.Clear();
		}

		int count = data == null ? 0 : data.Count;
		for (int i = 0; i < count; i++)
		{
			if (i >= items.Count)
			{
				items.Add(MakeItem());
			}
			items[i].gameObject.SetActive(true);
			items[i].RenderItem(data[i]);
		}
		for (int i = count; i < items.Count; i++)
		{
			Destroy(items[i].gameObject);
		}
		if (items.Count > count)
		{
			items.RemoveRange(count, items.Count - count);
		}
	}

	ListItem MakeItem()
	{
		GameObject itemObj = Instantiate(itemPrefab);
		itemObj.transform.SetParent(container, false);
		itemObj.transform.localScale = Vector3.one;
		ListItem item = itemObj.GetComponent<ListItem>();
		if (item == null)
		{
			item = itemObj.AddComponent<ListItem>();
		}
		return item;
	}

	/// <summary>
	/// Turns items as the configs give them ({"itemId": amount, ...}) into list data: an entry per item with its id,
	/// its icon and its amount after the prefix as value.
	/// </summary>
	public static JsonData ItemsConfigToListData(JsonData itemsConfig, string valuePrefix = "")
	{
		JsonData result = JsonMapper.ToObject("[]");
		for (int i = 0; i < itemsConfig.Count; i++)
		{
			string itemId = itemsConfig.GetKeyByIndex(i);
			JsonData entry = new JsonData();
			entry["id"] = itemId;
			entry["icon"] = itemId;
			entry["value"] = valuePrefix + itemsConfig[i].ToInt();
			result.Add(entry);
		}
		return result;
	}
}
