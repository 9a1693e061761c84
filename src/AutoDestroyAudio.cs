using UnityEngine;

public class AutoDestroyAudio : MonoBehaviour {
    public AudioSource aSrc;
    void Awake()
    {
        if(aSrc == null)
        {
            aSrc = GetComponent<AudioSource>();
        }
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        if(aSrc != null)
        {
            if(!aSrc.isPlaying)
            {
                Destroy(gameObject);
            }
        }
    }
}
