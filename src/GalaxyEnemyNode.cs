using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stop of a planet's landing map (a PlanetMap prefab): the enemy hero met there (none on the landing zone), the
/// level, upgrade level and power multiplier it fights with, whether it is the planet's boss or the star system's
/// boss, and the nodes a player goes on to from it. Render shows it with the landing's progress.
/// The first UI generation's FormGalaxy also reads the classes and heroes its enemy is picked from, the item lying there
/// instead, the AI permissions (-1 keeps the AI's own), the links drawn to the next nodes, and shows the node through the
/// methods below.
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

	public HeroClass classes;
	public HeroId heroes;
	public NodeItem itemId;
	public int itemQuantity = 1;
	public int powerRating;
	public int canKnockdown = -1;
	public int canUseHeavy = -1;
	public int canDefMultiKnockdown = -1;
	public int canUseMultiKnockdown = -1;
	public int canUseShield = -1;
	public int canUseSkill1 = -1;
	public int canUseSkill2 = -1;
	public int canUseSkill3 = -1;
	public Image imgAvatarBorder;
	public Image imgCore;
	[System.NonSerialized]
	public Dictionary<GalaxyEnemyNode, GameObject> links = new Dictionary<GalaxyEnemyNode, GameObject>();
	public bool isUnavailable;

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

	public void ShowLevel()
	{
		txtLevel.gameObject.SetActive(true);
		txtLevel.text = "Lv." + level;
	}

	// Marks the node defeated; the mark of a fresh defeat plays its tweens, an older one shows at once.
	public void ShowXMark(bool isShown, bool isInstant)
	{
		defeatedObj.SetActive(isShown);
		if (isShown && !isInstant)
		{
			EvneLin.Utils.PlayTweens(defeatedObj.GetComponentsInChildren<UITweener>(), true);
		}
	}

	// The item lying here was taken: its icon plays its tweens and shows taken.
	public void PlayAnimRewardItem()
	{
		EvneLin.Utils.PlayTweens(imgAvatar.GetComponents<UITweener>(), true);
		imgAvatar.SetAlpha(0.5f);
	}

	public void RefreshPowerRating()
	{
		powerRating = string.IsNullOrEmpty(heroId) ? 0 : HeroStats.GetEnemyHeroStats(heroId, GameType.Galaxy, null, this).powerRating;
	}

	// Draws a link, named "this:next" like the saved paths, halfway to each next node that has none; a planet met for the
	// first time drops the links the node holds first.
	public void LinkToNextNodes(bool isFirstEncounter)
	{
		if (isFirstEncounter)
		{
			foreach (GameObject old in links.Values)
			{
				Destroy(old);
			}
			links.Clear();
		}
		foreach (GalaxyEnemyNode next in nextNodes)
		{
			if (!links.ContainsKey(next))
			{
				GameObject link = new GameObject(name + ":" + next.name);
				link.AddComponent<Image>();
				link.transform.SetParent(transform.parent, false);
				link.transform.position = (transform.position + next.transform.position) / 2f;
				links.Add(next, link);
			}
		}
	}

	// The player walked from this node to next: that link stays, the links not taken fade.
	public void UpdateLinks(GalaxyEnemyNode next)
	{
		foreach (KeyValuePair<GalaxyEnemyNode, GameObject> link in links)
		{
			link.Value.GetComponentInChildren<Image>().SetAlpha(link.Key == next ? 1f : 0.25f);
		}
	}

	// A node the walked path passed by, neither on this landing's path nor ahead of the player's node, is unavailable and
	// its core shows grey.
	public void CheckUnavailable()
	{
		JsonData save = ConfigManager.DATA_GAMESAVE;
		string location = save["playerLocation"].ToString();
		bool onPath = name == location;
		if (!string.IsNullOrEmpty(save["currentPlanet"].ToString()))
		{
			JsonData path = save["galaxy"][save["currentStarSystem"].ToString()]["planets"][save["currentPlanet"].ToString()]["currentPath"];
			for (int i = 0; i < path.Count; i++)
			{
				onPath |= System.Array.IndexOf(path[i].ToString().Split(':'), name) >= 0;
			}
		}
		GalaxyEnemyNode player = System.Array.Find(transform.parent.GetComponentsInChildren<GalaxyEnemyNode>(), node => node.name == location);
		isUnavailable = !onPath && (player == null || !player.Leads(this));
		imgCore.color = isUnavailable ? Color.gray : Color.white;
	}

	bool Leads(GalaxyEnemyNode node)
	{
		foreach (GalaxyEnemyNode next in nextNodes)
		{
			if (next == node || next.Leads(node))
			{
				return true;
			}
		}
		return false;
	}

	// Checks every node the given one leads to.
	public static void CheckLinkedUnavailable(GalaxyEnemyNode node)
	{
		foreach (GalaxyEnemyNode next in node.nextNodes)
		{
			next.CheckUnavailable();
			CheckLinkedUnavailable(next);
		}
	}
}
