using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One chapter (star system) card of FormChapter's list: its title, lock, progress bar and rate, completed mark and
/// picture, and the rewards for completing it, which FormChapter shows for the selected chapter.
/// </summary>
public class Chapter : MonoBehaviour
{
	public int id;
	public Text textChapter;
	public GameObject lockObj;
	public Text textProgression;
	public Image imageProgressionCore;
	public Text textProgressionRate;
	public GameObject completedObj;
	public Image imageChapter;
	public CanvasGroup openObj;
	public Sprite[] spriteRewards;
	public string[] textRewards;
}
