/*
 * Holds one consumable item's data and the text and icon elements that show its amount and price.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemConsumable : MonoBehaviour
{
	public int idConsumable;
	public string nameKey;
	public string type;
	public string nameDisplay;
	public string desc;
    public int price;
	public string currencyType;
	public Text amountText;
	public Text priceText;
	public Image iconImage;
    public ListItemChild itemFather;
}
