using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One planet of a star system as FormPlanet and FormGalaxys show it: its index in the system (0 is the star
/// boss), name, icon, lock, completed and boss marks, the beam it sends to the star boss while unconquered, the
/// enemies defeated on it, its daily gold and the emblem its boss drops.
/// </summary>
public class Planet : MonoBehaviour
{
	public int id;
	public string namePlanet;
	public int nodeAmount;
	public int nodeCompletedAmount;
	public int goldReward;

	public Image icon;
	public Image activeObj;
	public Image imgBase;
	public Image imgStatus;
	public Image imgBoss;
	public Image imgLock;
	public Image imgCompleted;
	public Image imgLineConnect;
	public GameObject lastObj;
	public GameObject imageCirclePath;
	public GameObject positionStatic;
	public ParticleSystem beam;

	public Text txtNamePlanet;
	public Text txtDefeatEnemy;
	public Text txtPower;
	public Text txtWeakenBoss;

	public Sprite emblemBaseSprite;
	public Sprite emblemSprite;
}
