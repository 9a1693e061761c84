using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stop of a planet's landing map (a PlanetMap prefab): the enemy hero met there (none on the landing zone), the
/// level, upgrade level and power multiplier it fights with, whether it is the planet's boss or the star system's
/// boss, and the nodes a player goes on to from it. Render shows it with the landing's progress.
/// </summary>
public class GalaxyEnemyNode : MonoBehaviour
{
	public string heroId;
	public int level = 1;
	public int upgrade;
	public float powerMult = 1f;
	public int aiLevel = -1;
	public bool isAwaken;
	public bool isBoss;
	public bool isSystemBoss;
	public GalaxyEnemyNode[] nextNodes;
	public PlanetMap planet;

	public Image imgAvatar;
	public Text txtLevel;
	public GameObject bossObj;
	public GameObject defeatedObj;

	public void Render()
	{
		bool isEnemy = !string.IsNullOrEmpty(heroId);
		imgAvatar.gameObject.SetActive(isEnemy);
		txtLevel.gameObject.SetActive(isEnemy);
		bossObj.SetActive(isBoss);
		if (isEnemy)
		{
			imgAvatar.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Square/" + heroId);
			imgAvatar.SetAlpha(planet.planetData["defeatedEnemies"].ContainsString(name) ? 0.5f : 1f);
			txtLevel.text = "Lv." + level;
		}
		defeatedObj.SetActive(isEnemy && planet.planetData["currentDefeatedEnemies"].ContainsString(name));
	}
}
