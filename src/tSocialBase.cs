using UnityEngine;

/// <summary>
/// Base of the social providers (tFacebook, tGoogle, tGameCircle, tGameCenter): the provider's state
/// machine, whether it is enabled and signed in, and the calls tSocialManager forwards to it.
/// </summary>
public class tSocialBase : MonoBehaviour
{
	public enum eState
	{
		Init,
		Idle,
		LoggingIn,
		GetPlayerProfilePic,
		LoggingOut,
		LoginFailed,
	}

	public bool			m_bProviderEnabled = false;

	protected bool		m_bInitCalled = false;
	protected bool		m_bUserLoggedIn = false;
	protected tState	m_state = new tState();

	public bool IsLoggedIn()
	{
		return m_bUserLoggedIn;
	}

	/// <summary>
	/// Not in the middle of logging in or out.
	/// </summary>
	public bool IsIdle()
	{
		return m_state.GetMain() == (int)eState.Init || m_state.GetMain() == (int)eState.Idle;
	}

	public void Login()
	{
		m_state.SetMain((int)eState.LoggingIn);
	}

	public void Logout()
	{
		m_bUserLoggedIn = false;
		m_state.SetMain((int)eState.LoggingOut);
	}

	public virtual void Initialize()
	{
	}

	public virtual void ReportScore(int score)
	{
	}

	public virtual void ShowLeaderboard()
	{
	}

	public virtual void UnlockAchievement(string achievementID)
	{
	}

	public virtual void ShowAchievements()
	{
	}

	/// <summary>
	/// Asks for a player's picture address; GetPicURL answers it ("NULL" for none).
	/// </summary>
	public virtual void RequestProfilePicURL(string id)
	{
	}

	public virtual string GetPicURL()
	{
		return "NULL";
	}
}
