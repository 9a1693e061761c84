/*
 * Shows a matchmaking popup while an online match search runs. OnEnable starts the asynchronous
 * search and three coroutines: a minimum-wait-then-result check, a 10-second error timeout and a
 * spinner. A static isCompleted flag links the task callback to the result check. The found match
 * is handed over through FormVSArena.resultFindMatch, which is null on failure.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Extensions;
using Random = UnityEngine.Random;

public class PopUpFindMatch : PopUpBase2 {
	public int loadCount;
	public TweenScale twnScale_fatherObj;
	public TweenAlpha twnAlpha_fatherObj;
	public RectTransform imageLoading;

	private static bool isCompleted = false;

	private static PopUpFindMatch _instance;
	public static PopUpFindMatch instance {
		get	{
			if (_instance == null){
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpFindMatch>()[0];
			}
			return _instance;
		}
	}

	public void OnEnable(){
		loadCount = 0;
		isCompleted = false;
		twnScale_fatherObj.PlayFromStart();
		twnAlpha_fatherObj.PlayFromStart();

		// The continuation runs on Unity's main thread, so it may set UI-facing static state
		// directly.
		FirebaseMP.instance.FindGame(FirebaseMP.selectedRankType).ContinueWithOnMainThread(task => {
			isCompleted = true;
			if (!task.IsFaulted){
				FormVSArena.resultFindMatch = task.Result;
			}
			else {
				Debug.LogError("PopUpFindMatch:FIND GAME FAILED");
				FormVSArena.resultFindMatch = null;
			}
		});
		StartCoroutine(FindMatchArena());
		StartCoroutine(LoadError());
		StartCoroutine(TweenRotation());
	}

	IEnumerator FindMatchArena(){
		// Random.Range with int arguments excludes the upper bound, so the popup waits 2 or 3
		// seconds even when the search returns at once.
		int timeDelay = UnityEngine.Random.Range(2, 4); 
		yield return new WaitForSeconds(timeDelay);
		yield return new WaitUntil(() => isCompleted);

		if (isCompleted){
			twnScale_fatherObj.PlayReverse();
			twnAlpha_fatherObj.PlayReverse();

			if(FormVSArena.resultFindMatch != null){
				// Input stays blocked for 2 seconds longer than the random wait, for example 5
				// seconds after a 3-second wait.
				GUIManager2.instance.BlockInputFor(timeDelay + 2);
				ChangeForm(FormVSArena.instance, 0);
			}
			else {
				Close();
			}
		}
	}

	IEnumerator LoadError(){
		// This fires 10 seconds after OnEnable unless the coroutines have stopped first, which
		// Unity does when the object is deactivated.
		yield return new WaitForSeconds(10);
		PopUpWarning.instance.Show("Network Error", "Please try again later.", 0, true);
		Close();
	}

	IEnumerator TweenRotation(){
		// Each step rotates the loader 90 degrees clockwise every 0.15 seconds (0, -90, -180, …).
		// The coroutine restarts itself rather than looping.
		imageLoading.eulerAngles = new Vector3(0f, 0f, loadCount);
		loadCount -= 90;
		yield return new WaitForSeconds(0.15f);
		StartCoroutine(TweenRotation());
	}
}
