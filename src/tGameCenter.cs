using UnityEngine;
using UnityEngine.SocialPlatforms;

#if UNITY_IPHONE
using UnityEngine.SocialPlatforms.GameCenter;
#endif

//-------------------------------------------------------------------------------------------------
public class tGameCenter : tSocialBase
{
#region Private Data

	bool m_bReceivedPic;
	static tGameCenter s_instance;
	
	//-------------------------------------------------------------------------------------------------
	public static tGameCenter Get()
	{ 
		return s_instance;
	}

#endregion Private Data

#region MonoBehaviour Overrides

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
		if(Application.platform == RuntimePlatform.IPhonePlayer && m_bProviderEnabled && !m_bInitCalled)
		{
			m_bInitCalled = true;
		}
	}

	//-------------------------------------------------------------------------------------------------
	void Update()
	{
	}

#endregion Public Methods

	//-------------------------------------------------------------------------------------------------
	void AuthenticateCallback(bool bSuccess)
	{
		m_bUserLoggedIn = bSuccess;
		if(bSuccess)
		{
			tLog.Log(tLog.eType.Info, "GameCenter Login success: ID=" + Social.localUser.id);

			// Save login method
			tSocialManager.Get().SetNetwork(tSocialManager.eSocialNetwork.GameCenter);
			tPlayer.Get().SetLoginMethod(tSocialManager.eSocialNetwork.GameCenter);

			// Save social ID
			tLog.Log(tLog.eType.Info, "GameCenter Set SocialID: " + Social.localUser.id);
			tPlayer.Get().SetSocialID(Social.localUser.id);

			// Save Player name
			tPlayer.Get().SetPlayerName(Social.localUser.userName);

			// Null profile pic
			tPlayer.Get().SetProfilePic(null);

			m_state.SetMain((int) eState.GetPlayerProfilePic);
		}
		else
		{	
			tLog.Log(tLog.eType.Info, "GameCenter Login failed");
			tSocialManager.Get().SetNetwork(tSocialManager.eSocialNetwork.None);
			tPlayer.Get().SetLoginMethod(tSocialManager.eSocialNetwork.None);
			m_state.SetMain((int) eState.LoginFailed);
		}
	}

	//-------------------------------------------------------------------------------------------------
	public override void ReportScore(int score)
	{
	}

	//-------------------------------------------------------------------------------------------------
	public override void ShowLeaderboard()
	{
	}

	//-------------------------------------------------------------------------------------------------
	public override void UnlockAchievement(string achievementID)
	{
	}
	
	//-------------------------------------------------------------------------------------------------
	public override void ShowAchievements()
	{
	}
}
