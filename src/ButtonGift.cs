/*
 * Drives a once-per-day gift button. A saved "GiftClaimed" value is compared with today's date
 * string to switch between the ready and not-ready visuals. A coroutine rechecks every second and,
 * while not ready, shows a countdown to midnight. OnFinishClosing runs as a fade callback and
 * hides the button once it is fully transparent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;

public class ButtonGift : MonoBehaviour
{
    public TweenAlpha twnAlpha_btn;
    public Button btn;

    public GameObject objReady;

    public GameObject objNotReady;

    public Text txtTimer;

    public DateTime currentTime;

    public DateTime readyTime;

    void Awake()
    {
        btn = GetComponent<Button>();
    }
    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        CheckReady();
        StartCoroutine(UpdateTime());
    }

    public void CheckReady()
    {
        // When the key exists, the button is ready on any day other than the stored one. A missing
        // key counts as ready, and the key is then created with an empty value.
        if(ConfigManager.IsPlayerPrefsHasKey("GiftClaimed"))
        {
            if(ConfigManager.GetPlayerPrefsString("GiftClaimed") != System.DateTime.Today.ToString())
            {
                MakeReady(true);
            }
            else
            {
                MakeReady(false);
            }
        }
        else
        {
            MakeReady(true);
            ConfigManager.SetPlayerPrefsString("GiftClaimed", string.Empty, true);
        }
    }
    public void MakeReady(bool isReady)
    {
        objReady.SetActive(isReady);
        objNotReady.SetActive(!isReady);
        btn.interactable = isReady;
    }
    IEnumerator UpdateTime()
    {
        // Each pass waits one second, rechecks, then starts a new copy of itself, so the loop runs
        // while the object stays active and restarts through OnEnable.
        yield return new WaitForSeconds(1);
        CheckReady();
        if(objNotReady.activeSelf)
        {
            readyTime = System.DateTime.Today.AddDays(1);
            currentTime = System.DateTime.Now;
            // This is the time left until the next midnight. For example, at 21:30:15 it shows
            // 2:29:45; hours are not padded, while minutes and seconds always have two digits.
            var remaining = readyTime - currentTime;
            
            if (remaining.TotalSeconds > 0)
            {
                txtTimer.text = string.Format("{0}:{1:D2}:{2:D2}",remaining.Hours, remaining.Minutes, remaining.Seconds);
            }
        }
        
        StartCoroutine(UpdateTime());
    }
    // Update is called once per frame
    void Update()
    {

    }

    public void OnFinishClosing ()
    {
        if (gameObject.GetComponent<CanvasGroup>().alpha <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
