/*
 * Bridges the game's achievement, leaderboard and cloud-save managers to the platform social
 * service, with a Steam path driven from Update. LogIn resets the load flags, and
 * OnSocialLoadComplete raises onInitialized once both sides have finished: the login side (Steam
 * stats, platform authentication, or an immediate non-Steam fallback) and the cloud save load.
 * Score submissions and score requests arrive through manager events and are queued per
 * leaderboard ID under lock(this). Update serves one leaderboard at a time: it finds the Steam
 * handle, then uploads one queued score or serves one domain of queued requests per idle frame,
 * and each Steam call result returns the state to None.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using GooglePlayGames;
using Steamworks;
using System;
using System.Collections.Generic;

public class SocialManager : MonoBehaviour {
	/// <summary>
	/// Raised with false when both login and cloud data loading have finished; see
	/// OnSocialLoadComplete for when it can fire again.
	/// </summary>
	public event Action<bool> onInitialized;
	
	/// <summary>
	/// Guards the three load-progress flags below, which are set from LogIn, login, Steam and
	/// save-load callbacks.
	/// </summary>
	private object socialLoadLock = new object();
	/// <summary>
	/// Set on the first LogIn, so platform activation and the Steam stats request happen only once.
	/// </summary>
	private bool initialized;
	private bool socialLoadComplete;
	private bool socialLoginComplete;
	private bool cloudDataLoaded;
	/// <summary>
	/// Gates achievement unlocks, score requests and score submissions; it turns true when platform
	/// achievements load or Steam stats arrive successfully.
	/// </summary>
	private bool socialFeaturesAvailable;
	
	/// <summary>
	/// App ID of the running Steam app; Steam callbacks carrying any other game ID are ignored.
	/// </summary>
	private CGameID steamGameID;
	/// <summary>
	/// Set when an achievement is changed. Update calls StoreStats and sets the flag again whenever
	/// the call returns false, so storing is retried every frame.
	/// </summary>
	private bool requestSteamStoreUserStats;
	
	/// <summary>
	/// Leaderboard ID that Update is currently serving; empty when no leaderboard is selected.
	/// </summary>
	private string steamCurrentLeaderboardID = string.Empty;
	/// <summary>
	/// Steam handle for the current leaderboard. Zero means the board still has to be found, which
	/// makes Update start a FindLeaderboard call.
	/// </summary>
	private SteamLeaderboard_t steamCurrentLeaderboard = (SteamLeaderboard_t) 0;
	/// <summary>
	/// Only None lets Update start a new Steam step; each Steam call result moves it back to None.
	/// </summary>
	private SteamLeaderboardState steamLeaderboardState;
	
	/// <summary>
	/// Copied when an upload starts, so the upload result reports against that ID.
	/// </summary>
	private string steamCurrentUploadingLeaderboardID = string.Empty;
	/// <summary>
	/// Holds at most one pending score per leaderboard ID; SubmitScore keeps the one with the
	/// higher value.
	/// </summary>
	private Dictionary<string, IScore> steamLeaderboardsScoresToUpload = new Dictionary<string, IScore>();
	
	private string steamCurrentDownloadingLeaderboardID = string.Empty;
	/// <summary>
	/// Callbacks waiting on the in-flight Steam download; they are taken out of the queue when the
	/// download starts.
	/// </summary>
	private List<Action<IScore[]>> steamCurrentDownloadingLeaderboardCallbacks;
	/// <summary>
	/// Pending score requests keyed by leaderboard ID, then by domain, so one download answers
	/// every caller waiting on the same pair.
	/// </summary>
	private Dictionary<string, Dictionary<LeaderboardsManager.ScoreDomain, List<Action<IScore[]>>>> steamLeaderboardsScoresToDownload = new Dictionary<string, Dictionary<LeaderboardsManager.ScoreDomain, List<Action<IScore[]>>>>();
	
	/// <summary>
	/// Created in OnEnable; these three Callback holders are disposed in OnDisable.
	/// </summary>
	private Callback<UserStatsReceived_t> steamUserStatsReceivedCallback;
	private Callback<UserStatsStored_t> steamUserStatsStoredCallback;
	private Callback<UserAchievementStored_t> steamUserAchievementStoredCallback;
	/// <summary>
	/// Route completion of the leaderboard calls started in Update to their handlers.
	/// </summary>
	private CallResult<LeaderboardFindResult_t> steamLeaderboardFindResultCallResult;
	private CallResult<LeaderboardScoreUploaded_t> steamLeaderboardScoreUploadedCallResult;
	private CallResult<LeaderboardScoresDownloaded_t> steamLeaderboardScoresDownloadedCallResult;
	
	/// <summary>
	/// Save keys for the local copy of each leaderboard: a count, plus entries indexed from 0. For
	/// example, board x uses leaderboard_x_count and leaderboard_x_entry_0.
	/// </summary>
	private const string LEADERBOARD_COUNT_FORMAT = "leaderboard_{0}_count";
	private const string LEADERBOARD_ENTRY_FORMAT = "leaderboard_{0}_entry_{1}";
	private const string ACHIEVEMENT_UNLOCK_TIME_FORMAT = "{0}_time";
	/// <summary>
	/// Caps both the locally saved entries per leaderboard and the number of ranks downloaded from
	/// Steam.
	/// </summary>
	private const int MAX_LOCAL_LEADERBOARD_SCORES = 100;
	
	// Public
	
	public bool SocialFeaturesAvailable { get { return socialFeaturesAvailable; } }
	
	/// <summary>
	/// Does nothing once social features are available. Each call clears the load flags so
	/// onInitialized can fire again. Without Steam, the login side is marked done at once with no
	/// platform achievements; with Steam, it waits for OnUserStatsReceived. The cloud load starts
	/// last, and its completion arrives through OnSaveDataLoaded.
	/// </summary>
	public void LogIn() {
		if (!socialFeaturesAvailable) {
			if (!initialized) {
				initialized = true;

				if (Application.platform == RuntimePlatform.Android) {
					PlayGamesPlatform.Activate();
				} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
					// enables messagebox popup for achievement completions discovered
					// during friend and game state synchronization on GameCenter
					GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
				}

				// Achievements can only be read after the stats reply, which arrives in
				// OnUserStatsReceived.
				if (SteamManager.Initialized) {
					steamGameID = new CGameID(SteamUtils.GetAppID());
					SteamUserStats.RequestCurrentStats();
				}
			}

			// The flags are cleared before the cloud load starts, so a fast save-load callback
			// cannot be wiped out by this reset.
			lock (socialLoadLock) {
				socialLoadComplete = false;
				cloudDataLoaded = false;
				socialLoginComplete = false;
			}

			if (!SteamManager.Initialized) {
				AchievementManager.LoadAchievements(null);
				lock (socialLoadLock) {
					socialLoginComplete = true;
				}
				OnSocialLoadComplete();
			}

			SaveManager.LoadCloud();
		}
	}
	
	// Unity
	
	void Awake() {
		// Only logs here; every Steam use elsewhere checks SteamManager.Initialized again.
		if (!SteamManager.Initialized) {
			Debug.LogError("Error initializing Steam!");
		}
	}
	
	/// <summary>
	/// Subscribes to the manager events and creates the Steam handlers before LogIn, so the reply
	/// to the stats request that LogIn makes is caught.
	/// </summary>
	void OnEnable() {
		SaveManager.onLoadComplete += OnSaveDataLoaded;
		AchievementManager.onPerformUnlockAchievement += UnlockAchievement;
		LeaderboardsManager.onPerformRequestScores += RequestScores;
		LeaderboardsManager.onPerformSubmitScore += SubmitScore;
		steamUserStatsReceivedCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		steamUserStatsStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		steamUserAchievementStoredCallback = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
		steamLeaderboardFindResultCallResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
		steamLeaderboardScoreUploadedCallResult = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
		steamLeaderboardScoresDownloadedCallResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardScoresDownloaded);
		
		LogIn();
	}
	
	/// <summary>
	/// Unsubscribes the events added in OnEnable and disposes the three Callback holders.
	/// </summary>
	void OnDisable() {
		SaveManager.onLoadComplete -= OnSaveDataLoaded;
		AchievementManager.onPerformUnlockAchievement -= UnlockAchievement;
		LeaderboardsManager.onPerformRequestScores -= RequestScores;
		LeaderboardsManager.onPerformSubmitScore -= SubmitScore;
		steamUserStatsReceivedCallback.Dispose();
		steamUserStatsStoredCallback.Dispose();
		steamUserAchievementStoredCallback.Dispose();
	}
	
	/// <summary>
	/// Advances the Steam leaderboard queue by at most one step per frame, and only while no Steam
	/// call is outstanding. With a found handle, it runs a queued upload or else one queued domain.
	/// Without a handle, it picks the next leaderboard ID and starts finding it.
	/// </summary>
	void Update() {
		bool processNextLeaderboard = false;
		lock (this) {
			if (steamLeaderboardState == SteamLeaderboardState.None) {
				processNextLeaderboard = true;
			}
		}
		
		if (processNextLeaderboard) {
			// A nonzero handle means OnLeaderboardFindResult has found the current leaderboard.
			if (steamCurrentLeaderboard != (SteamLeaderboard_t) 0) {
				// Process leaderboard actions
				
				IScore scoreToUpload = null;
				bool uploadQueueEmpty = false;
				bool downloadQueueEmpty = false;
				lock (this) {
					// Uploads are taken before downloads for the same leaderboard.
					if (steamLeaderboardsScoresToUpload.ContainsKey(steamCurrentLeaderboardID)) {
						scoreToUpload = steamLeaderboardsScoresToUpload[steamCurrentLeaderboardID];
						steamLeaderboardsScoresToUpload.Remove(steamCurrentLeaderboardID);
					}
					uploadQueueEmpty = !steamLeaderboardsScoresToUpload.ContainsKey(steamCurrentLeaderboardID);
				}
				
				if (scoreToUpload != null) {
					lock (this) {
						steamLeaderboardState = SteamLeaderboardState.Uploading;
						steamCurrentUploadingLeaderboardID = steamCurrentLeaderboardID;
					}
					
					// KeepBest leaves the Steam entry unchanged when the new value is lower; the
					// score value is cast to int for Steam.
					steamLeaderboardScoreUploadedCallResult.Set(
						SteamUserStats.UploadLeaderboardScore(
							steamCurrentLeaderboard,
							ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest,
							(int) scoreToUpload.value,
							null,
							0
						)
					);
				} else {
					LeaderboardsManager.ScoreDomain scoreDomain = LeaderboardsManager.ScoreDomain.Local;
					List<Action<IScore[]>> scoreDownloadCallbacks = null;
					
					// Get scores to download
					lock (this) {
						if (steamLeaderboardsScoresToDownload.ContainsKey(steamCurrentLeaderboardID)) {
							Dictionary<LeaderboardsManager.ScoreDomain, List<Action<IScore[]>>> scoreRequest = steamLeaderboardsScoresToDownload[steamCurrentLeaderboardID];
							// Takes whichever domain the dictionary enumerates first; the other
							// domains stay queued for later frames.
							Dictionary<LeaderboardsManager.ScoreDomain, List<Action<IScore[]>>>.KeyCollection.Enumerator e = scoreRequest.Keys.GetEnumerator();
							e.MoveNext();
							
							scoreDomain = e.Current;
							scoreDownloadCallbacks = scoreRequest[scoreDomain];
							
							scoreRequest.Remove(scoreDomain);
							// Removing an emptied domain map keeps the outer key's presence
							// meaning that work remains.
							if (scoreRequest.Count == 0) {
								steamLeaderboardsScoresToDownload.Remove(steamCurrentLeaderboardID);
							}
						}
						downloadQueueEmpty = !steamLeaderboardsScoresToDownload.ContainsKey(steamCurrentLeaderboardID);
					}
					
					if (scoreDownloadCallbacks != null) {
						// Local scores are served synchronously from save data, so the Steam state
						// does not change.
						if (scoreDomain == LeaderboardsManager.ScoreDomain.Local) {
							int localScoreCount = SaveManager.Get<int>(string.Format(LEADERBOARD_COUNT_FORMAT, steamCurrentLeaderboardID), 0);
							IScore[] scoreResults = null;
							// A saved count of 0 hands every callback null rather than an empty
							// array.
							if (localScoreCount > 0) {
								List<LeaderboardsManager.SaveScore> scoresList = new List<LeaderboardsManager.SaveScore>();
								
								for (int i = 0; i < localScoreCount; ++i) {
									LeaderboardsManager.SaveScore score = SaveManager.Get<LeaderboardsManager.SaveScore>(string.Format(LEADERBOARD_ENTRY_FORMAT, steamCurrentLeaderboardID, i), null);
									if (score != null) {
										// Entries with a set date show that date as their name,
										// formatted as M/d/yy h:mm tt.
										if (score.scoreDate != DateTime.MinValue) {
											score.name = score.scoreDate.ToString("M/d/yy h:mm tt");
										}
										scoresList.Add(score);
									}
								}
								
								// The order comes from SaveScore's own comparison.
								scoresList.Sort();
								
								scoreResults = scoresList.ToArray();
							}
							
							foreach (Action<IScore[]> callback in scoreDownloadCallbacks) {
								callback(scoreResults);
							}
						} else {
							lock (this) {
								steamLeaderboardState = SteamLeaderboardState.Downloading;
								steamCurrentDownloadingLeaderboardID = steamCurrentLeaderboardID;
								steamCurrentDownloadingLeaderboardCallbacks = scoreDownloadCallbacks;
							}
							
							// Requests ranks 1 through 100; any domain other than Global asks for
							// friends' entries.
							steamLeaderboardScoresDownloadedCallResult.Set(
								SteamUserStats.DownloadLeaderboardEntries(
									steamCurrentLeaderboard,
									scoreDomain == LeaderboardsManager.ScoreDomain.Global ? ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal : ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends,
									1,
									MAX_LOCAL_LEADERBOARD_SCORES
								)
							);
						}
					}
				}
				
				// After an upload, downloadQueueEmpty is still false, so the handle is kept and
				// the next idle frame serves that board's downloads. The handle is cleared only
				// once nothing remains queued for it.
				if (uploadQueueEmpty && downloadQueueEmpty) {
					lock (this) {
						steamCurrentLeaderboard = (SteamLeaderboard_t) 0;
						steamCurrentLeaderboardID = string.Empty;
					}
				}
			} else {
				// Find the next queued leaderboard
				
				bool uploadQueueNotEmpty = false;
				bool downloadQueueNotEmpty = false;
				lock (this) {
					uploadQueueNotEmpty = steamLeaderboardsScoresToUpload.Count != 0;
					downloadQueueNotEmpty = steamLeaderboardsScoresToDownload.Count != 0;
					
					// Boards with a pending upload are chosen before boards that only have pending
					// requests.
					if (uploadQueueNotEmpty) {
						Dictionary<string, IScore>.KeyCollection.Enumerator e = steamLeaderboardsScoresToUpload.Keys.GetEnumerator();
						e.MoveNext();
						steamCurrentLeaderboardID = e.Current;
					} else if (downloadQueueNotEmpty) {
						Dictionary<string, Dictionary<LeaderboardsManager.ScoreDomain, List<Action<IScore[]>>>>.KeyCollection.Enumerator e = steamLeaderboardsScoresToDownload.Keys.GetEnumerator();
						e.MoveNext();
						steamCurrentLeaderboardID = e.Current;
					}
				}
				
				if (uploadQueueNotEmpty || downloadQueueNotEmpty) {
					if (!string.IsNullOrEmpty(steamCurrentLeaderboardID)) {
						lock (this) {
							steamLeaderboardState = SteamLeaderboardState.Finding;
						}
						
						// The Finding state blocks further steps until OnLeaderboardFindResult
						// sets the state back to None.
						steamLeaderboardFindResultCallResult.Set(
							SteamUserStats.FindLeaderboard(steamCurrentLeaderboardID)
						);
					}
				}
			}
		}
		
		// The flag is cleared first, and a failed StoreStats sets it again, so the store is
		// retried next frame.
		if (requestSteamStoreUserStats) {
			requestSteamStoreUserStats = false;
			if (SteamManager.Initialized) {
				requestSteamStoreUserStats = !SteamUserStats.StoreStats();
			}
		}
	}
	
	// Private
	
	void OnSocialLoadComplete() {
		// Fires only when both login and cloud load are done and it has not yet fired since the
		// last LogIn. The check and set share one lock, so two completing callbacks cannot both
		// fire it. The event is raised outside the lock.
		bool callOnInitialized = false;
		lock (socialLoadLock) {
			if (socialLoginComplete && cloudDataLoaded && !socialLoadComplete) {
				socialLoadComplete = true;
				callOnInitialized = true;
			}
		}
		
		if (callOnInitialized && onInitialized != null) {
			onInitialized(false);
		}
	}
	
	/// <summary>
	/// Success loads achievements, and their callback then marks login done. Failure marks login
	/// done right away with social features off.
	/// </summary>
	void ProcessAuthentication(bool success) {
		if (success) {
			Debug.Log("Logged in successfully");
			Social.LoadAchievements(ProcessLoadedAchievements);
		} else {
			Debug.Log("Login failed");
			socialFeaturesAvailable = false;
			lock (socialLoadLock) {
				socialLoginComplete = true;
			}
			OnSocialLoadComplete();
		}
	}
	
	/// <summary>
	/// Turns social features on before the login side is marked done, so onInitialized sees them as
	/// available.
	/// </summary>
	void ProcessLoadedAchievements(IAchievement[] achievements) {
		Debug.Log("Loading achievements");
		AchievementManager.LoadAchievements(achievements);
		socialFeaturesAvailable = true;
		lock (socialLoadLock) {
			socialLoginComplete = true;
		}
		OnSocialLoadComplete();
	}
	
	/// <summary>
	/// The load result is not inspected; any completion counts as cloud data loaded.
	/// </summary>
	void OnSaveDataLoaded(SaveManager.SaveLoadResult result) {
		lock (socialLoadLock) {
			cloudDataLoaded = true;
		}
		OnSocialLoadComplete();
	}
	
	/// <summary>
	/// Without a social ID or social features, or without Steam, the unlock is reported back at
	/// once as not completed. With Steam, the achievement is set and stored on the next Update, and
	/// completion is reported from OnAchievementStored.
	/// </summary>
	void UnlockAchievement(Achievement achievement) {
		string achievementSocialID = AchievementUtil.GetSocialID(achievement);
		if (!string.IsNullOrEmpty(achievementSocialID) && socialFeaturesAvailable) {
			if (!SteamManager.Initialized) {
				AchievementManager.AchievementUnlockComplete(achievement, false, DateTime.MinValue, false);
			} else {
				SteamUserStats.SetAchievement(achievementSocialID);
				requestSteamStoreUserStats = true;
			}
		} else {
			AchievementManager.AchievementUnlockComplete(achievement, false, DateTime.MinValue, false);
		}
	}
	
	/// <summary>
	/// An empty ID or unavailable features answer null right away. Otherwise the callback is queued
	/// for Update, and a null callback is dropped.
	/// </summary>
	void RequestScores(string leaderboardID, LeaderboardsManager.ScoreDomain domain, Action<IScore[]> scoresCallback) {
		if (!string.IsNullOrEmpty(leaderboardID) && socialFeaturesAvailable) {
			if (scoresCallback != null) {
				lock (this) {
					if (steamLeaderboardsScoresToDownload.ContainsKey(leaderboardID)) {
						Dictionary<LeaderboardsManager.ScoreDomain, List<Action<IScore[]>>> scopeRequest = steamLeaderboardsScoresToDownload[leaderboardID];
						if (scopeRequest.ContainsKey(domain)) {
							scopeRequest[domain].Add(scoresCallback);
						} else {
							List<Action<IScore[]>> scopeCallbacks = new List<Action<IScore[]>>();
							scopeCallbacks.Add(scoresCallback);
							scopeRequest.Add(domain, scopeCallbacks);
						}
					} else {
						List<Action<IScore[]>> scopeCallback = new List<Action<IScore[]>>();
						scopeCallback.Add(scoresCallback);
						
						Dictionary<LeaderboardsManager.ScoreDomain, List<Action<IScore[]>>> scopeRequest = new Dictionary<LeaderboardsManager.ScoreDomain, List<Action<IScore[]>>>();
						scopeRequest.Add(domain, scopeCallback);
						
						steamLeaderboardsScoresToDownload.Add(leaderboardID, scopeRequest);
					}
				}
			}
		} else if (scoresCallback != null) {
			scoresCallback(null);
		}
	}
	
	/// <summary>
	/// Saves the score locally and queues it for upload. With an empty ID or without social
	/// features, it reports the submission as failed at once.
	/// </summary>
	void SubmitScore(string leaderboardID, IScore score) {
		if (!string.IsNullOrEmpty(leaderboardID) && socialFeaturesAvailable) {
			// Save score locally
			
			int localScoreCount = Mathf.Max(SaveManager.Get<int>(string.Format(LEADERBOARD_COUNT_FORMAT, leaderboardID), 0), 0);
			// A negative saved count is treated as 0. Below the cap, the score is appended at the
			// count index: a count of 4 writes entry_4 and sets the count to 5.
			if (localScoreCount < MAX_LOCAL_LEADERBOARD_SCORES) {
				SaveManager.Set<int>(string.Format(LEADERBOARD_COUNT_FORMAT, leaderboardID), localScoreCount + 1);
				SaveManager.Set<LeaderboardsManager.SaveScore>(string.Format(LEADERBOARD_ENTRY_FORMAT, leaderboardID, localScoreCount), new LeaderboardsManager.SaveScore(score));
			} else {
				// At the cap, it finds the entry that compares greatest under SaveScore ordering
				// and replaces it only if the new score compares lower, so the count stays at 100.
				LeaderboardsManager.SaveScore newSave = new LeaderboardsManager.SaveScore(score);
				LeaderboardsManager.SaveScore maxSave = null;
				int maxIndex = -1;
				for (int i = 0; i < localScoreCount; ++i) {
					LeaderboardsManager.SaveScore oldSave = SaveManager.Get<LeaderboardsManager.SaveScore>(string.Format(LEADERBOARD_ENTRY_FORMAT, leaderboardID, i), null);
					if (maxSave == null || oldSave.CompareTo(maxSave) > 0) {
						maxSave = oldSave;
						maxIndex = i;
					}
				}
				
				if (newSave.CompareTo(maxSave) < 0) {
					SaveManager.Set<LeaderboardsManager.SaveScore>(string.Format(LEADERBOARD_ENTRY_FORMAT, leaderboardID, maxIndex), newSave);
				}
			}
			
			// Upload score to social server
			
			lock (this) {
				// Keeps only the higher-valued score while an upload is pending; the local save
				// above happens either way.
				if (!steamLeaderboardsScoresToUpload.ContainsKey(leaderboardID)) {
					steamLeaderboardsScoresToUpload.Add(leaderboardID, score);
				} else {
					IScore prevScore = steamLeaderboardsScoresToUpload[leaderboardID];
					if (prevScore.value < score.value) {
						steamLeaderboardsScoresToUpload[leaderboardID] = score;
					}
				}
			}
		} else {
			LeaderboardsManager.ScoreReportComplete(leaderboardID, false);
		}
	}
	
	/// <summary>
	/// Handles the reply to the stats request from LogIn, and also runs when OnUserStatsStored
	/// passes a synthesized reply.
	/// </summary>
	void OnUserStatsReceived(UserStatsReceived_t callback) {
		if (!SteamManager.Initialized) {
			return;
		}
		
		// Replies for other game IDs are ignored and leave the login side pending.
		if (callback.m_nGameID == (ulong) steamGameID) {
			if (callback.m_eResult == EResult.k_EResultOK) {
				Debug.Log("Steam user stats received successfully");
				
				socialFeaturesAvailable = true;
				
				// Builds one platform achievement per Achievement enum value, in the same index
				// order.
				Array achievementValues = Enum.GetValues(typeof(Achievement));
				IAchievement[] achievements = new IAchievement[achievementValues.Length];
				for (int i = 0; i < achievementValues.Length; ++i) {
					Achievement achievementEnum = (Achievement) achievementValues.GetValue(i);
					UnityEngine.SocialPlatforms.Impl.Achievement achievement = new UnityEngine.SocialPlatforms.Impl.Achievement();
					achievement.id = AchievementUtil.GetSocialID(achievementEnum);
					bool achievementAchieved;
					uint achievementUnlockTime;
					
					if (!SteamUserStats.GetAchievementAndUnlockTime(achievement.id, out achievementAchieved, out achievementUnlockTime)) {
						Debug.Log("Failed to get achievement data for [" + achievementEnum.ToString() + "]");
					}
					
					achievement.SetCompleted(achievementAchieved);
					// The unlock time is seconds since the Unix epoch, converted to a UTC
					// DateTime.
					achievement.SetLastReportedDate(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(achievementUnlockTime));
					
					achievements[i] = achievement;
				}
				AchievementManager.LoadAchievements(achievements);
				
				lock (socialLoadLock) {
					socialLoginComplete = true;
				}
				OnSocialLoadComplete();
			} else {
				// A failed stats reply still completes the login side but leaves
				// socialFeaturesAvailable unchanged.
				Debug.Log("Steam user stats receive failure [" + callback.m_eResult + "]");
				
				lock (socialLoadLock) {
					socialLoginComplete = true;
				}
				OnSocialLoadComplete();
			}
		}
	}
	/// <summary>
	/// An invalid-parameter result reloads achievement state from Steam by passing a synthesized OK
	/// reply through OnUserStatsReceived.
	/// </summary>
	void OnUserStatsStored(UserStatsStored_t callback) {
		if (callback.m_nGameID == (ulong) steamGameID) {
			if (callback.m_eResult == EResult.k_EResultOK) {
				Debug.Log("Stored Steam user stats");
			} else if (callback.m_eResult == EResult.k_EResultInvalidParam) {
				Debug.Log("Failed to validate Steam user stats data");
				
				UserStatsReceived_t fakeStatsReceivedCallback = new UserStatsReceived_t();
				fakeStatsReceivedCallback.m_eResult = EResult.k_EResultOK;
				fakeStatsReceivedCallback.m_nGameID = (ulong) steamGameID;
				OnUserStatsReceived(fakeStatsReceivedCallback);
			} else {
				Debug.Log("Failed to store Steam user stats");
			}
		}
	}
	/// <summary>
	/// Completion is reported when the achievement has no progress range (max 0) or its progress
	/// has reached the max: 10 of 10 completes, while 3 of 10 does not.
	/// </summary>
	void OnAchievementStored(UserAchievementStored_t callback) {
		Achievement achievementEnum;
		if (callback.m_nGameID == (ulong)steamGameID && AchievementUtil.TryGet(callback.m_rgchAchievementName, out achievementEnum)) {
			AchievementManager.AchievementUnlockComplete(achievementEnum, callback.m_nMaxProgress == 0 || callback.m_nCurProgress == callback.m_nMaxProgress, DateTime.Now, false);
		}
	}
	
	/// <summary>
	/// A found leaderboard stores its handle and frees Update to process it.
	/// </summary>
	void OnLeaderboardFindResult(LeaderboardFindResult_t callback, bool ioFailure) {
		if (!ioFailure && callback.m_bLeaderboardFound != 0) {
			lock (this) {
				steamCurrentLeaderboard = callback.m_hSteamLeaderboard;
				if (steamLeaderboardState == SteamLeaderboardState.Finding) {
					steamLeaderboardState = SteamLeaderboardState.None;
				}
			}
		} else {
			// The leaderboard can't be had: its queued score and requests fail, and the queue moves on
			string notFoundID;
			IScore scoreToUpload;
			Dictionary<LeaderboardsManager.ScoreDomain, List<Action<IScore[]>>> scoreRequest;
			lock (this) {
				steamCurrentLeaderboard = (SteamLeaderboard_t) 0;
				if (steamLeaderboardState == SteamLeaderboardState.Finding) {
					steamLeaderboardState = SteamLeaderboardState.None;
				}
				// Queued work is taken out under the lock but failed outside it, so callers'
				// callbacks run without holding lock(this).
				notFoundID = steamCurrentLeaderboardID;
				steamLeaderboardsScoresToUpload.TryGetValue(notFoundID, out scoreToUpload);
				steamLeaderboardsScoresToDownload.TryGetValue(notFoundID, out scoreRequest);
				steamLeaderboardsScoresToUpload.Remove(notFoundID);
				steamLeaderboardsScoresToDownload.Remove(notFoundID);
				steamCurrentLeaderboardID = string.Empty;
			}
			
			if (scoreToUpload != null) {
				LeaderboardsManager.ScoreReportComplete(notFoundID, false);
			}
			if (scoreRequest != null) {
				foreach (List<Action<IScore[]>> callbacks in scoreRequest.Values) {
					foreach (Action<IScore[]> scoresCallback in callbacks) {
						scoresCallback(null);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Reports only when an upload was in flight. Success needs no IO failure and a nonzero
	/// m_bSuccess.
	/// </summary>
	void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t callback, bool ioFailure) {
		bool finishedSteamState = false;
		string uploadedID = string.Empty;
		lock (this) {
			if (steamLeaderboardState == SteamLeaderboardState.Uploading) {
				finishedSteamState = true;
				steamLeaderboardState = SteamLeaderboardState.None;
			}
			uploadedID = steamCurrentUploadingLeaderboardID;
		}
		
		if (finishedSteamState) {
			LeaderboardsManager.ScoreReportComplete(uploadedID, !ioFailure && callback.m_bSuccess != 0);
		}
	}
	
	/// <summary>
	/// Builds one score per downloaded entry, using the user's persona name as its user ID. An IO
	/// failure or zero entries hands every waiting callback null.
	/// </summary>
	void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t callback, bool ioFailure) {
		bool finishedSteamState = false;
		string downloadedID = string.Empty;
		List<Action<IScore[]>> callbacks = null;
		lock (this) {
			if (steamLeaderboardState == SteamLeaderboardState.Downloading) {
				finishedSteamState = true;
				steamLeaderboardState = SteamLeaderboardState.None;
			}
			downloadedID = steamCurrentDownloadingLeaderboardID;
			callbacks = steamCurrentDownloadingLeaderboardCallbacks;
		}
		
		if (finishedSteamState) {
			IScore[] scores = null;
			if (!ioFailure && callback.m_cEntryCount > 0) {
				scores = new IScore[callback.m_cEntryCount];
				for (int i = 0; i < callback.m_cEntryCount; ++i) {
					LeaderboardEntry_t entry;
					SteamUserStats.GetDownloadedLeaderboardEntry(callback.m_hSteamLeaderboardEntries, i, out entry, null, 0);
					
					scores[i] = new UnityEngine.SocialPlatforms.Impl.Score(downloadedID, entry.m_nScore);
					((UnityEngine.SocialPlatforms.Impl.Score) scores[i]).SetUserID(SteamFriends.GetFriendPersonaName(entry.m_steamIDUser));
				}
			}
			for (int i = 0; i < callbacks.Count; ++i) {
				callbacks[i](scores);
			}
		}
	}
	
	/// <summary>
	/// Which Steam leaderboard call is outstanding; None lets Update start the next step.
	/// </summary>
	private enum SteamLeaderboardState {
		None,
		Finding,
		Uploading,
		Downloading
	}
}
