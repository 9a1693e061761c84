using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FlashRing : MonoBehaviour 
{
    public Image img;
    public TweenAlpha twnAlpha;
    public TweenScale twnScale;

    void Awake () 
    {
        img.SetAlpha(0);
    }

	// Use this for initialization
	void Start () 
    {
		
	}
	
	// Update is called once per frame
	void Update () 
    {
		
	}

    public void Play()
    {
        twnAlpha.PlayFromStart();
        twnScale.PlayFromStart();
    }
}
