/*
 * Plays an intro clip, then switches the same source to the loop clip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dynamic BGM
/// </summary>
public class DynamicBGM : MonoBehaviour
{
    public AudioClip acIntro;
    public AudioClip acLoop;
    public AudioSource audioSource;

    public void Play()
    {
        StartCoroutine(_Play());
    }

    IEnumerator _Play()
    {
        audioSource.clip = acIntro;
        audioSource.Play();
        // WaitForSeconds counts scaled time, so the switch waits the full length of the intro clip
        // measured in game time.
        yield return new WaitForSeconds(audioSource.clip.length);
        audioSource.clip = acLoop;
        audioSource.Play();
        
    }
}
