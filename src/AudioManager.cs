/*
 * Plays sound effects on demand by adding AudioSource components, either to a shared container
 * object or to a new child object at a given position, routing each to a mixer group and starting
 * it at once or after a delay. Each frame, Update lowers the volume of sources queued for fade-out
 * and destroys the started sources once they stop playing. A separate fixed source plays UI and
 * event cues by priority, so a lower cue cannot cut off a higher one while it sounds.
 */
using UnityEngine.EventSystems;

using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine;

public class AudioManager : MonoBehaviour
{

    public AudioSource asBGM;
    public AudioClip silence;
    public AudioClip[] acUpgrade;
    public AudioClip[] acPrio;

    public AudioSource asPrio;
    public AudioSource asUpgrade;
    public AudioSource asBuyGold;

    public AudioMixerGroup mixerGroupSFX_Voice;
    public AudioMixerGroup mixerGroupSFX;
    public AudioMixerGroup mixerGroupBGM;
    public GameObject staticAudioContainer;
    public Transform audioContainer;
    /// <summary>
    /// Set in Awake, so the last AudioManager to wake becomes the one other scripts call.
    /// </summary>
    public static AudioManager instance;
    /// <summary>
    /// Maps each fading source to its fade time in seconds.
    /// </summary>
    public Dictionary<AudioSource, float> fadingOutASrcs;
    public List<AudioSource> playingASrcs;
    /// <summary>
    /// Index into acPrio of the cue now sounding; Update drops it back to 0 once asPrio stops.
    /// </summary>
    private int curPrio = 0;

    void Awake()
    {
        instance = this;
        fadingOutASrcs = new Dictionary<AudioSource, float>();
        playingASrcs = new List<AudioSource>();
    }

    // Use this for initialization
    void Start()
    {
        ConfigManager.RefreshSettings();
    }

    // Update is called once per frame
    void Update()
    {
        if (curPrio > 0)
        {
            if (!asPrio.isPlaying)
            {
                curPrio = 0;
            }
        }

        if (fadingOutASrcs.Count > 0)
        {
            // The keys are copied so that entries can be removed inside the loop.
            List<AudioSource> keys = new List<AudioSource>(fadingOutASrcs.Keys);
            for (int i = keys.Count - 1; i >= 0; i--)
            {
                AudioSource aSrc = keys[i];
                if (aSrc != null)
                {
                    if (aSrc.volume > 0)
                    {
                        // The step is scaled to a full volume of 1, so a fade time of 0.2 takes a
                        // volume of 1 to 0 in about 0.2 seconds. The clamp keeps a zero fade time
                        // from dividing by zero and limits fades to 10 seconds.
                        aSrc.volume -= (Time.deltaTime / Mathf.Clamp(fadingOutASrcs[aSrc], Time.deltaTime,10));
                    }
                    else
                    {
                        fadingOutASrcs.Remove(aSrc);
                    }
                }
            }
        }

        if (playingASrcs.Count > 0)
        {
            // Walking backwards keeps RemoveAt from skipping the next entry.
            for (int i = playingASrcs.Count - 1; i >= 0; i--)
            {
                AudioSource aSrc = playingASrcs[i];
                if (aSrc == null)
                {
                    playingASrcs.RemoveAt(i);
                }
                else if (!aSrc.isPlaying)
                {
                    if (fadingOutASrcs.ContainsKey(aSrc))
                    {
                        fadingOutASrcs.Remove(aSrc);
                    }
                    playingASrcs.Remove(aSrc);
                    // Only the component is destroyed; positioned sources also lose their object
                    // through AutoDestroyAudio.
                    Destroy(aSrc);
                    aSrc = null;
                }
            }
        }
    }

    public AudioSource Play(AudioClip clip, bool is3D = false, Vector3 pos = new Vector3(), float volume = 1f, float delay = 0, AudioMixerGroup group = null, int prio = 128)
    {
        is3D = false;
        if(clip == null)
        {
            clip = silence;
        }
        AudioSource aSrc = null;
        // The default zero vector means no position, so a sound requested exactly at the origin
        // also goes to the shared container.
        if (pos != new Vector3())
        {                        
            GameObject go = new GameObject();
            go.transform.parent = audioContainer;
            go.transform.position = pos;
            aSrc = go.AddComponent<AudioSource>();
            go.AddComponent<AutoDestroyAudio>();
            go.name = clip.name;
        }
        else
        {

            aSrc = staticAudioContainer.AddComponent<AudioSource>();
        }

        if (is3D)
        {

            aSrc.spatialBlend = 1f;
            aSrc.minDistance = volume > 1f ? 2.0f * volume : 0.2f;
            aSrc.maxDistance = 14.0f * volume;
            aSrc.rolloffMode = AudioRolloffMode.Linear;
        }
        aSrc.clip = clip;
        aSrc.priority = prio;
        aSrc.volume = volume;
        aSrc.playOnAwake = false;
        if (group != null)
        {
            aSrc.outputAudioMixerGroup = group;
        }
        else
        {
            aSrc.outputAudioMixerGroup = mixerGroupSFX;
        }

        // A delayed source joins playingASrcs only once it starts, because Update would otherwise
        // destroy it as not playing.
        if (delay > 0)
        {
            StartCoroutine(DelayPlay(delay, aSrc));
        }
        else
        {
            aSrc.Play();
            playingASrcs.Add(aSrc);
        }

        // The source is returned at once, even when delayed, so callers can adjust it.
        return aSrc;
    }

                IEnumerator DelayPlay(float delay, AudioSource aSrc)
    {
        yield return new WaitForSeconds(delay);
        aSrc.Play();
        playingASrcs.Add(aSrc);
    }

    public void FadeOut(AudioSource aSrc, float fadeTime = 0.2f)
    {
        if (aSrc != null)
        {
            if (!fadingOutASrcs.ContainsKey(aSrc))
            {
                fadingOutASrcs.Add(aSrc, fadeTime);
            }
        }
    }

    public void OnButtonDown(BaseEventData call)
    {
        OnButtonClick();
    }

    public void OnButtonClick()
    {
        PlayPrio(0);
    }

    public void OnToggleClick(bool val)
    {
        OnButtonClick();
    }

    public void OnError()
    {
        PlayPrio(1);
    }

    public void OnGoldBought()
    {
        asBuyGold.Play();
    }

    public void OnUpgrade(int success = 1)
    {
        asUpgrade.clip = acUpgrade[success];
        asUpgrade.Play();
    }

    public void OnOpenGate()
    {
        PlayPrio(4);
    }

    public void PlayPrio(int targetPrio)
    {
        // Equal or higher priority replaces the current cue. For example, a button click (0) is
        // ignored while an error (1) sounds, but opening the gate (4) cuts it off.
        if (targetPrio >= curPrio)
        {
            asPrio.clip = acPrio[targetPrio];
            asPrio.Play();
            curPrio = targetPrio;
        }
    }
}
