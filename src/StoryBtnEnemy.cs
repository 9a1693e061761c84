using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class StoryBtnEnemy : MonoBehaviour {
	public Button btn;
	public Text txtNumber;
	public Image imgAvatar;
	public Image imgLock;
	public Image imgDif;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
