/*
 * Plays one clip through AudioManager.instance each time the object is enabled. The clip plays
 * after an optional delay, with a random choice from clips and an optional random pitch. On
 * disable, it can fade out the source it started.
 */
using UnityEngine;

public class AutoAudio : MonoBehaviour {

    public float[] randomPitch;
    public float delay = 0;
    float currentDelay = 0;
    public bool is3D = false;
    public bool syncPos = false;
    public bool useFadeOut = false;
    public int prio = 128;
    public float volume = 1f;
    public float fadeOutTime = 0.2f;
    public float fadeMult = 1f;
    public AudioClip[] clips;
    public AudioClip clip;
    public AudioSource src;

    bool played;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(currentDelay > 0)
        {
            currentDelay -= Time.deltaTime;
        }

        if(!played && currentDelay <= 0)
        {
            played = true;
            if(clips != null && clips.Length > 0)
            {
                // The int overload of Random.Range excludes the upper bound, so the index stays
                // within clips.
                clip = clips[Random.Range(0, clips.Length)];
            }
            if(clip != null)
            {
                // Without syncPos, the zero vector sends the source to AudioManager's shared
                // container.
                src = AudioManager.instance.Play(clip, is3D, syncPos ? transform.position : new Vector3(), volume, 0, null, prio);
                src.volume = volume;
                if (randomPitch != null && randomPitch.Length > 0)
                {
                    // A non-empty randomPitch must hold at least two entries: the lower and upper
                    // pitch.
                    src.pitch = Random.Range(randomPitch[0], randomPitch[1]);
                }
            }
        }
	}

    void OnEnable()
    {
        currentDelay = delay;
        played = false;
    }


    void OnDisable()
    {
        if (src != null && useFadeOut)
        {
            // The fade time is scaled, so 0.2 with a fadeMult of 1.5 fades over 0.3 seconds.
            AudioManager.instance.FadeOut(src, fadeOutTime * fadeMult);
        }
        // Resetting played lets the clip play again when the object is next enabled.
        played = false;
    }
}
