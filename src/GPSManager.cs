/*
 * Connects the game to Google Play Games. Start activates the platform and, when both IsActive and
 * IsAuthenticate are set, signs the player in silently. Every successful sign-in through
 * Authenticate runs the optional callback and then SyncAchievements. That sync copies unlocked and
 * revealed flags into ConfigManager.CONFIG_ACHIEVEMENTS and turns ads off once the no-ads
 * achievement is unlocked. Progress, unlock and score reports return early when the player is not
 * authenticated, and most also skip under ConfigManager.isLoggedInDebug.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

public class GPSManager : SingletonGame<GPSManager> {
	#region PUBLIC_FIELDS
	public bool IsActive;
	public bool IsAuthenticate;
	/// <summary>
	/// Used by position in the Put* methods: 0 story score, 1 power rating, 2 net worth, 3 story
	/// level, so it must hold at least four entries.
	/// </summary>
	public List<string> LeaderBoards;
	#endregion

	#region PRIVATE_FIELDS
	private static Action<bool> ask;
	#endregion

	#region UNITY_METHODS
	private void Start () {
		if(IsActive) {
			PlayGamesPlatform.Activate();
			if(IsAuthenticate) {
				if(!PlayGamesPlatform.Instance.IsAuthenticated()) {
					Authenticate(null);
				}		
			}
		}
	}
	#endregion

	#region PUBLIC_METHODS
	/// <summary>
	/// On a failed sign-in neither the callback nor the sync runs, and the caller gets no signal.
	/// </summary>
	private void Authenticate(Action callback) {
		Social.localUser.Authenticate((bool success) => {
			if(success) {
				if(callback != null) {
					callback();
				}
				SyncAchievements(null);
			}
		});
	}

	public void AuthenticateAndShowLeaderBoard() {
		if(!PlayGamesPlatform.Instance.IsAuthenticated()) {
			Authenticate(ShowAllLeaderBoard);
		}
		else {
			ShowAllLeaderBoard();
		}
	}

	public void ShowLeaderBoard(string leaderBoard) {
		PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderBoard);
	}

	public void ShowAllLeaderBoard() {
		PlayGamesPlatform.Instance.ShowLeaderboardUI();
	}

	public void SetProgressAchievement(Achievement aId, float percent, Action callBackSuccess = null) {
		if(ConfigManager.isLoggedInDebug) {
			return;
		}
		
		if(!PlayGamesPlatform.Instance.IsAuthenticated()) {
			return;
		}
		
		PlayGamesPlatform.Activate();
		// The enum name keys the config table, and its "id" entry is the service's achievement id;
		// the callback runs only on reported success.
		Social.ReportProgress(ConfigManager.CONFIG_ACHIEVEMENTS[aId.ToString()]["id"].ToString(), percent, (bool success) => {          
			if(success && callBackSuccess != null) {
				callBackSuccess();
			}
		});
	}
	
	public void UnLockAchievement(Achievement aId, Action callBackSuccess = null) {
		if(ConfigManager.isLoggedInDebug) {
			return;
		}
			
		Debug.Log("UNLOCK ACHIEVEMENT "+aId.ToString());
		
		// The analytics event is sent before the authentication check, so it is recorded even when
		// the unlock is not reported.
		Singleton<GoogleAnalyticManager>.Instance.ReportEvent(EventCategory.AchievementUnlocked,
		                                                      "achievement: " + aId.ToString());
		
		if(!PlayGamesPlatform.Instance.IsAuthenticated()) {
			return;
		}
		
		PlayGamesPlatform.Activate();
		Social.ReportProgress(ConfigManager.CONFIG_ACHIEVEMENTS[aId.ToString()]["id"].ToString(), 100, (bool success) => {          
			if(success && callBackSuccess != null) {
				callBackSuccess();
			}
		});
	}

	public void SyncAchievements(Action<bool> callbackFinish) {
		if(!PlayGamesPlatform.Instance.IsAuthenticated()) {
			return;
		}
		
		PlayGamesPlatform.Activate();
		Social.LoadAchievements (achievements => {
			//Get separate achievements
			if (achievements.Length > 0) {
				Debug.Log ("Got " + achievements.Length + " achievement instances");
				int countAchievements = 0;
				foreach(IAchievement achievement in achievements) {
					string keyAchiemvent = ConfigManager.achievementsKeys[achievement.id];
					// Counts as unlocked when completed or at 100 percent or more, e.g. progress
					// 100.0 with completed false still sets true.
					ConfigManager.CONFIG_ACHIEVEMENTS[keyAchiemvent]["isUnlocked"] = achievement.completed || achievement.percentCompleted >= 100;
					ConfigManager.CONFIG_ACHIEVEMENTS[keyAchiemvent]["isRevealed"] = !achievement.hidden;
					
					if(keyAchiemvent == Achievement.achievementNobodyLikesAds.ToString() && ConfigManager.CONFIG_ACHIEVEMENTS[keyAchiemvent]["isUnlocked"].ToBool()) {
						ConfigManager.isAdsEnabled = false;
					}
					
					// Caps the loop at the number of configured achievements, e.g. 12 entries
					// stops after 12 even if the service returns more.
					if(++countAchievements >= ConfigManager.CONFIG_ACHIEVEMENTS.Count) {break;}
				}
				if(callbackFinish != null) {
					callbackFinish(true);
				}
			} 
			else {
				Debug.Log ("No achievements returned");
				if(callbackFinish != null) {
					callbackFinish(false);
				}
			}
		});
	}

	public void ShowAchievementUI() {
		if(!PlayGamesPlatform.Instance.IsAuthenticated()) {
			Authenticate(Social.ShowAchievementsUI);
		}
		else {
			Social.ShowAchievementsUI();
		}
	}

	public void PutScore(long score, string leaderBoard) {
		Debug.Log("PUT SCORE: "+score+"; board: "+leaderBoard);
		
		if(!PlayGamesPlatform.Instance.IsAuthenticated()) {
			return;
		}
		
		PlayGamesPlatform.Activate();
		// The result is ignored, so a failed submission is neither retried nor logged.
		Social.ReportScore(score,leaderBoard,(success) => { 
		});
	}

	public void PutStoryLevel() {
		if(ConfigManager.isLoggedInDebug) {
			return;
		}
		
		// Rounded to the nearest whole number before the long cast, e.g. 7.6 becomes 8.
		PutScore((long)Mathf.Round(ConfigManager.GetStoryLevel()), LeaderBoards[3]);
	}

	public void PutStoryScore() {
		if(ConfigManager.isLoggedInDebug) {
			return;
		}
		
		PutScore((long)Mathf.Round(ConfigManager.GetStoryScore()), LeaderBoards[0]);
	}

	public void PutPowerRating(string charId) {
		if(ConfigManager.isLoggedInDebug) {
			return;
		}
		
		PutScore(ConfigManager.GetPowerRating(charId), LeaderBoards[1]);
	}

	public void PutNetWorth() {
		if(ConfigManager.isLoggedInDebug) {
			return;
		}
		
		PutScore((long)Mathf.Round(ConfigManager.GetNetWorth()), LeaderBoards[2]);
	}
	#endregion
}
