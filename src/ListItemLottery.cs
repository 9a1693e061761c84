using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A reward on FormLottery's rolling strip, with its place on the strip. SetRandomData rolls it from the lottery's rewards
/// by their weights: a currency, a consumable, or a hero (the lottery's forced hero or pool when it has one) at a level up
/// to the lottery's highest.
/// </summary>
public class ListItemLottery : ListItem
{
	public int index;
	public CanvasGroup cg;
	public Image imgIcon;
	public string itemId;
	public string heroId;
	public int heroLevel;

	public void SetRandomData()
	{
		FormLottery lottery = GUIManager.instance.formLottery;
		itemId = lottery.keys[EvneLin.Utils.RollChance(lottery.weights)];
		heroId = null;
		heroLevel = 0;
		if (itemId == "hero")
		{
			if (!string.IsNullOrEmpty(lottery.forceHeroId))
			{
				heroId = lottery.forceHeroId;
			}
			else if (lottery.forceHeroPool != null && lottery.forceHeroPool.Count > 0)
			{
				heroId = lottery.forceHeroPool[Random.Range(0, lottery.forceHeroPool.Count)];
			}
			else
			{
				heroId = ConfigManager.baseHeroIds[Random.Range(0, ConfigManager.baseHeroIds.Length)];
			}
			heroLevel = Random.Range(0, lottery.highestHeroLevel + 1);
			imgIcon.sprite = lottery.icons[heroId];
		}
		else
		{
			imgIcon.sprite = lottery.icons[itemId.StartsWith("gold") ? "gold" : itemId];
		}
		txtLabel.text = string.Empty;
	}
}
