/*
 * Plain holder linking a list item object, toggle and consumable items.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemChild : MonoBehaviour
{
	public GameObject tableListItem;

	public Toggle toggle;

	public ItemConsumable[] itemChild;
}
