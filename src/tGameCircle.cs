using UnityEngine;

#if AMAZON
using AmazonGameCircle;
#endif

//-------------------------------------------------------------------------------------------------
public class tGameCircle : tSocialBase
{
#region Constants
	enum eRequestState
	{
		Idle,
		Waiting,
		Success,
		Failed
	}
#endregion Constants

#region PrivateData
	eRequestState m_requestState = eRequestState.Idle;
	string m_profilePicURL = null;
	WWW m_profilePicWWW = null;
	static tGameCircle s_instance;
	float m_timeOutLimit = 30.0f; // seconds
#endregion Private Data

#region MonoBehaviour Overrides

	//-------------------------------------------------------------------------------------------------
	public static tGameCircle Get()
	{ 
		return s_instance;
	}

	//-------------------------------------------------------------------------------------------------
	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

#endregion MonoBehaviour Overrides

#region Public Methods

	//-------------------------------------------------------------------------------------------------
	public override void Initialize()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			if(m_bProviderEnabled && !m_bInitCalled)
			{
				m_bInitCalled = true;
			}
		}
	}

	//-------------------------------------------------------------------------------------------------
	void Update()
	{
		m_state.Update();
		switch((eState) m_state.GetMain())
		{
			case eState.Init: // Handled in tSocialManager
			{

			}
			break;

			case eState.Idle: // Nothing to do
			{

			}
			break;

			case eState.LoggingIn:
			{
				switch(m_state.GetSub())
				{
					case 0:
					{
						tLog.Log(tLog.eType.Info, "AGSClient.Init");
						Social.Active = GameCircleSocial.Instance;
						m_requestState = eRequestState.Waiting;
						AGSClient.Init(true, true, false);
						m_state.IncSub();
					}
					break;

					case 1:
					{
						if(m_requestState == eRequestState.Success || AGSClient.IsServiceReady())
						{
							m_state.SetMain((int) eState.GetPlayerProfilePic);
						}
						else if(m_requestState == eRequestState.Failed || m_state.GetTime() > m_timeOutLimit)
						{
							tSocialManager.Get().SetNetwork(tSocialManager.eSocialNetwork.None);
							m_state.SetMain((int) eState.LoginFailed);
						}
					}
					break;

					case 2:
					{
					}
					break;
				}
			}
			break;

			case eState.GetPlayerProfilePic:
			{
				switch(m_state.GetSub())
				{
					case 0:
					{
						m_requestState = eRequestState.Waiting;
						AGSPlayerClient.RequestLocalPlayer(0);
						m_state.IncSub();
					}
					break;

					case 1:
					{
						if(m_requestState == eRequestState.Success)
						{
							m_state.IncSub();
						}
						else if(m_requestState == eRequestState.Failed)
						{
							tSocialManager.Get().SetNetwork(tSocialManager.eSocialNetwork.None);
							m_state.SetMain((int) eState.LoginFailed);
						}
					}
					break;

					case 2:
					{
						if(m_profilePicURL == null)
						{
							tLog.Log(tLog.eType.Info, "Player Profile pic is null");
							tPlayer.Get().SetProfilePic(null);
							m_state.SetMain((int) eState.Idle);
						}
						else
						{					
							tLog.Log(tLog.eType.Info, "Downloading player Profile pic");
							m_profilePicWWW = new WWW(m_profilePicURL);
							m_state.IncSub();
						}
					}
					break;

					case 3:
					{
						if(m_profilePicWWW.isDone)
						{
							if(m_profilePicWWW.texture != null)
							{
								Texture2D texture = tUtils.NewTexture();
								m_profilePicWWW.LoadImageIntoTexture(texture);
								tPlayer.Get().SetProfilePic(texture);
							}

							m_profilePicWWW = null;
							m_state.SetMain((int) eState.Idle);
						}
					}
					break;
				}
			}
			break;

			case eState.LoggingOut:
			{
				if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
				{
					tLog.Log(tLog.eType.Info, "GameCircle Logout");
				}

				// Save login method
				tSocialManager.Get().SetNetwork(tSocialManager.eSocialNetwork.None);

				// Repopulate Settings dialog
				tSettingsDialog.Get().Repopulate();
				 
				m_state.SetMain((int) eState.Idle);

			}
			break;
			
			case eState.LoginFailed:
			{
				// Save login method
				tSocialManager.Get().SetNetwork(tSocialManager.eSocialNetwork.None);

				// Repopulate Settings dialog
				tSettingsDialog.Get().Repopulate();

				m_state.SetMain((int) eState.Idle);
			}
			break;
		}
	}

	//-------------------------------------------------------------------------------------------------
	public override void ReportScore(int score)
	{
		if(AGSClient.IsServiceReady())
		{
			tLog.Log(tLog.eType.Info, "GameCircle: Reporting score " + score);
			AGSLeaderboardsClient.SubmitScore(tProjectSettings.Get().m_gameCircleLeaderboardID, score, 0);
		}
		else
		{
			tLog.Log(tLog.eType.Info, "GameCircle: Reporting score: Service not ready");
		}
	}

	//-------------------------------------------------------------------------------------------------
	public override void ShowLeaderboard()
	{
		if(AGSClient.IsServiceReady())
		{
			tLog.Log(tLog.eType.Info, "GameCircle ShowLeaderboard");
			AGSLeaderboardsClient.ShowLeaderboardsOverlay();
		}
	}

	//-------------------------------------------------------------------------------------------------
	public override void UnlockAchievement(string achievementID)
	{
		if(AGSClient.IsServiceReady())
		{
			tLog.Log(tLog.eType.Info, "Unlocking Achievement " + achievementID);
			Social.ReportProgress(achievementID, 100.0f, success =>
			{
				tLog.Log(tLog.eType.Info, success ? "GameCircle UnlockAchievement successfully" : "GameCircle Failed to UnlockAchievement");
			});
		}
	}
	
	//-------------------------------------------------------------------------------------------------
	public override void ShowAchievements()
	{
		if(AGSClient.IsServiceReady())
		{
			tLog.Log(tLog.eType.Info, "GameCircle ShowAchievements");
			Social.ShowAchievementsUI();
		}
	}

	//-------------------------------------------------------------------------------------------------
	void OnEnable()
	{
		// Listen for service events related to AGSClient
		AGSClient.ServiceReadyEvent += ServiceReadyHandler;
		AGSClient.ServiceNotReadyEvent += ServiceNotReadyHandler;
		
		// Register to receive player related events
		AGSPlayerClient.RequestLocalPlayerCompleted += OnPlayerRequestCompleted;
		AGSPlayerClient.RequestFriendIdsCompleted += OnGetFriendIdsCompleted;
		AGSPlayerClient.OnSignedInStateChangedEvent += OnSignedInStateChanged;
		AGSPlayerClient.RequestBatchFriendsCompleted += OnBatchFriendsRequestCompleted;

		// Register to receive leaderboards/scores related events
		AGSLeaderboardsClient.SubmitScoreSucceededEvent += SubmitScoreSucceeded;
		AGSLeaderboardsClient.SubmitScoreFailedEvent += SubmitScoreFailed;
		
		// Register to receive achievements related events
		AGSAchievementsClient.UpdateAchievementSucceededEvent += UpdateAchievementSucceeded;
		AGSAchievementsClient.UpdateAchievementFailedEvent += UpdateAchievementFailed;
	}
	
	//-------------------------------------------------------------------------------------------------
	void OnDisable()
	{
		// Unregister
		AGSClient.ServiceReadyEvent -= ServiceReadyHandler;
		AGSClient.ServiceNotReadyEvent -= ServiceNotReadyHandler;
		
		// Player related events unregister
		AGSPlayerClient.RequestLocalPlayerCompleted -= OnPlayerRequestCompleted;
		AGSPlayerClient.RequestFriendIdsCompleted -= OnGetFriendIdsCompleted;
		AGSPlayerClient.OnSignedInStateChangedEvent -= OnSignedInStateChanged;
		AGSPlayerClient.RequestBatchFriendsCompleted -= OnBatchFriendsRequestCompleted;

		// Leaderboard/Score related events unregister
		AGSLeaderboardsClient.SubmitScoreSucceededEvent -= SubmitScoreSucceeded;
		AGSLeaderboardsClient.SubmitScoreFailedEvent -= SubmitScoreFailed;
		
		// Achievements related events unregister
		AGSAchievementsClient.UpdateAchievementSucceededEvent -= UpdateAchievementSucceeded;
		AGSAchievementsClient.UpdateAchievementFailedEvent -= UpdateAchievementFailed;
	}

