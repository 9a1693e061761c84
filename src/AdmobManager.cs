/*
 * Rewarded video ads through AdMob. It keeps one rewarded video loaded on request, shows it when asked and tells the
 * caller how it ended: Finished when the reward was granted before the video closed, Skipped when it closed without
 * it, Failed when no video was loaded. After a video closes the next one is requested. There is one manager, kept
 * across scenes; asking for Instance makes it when the scenes hold none.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdmobManager : MonoBehaviour
{
	private static AdmobManager _instance;
	public static AdmobManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<AdmobManager>();
				if (_instance == null)
				{
					_instance = new GameObject("AdmobManager").AddComponent<AdmobManager>();
				}
			}
			return _instance;
		}
	}

	private RewardBasedVideoAd rewardBasedVideo;
	private Action<AdsCallback> onVideoFinished;
	private bool videoRewarded;

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);

		rewardBasedVideo = RewardBasedVideoAd.Instance;
		rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
		rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
	}

	void OnDestroy()
	{
		if (rewardBasedVideo != null)
		{
			rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
			rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
		}
	}

	public void RequestRewardBasedVideo()
	{
		if (!rewardBasedVideo.IsLoaded())
		{
			rewardBasedVideo.LoadAd();
		}
	}

	public bool CheckVideo()
	{
		return rewardBasedVideo.IsLoaded();
	}

	public void ShowRewardBasedVideo(Action<AdsCallback> onFinished)
	{
		onVideoFinished = onFinished;
		videoRewarded = false;
		if (rewardBasedVideo.IsLoaded())
		{
			rewardBasedVideo.Show();
		}
		else
		{
			FinishVideo(AdsResult.Failed);
			RequestRewardBasedVideo();
		}
	}

	void HandleRewardBasedVideoRewarded(object sender, EventArgs args)
	{
		videoRewarded = true;
	}

	void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
		FinishVideo(videoRewarded ? AdsResult.Finished : AdsResult.Skipped);
		RequestRewardBasedVideo();
	}

	void FinishVideo(AdsResult result)
	{
		Debug.Log("AdmobManager: rewarded video " + result);
		Action<AdsCallback> callback = onVideoFinished;
		onVideoFinished = null;
		if (callback != null)
		{
			callback(new AdsCallback(result));
		}
	}
}
