using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One star system of FormGalaxys: its index, whether it is open, completed and its boss killed, how many of its
/// planets are conquered, and the info text FormGalaxys shows when it is selected. ShowStar shows that state.
/// </summary>
public class Star : MonoBehaviour
{
	public int id;
	public string info;
	public bool isOpen;
	public bool isBossKilled;
	public bool isCompleted;
	public int planetAmount;
	public int planetCompletedAmount;

	public GameObject lockObj;
	public GameObject bossKilledObj;
	public GameObject completedObj;
	public Text textProgression;

	public void ShowStar()
	{
		lockObj.SetActive(!isOpen);
		bossKilledObj.SetActive(isBossKilled);
		completedObj.SetActive(isCompleted);
		textProgression.text = planetCompletedAmount + "/" + planetAmount;
	}
}