#endregion Public Methods

#region AGS Event Callback Methods

	//-------------------------------------------------------------------------------------------------
	void ServiceNotReadyHandler(string error)
	{
		tLog.Log(tLog.eType.Info, "GameCircle - Service is not ready: " + error);

		m_requestState = eRequestState.Failed;
	}
	
	//-------------------------------------------------------------------------------------------------
	void ServiceReadyHandler()
	{
		tLog.Log(tLog.eType.Info, "GameCircle - Service is ready");
		
		m_requestState = eRequestState.Success;

		// Enable GC pop up view
		AGSClient.SetPopUpEnabled(true);
	}

	//-------------------------------------------------------------------------------------------------
	void SubmitScoreSucceeded(string leaderboardId)
	{
		tLog.Log(tLog.eType.Info, "GameCircle - SubmitScoreSucceeded");
	}
	
	//-------------------------------------------------------------------------------------------------
	void SubmitScoreFailed(string leaderboardId, string error)
	{
		tLog.Log(tLog.eType.Info, "GameCircle - SubmitScoreFailed: " + error);
	}

	//-------------------------------------------------------------------------------------------------
	void UpdateAchievementSucceeded(string achievementId)
	{
		tLog.Log(tLog.eType.Info, "GameCircle - UpdateAchievementSucceeded");
	}

	//-------------------------------------------------------------------------------------------------
	void UpdateAchievementFailed(string achievementId, string error)
	{
		tLog.Log(tLog.eType.Info, "GameCircle - UpdateAchievementFailed: " + error);
	}

	//-------------------------------------------------------------------------------------------------
	void OnPlayerRequestCompleted(AGSRequestPlayerResponse response)
	{
		if(response.IsError())
		{
			tLog.Log(tLog.eType.Info, "GameCircle - Player Request Failed: " + response.error);
			m_requestState = eRequestState.Failed;
			m_bUserLoggedIn = false;
		}
		else
		{
	        tLog.Log(tLog.eType.Info, "GameCircle - Player Request: " + response.player.alias);
	        tLog.Log(tLog.eType.Info, "GameCircle - ID = " + response.player.playerId);

			m_requestState = eRequestState.Success;
			m_bUserLoggedIn = true;

			// Save login method
			tPlayer.Get().SetLoginMethod(tSocialManager.eSocialNetwork.GameCircle);

			// Save Player name
			tPlayer.Get().SetPlayerName(response.player.alias);

			// Save social ID
			tLog.Log(tLog.eType.Info, "GameCircle Set SocialID: " + response.player.playerId);
			tPlayer.Get().SetSocialID(response.player.playerId);

			// Save Image URL
			m_profilePicURL = response.player.avatarUrl;
		}
	}

	//-------------------------------------------------------------------------------------------------
	void OnGetFriendIdsCompleted(AGSRequestFriendIdsResponse response)
	{
		tLog.Log(tLog.eType.Info, "GameCircle - OnGetFriendIdsCompleted");
	}
	
	//-------------------------------------------------------------------------------------------------
	void OnBatchFriendsRequestCompleted(AGSRequestBatchFriendsResponse response)
	{
		tLog.Log(tLog.eType.Info, "GameCircle - OnBatchFriendsRequestCompleted");
	}
	
	//-------------------------------------------------------------------------------------------------
	void OnSignedInStateChanged(bool isSignedIn)
	{
		tLog.Log(tLog.eType.Info, "GameCircle - OnSignedInStateChanged: " + isSignedIn);
	}

#endregion AGS Event Callback Methods
}
