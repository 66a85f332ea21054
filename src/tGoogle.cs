/*
 * Signs the player in to Google Play Games and passes leaderboard and achievement calls to Unity's
 * Social API. Initialize activates the platform once, on iPhone or Android, when the provider is
 * enabled. Update then runs a state machine on m_state: LoggingIn starts authentication and waits
 * for AuthenticateCallback or a 20-second timeout. A successful callback stores the player's name,
 * ID and picture and moves through GetPlayerProfilePic to Idle. ShowLeaderboard casts
 * Social.Active to PlayGamesPlatform, so it needs Initialize to have activated the platform first.
 */
using UnityEngine;
using System;

//-------------------------------------------------------------------------------------------------
public class tGoogle : tSocialBase
{
#region Private Data
	/// <summary>
	/// True from the first login step until AuthenticateCallback runs or the login times out.
	/// </summary>
	bool m_bBusy;
	static tGoogle s_instance;
#endregion Private Data

	//-------------------------------------------------------------------------------------------------
	public bool IsBusy()
	{
		return m_bBusy;
	}

	//-------------------------------------------------------------------------------------------------
	public static tGoogle Get()
	{ 
		return s_instance;
	}

#region Unity Overrides
	//-------------------------------------------------------------------------------------------------
	void Awake()
	{
		// Each Awake replaces the static instance, and Get returns null until one has run.
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}
#endregion Unity Overrides

#region Public Methods
	//-------------------------------------------------------------------------------------------------
	public override void Initialize()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			if(m_bProviderEnabled && !m_bInitCalled)
			{
				// Plugin debug logging is turned on only in debug builds.
				GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = Debug.isDebugBuild;
				GooglePlayGames.PlayGamesPlatform.Activate();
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
				m_bBusy = true;
				// The sub-step advances before Authenticate, so a callback that runs at once and
				// switches the main state is not followed by an IncSub on the new state.
				m_state.IncSub();

				tLog.Log(tLog.eType.Info, "Google+ login");
				try
				{
					Social.localUser.Authenticate(AuthenticateCallback);	
				}
				catch(Exception e)
				{
					// After an exception the machine stays in sub-step 1, so the 20-second timeout
					// returns it to Idle.
					tLog.Log(tLog.eType.Error, "Google Authenticate Error: " + e.Message);
				}
			}
			break;

			case 1:
			{
				// With no callback by then, the login method is reset and the busy flag is cleared
				// here, because AuthenticateCallback will not have done it.
				if(m_state.GetTime() > 20.0f)
				{
					tLog.Log(tLog.eType.Info, "Google Login Timed out (20s)");
					tPlayer.Get().SetLoginMethod(tSocialManager.eSocialNetwork.None);
					m_state.SetMain((int) eState.Idle);
					m_bBusy = false;
				}
			}
			break;
			}
		}
		break;

		// The picture is already stored in AuthenticateCallback, so this state goes straight to
		// Idle.
		case eState.GetPlayerProfilePic:
		{
			// Already handled in login
			m_state.SetMain((int) eState.Idle);
		}
		break;

		case eState.LoggingOut:
		{
			// Logout runs in a single frame: the network is cleared, the settings dialog is
			// refreshed, and the state returns to Idle.
			if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			{
				tLog.Log(tLog.eType.Info, "Google+ Logout");
			}
			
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
	void AuthenticateCallback(bool bSuccess)
	{
		m_bUserLoggedIn = bSuccess;
		if(bSuccess)
		{
			tLog.Log(tLog.eType.Info, "Google Login success");

			// Save login method
			tSocialManager.Get().SetNetwork(tSocialManager.eSocialNetwork.GooglePlus);
			tPlayer.Get().SetLoginMethod(tSocialManager.eSocialNetwork.GooglePlus);

			// Save Player name
			tPlayer.Get().SetPlayerName(Social.localUser.userName);

			// Save social ID
			tLog.Log(tLog.eType.Info, "Google Set SocialID: " + Social.localUser.id);
			tPlayer.Get().SetSocialID(Social.localUser.id);

			// Save Player Pic
			tPlayer.Get().SetProfilePic(Social.localUser.image);

			m_state.SetMain((int) eState.GetPlayerProfilePic);
		}
		else
		{
			tLog.Log(tLog.eType.Info, "Google Login failed");	
			// On failure only the login method is reset, and the state returns to Idle.
			tPlayer.Get().SetLoginMethod(tSocialManager.eSocialNetwork.None);
			m_state.SetMain((int) eState.Idle);
		}

		// The busy flag is cleared on both success and failure.
		m_bBusy = false;
	}

	//-------------------------------------------------------------------------------------------------
	public override void ReportScore(int score)
	{
		// Nothing checks the login first, and the result is only logged.
		tLog.Log(tLog.eType.Info, "Google: Reporting score " + score + " on leaderboard " + tProjectSettings.Get().m_googleLeaderboardID);
		Social.ReportScore(score, tProjectSettings.Get().m_googleLeaderboardID, success =>
		{
			tLog.Log(tLog.eType.Info, success ? "Google Reported score successfully" : "Google Failed to report score");
		});
	}

	//-------------------------------------------------------------------------------------------------
	public override void ShowLeaderboard()
	{
		// Shows the Play Games UI for the leaderboard ID from the project settings.
		tLog.Log(tLog.eType.Info, "Google ShowLeaderboard");
		((GooglePlayGames.PlayGamesPlatform) Social.Active).ShowLeaderboardUI(tProjectSettings.Get().m_googleLeaderboardID);
	}

	//-------------------------------------------------------------------------------------------------
	public override void UnlockAchievement(string achievementID)
	{
		tLog.Log(tLog.eType.Info, "Unlocking Achievement " + achievementID);
		// A progress of 100 marks the achievement as fully unlocked.
		Social.ReportProgress(achievementID, 100.0f, success =>
		{
			tLog.Log(tLog.eType.Info, success ? "Google UnlockAchievement successfully" : "Google Failed to UnlockAchievement");
		});
	}

	//-------------------------------------------------------------------------------------------------
	public override void ShowAchievements()
	{
		tLog.Log(tLog.eType.Info, "Google ShowAchievements");
		Social.ShowAchievementsUI();
	}
#endregion Public Methods
}
