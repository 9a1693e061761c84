/*
 * Holds an emblem's data, such as its sprites, level, chances, price and buff values, together
 * with the UI elements that display it and its equip buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmblemBase : MonoBehaviour
{
	public int idEmblem;
	public string nameEmblem;
	public Sprite iconEmblem;
	public Sprite iconEmblemBlack;
	public Sprite iconEmblemBase;
	public Sprite iconEmblemVersus;
	public Sprite iconEmblemHero;
	public int level;
	public string desc;
	public int spawnChance;
	public float dropChance;
	public int price;

	/// <summary>
	/// These fields are scene UI references rather than emblem data.
	/// </summary>
	public Image iconItem;
	public Image iconItemBase;
	public Text textNameItem;
	public Text textLevelItem;
	public Text textBaseItem;
    public Text textPercentItem;
	public Text textEquipItem;
	public Button buttonEquipItem;
	public Text textEquipItem2;
	public Button buttonEquipItem2;
	public Image backgroundItem;
	public Button buttonEquipItem3;

	public GameObject effectObj;

	public float[] valueBuff;
}
