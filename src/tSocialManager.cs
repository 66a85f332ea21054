/*
 * Routes the game's social calls to one provider, chosen by m_network through GetProvider.
 * Facebook, GooglePlus, GameCircle and GameCenter map to their singletons. None, Anonymous and
 * Custom map to no provider, so calls made under them do nothing. Login starts the provider's
 * log-in and sets m_bLoggingIn. Update then polls until the provider is idle, and LoginFinished
 * becomes true only after that, while the player is logged in.
 */
using UnityEngine;

/// <summary>
/// The social network the player uses: the current one (None when logged out) and the primary one
/// the server config names. Log-in, log-out, scores, achievements and leaderboards go to the
/// current network's provider; a log-in that ends without the player signed in sets the network back
/// to None.
/// </summary>
public class tSocialManager : MonoBehaviour
{
	public enum eSocialNetwork
	{
		None,
		Anonymous,
		Facebook,
		GooglePlus,
		GameCircle,
		GameCenter,
		Custom,
	}

	private eSocialNetwork	m_network = eSocialNetwork.None;
	/// <summary>
	/// Only stored and returned here. It stays Facebook until SetPrimaryNetwork changes it.
	/// </summary>
	private eSocialNetwork	m_primaryNetwork = eSocialNetwork.Facebook;
	private bool			m_bLoggingIn = false;

	private static tSocialManager s_instance = null;

	public static tSocialManager Get()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void Initialize()
	{
		// Each provider's Get must already return its instance, so their Awake must have run. The
		// enabled check is left to each provider's own Initialize.
		tSocialBase[] providers = { tFacebook.Get(), tGoogle.Get(), tGameCircle.Get(), tGameCenter.Get() };
		for (int i = 0; i < providers.Length; ++i)
		{
			providers[i].Initialize();
		}
	}

	tSocialBase GetProvider()
	{
		switch (m_network)
		{
			case eSocialNetwork.Facebook:	return tFacebook.Get();
			case eSocialNetwork.GooglePlus:	return tGoogle.Get();
			case eSocialNetwork.GameCircle:	return tGameCircle.Get();
			case eSocialNetwork.GameCenter:	return tGameCenter.Get();
		}
		// None, Anonymous and Custom all reach here.
		return null;
	}

	void Update()
	{
		if (m_bLoggingIn)
		{
			tSocialBase provider = GetProvider();
			// A null provider ends the wait at once.
			if (provider == null || provider.IsIdle())
			{
				m_bLoggingIn = false;
				// After tFacebook's LoginFailed, the network is already None. GetProvider then
				// returns null, this branch runs, and it logs "Login failed: None".
				if (provider == null || !provider.IsLoggedIn())
				{
					tLog.Log(tLog.eType.Info, "Login failed: " + m_network);
					m_network = eSocialNetwork.None;
				}
			}
		}
	}

	public void SetNetwork(eSocialNetwork network)
	{
		m_network = network;
	}

	public eSocialNetwork GetCurrentNetwork()
	{
		return m_network;
	}

	public void SetPrimaryNetwork(eSocialNetwork network)
	{
		m_primaryNetwork = network;
	}

	public eSocialNetwork GetPrimaryNetwork()
	{
		return m_primaryNetwork;
	}

	public void Login()
	{
		tSocialBase provider = GetProvider();
		// When the network has no provider, or its provider is disabled, the network becomes None
		// and no log-in starts.
		if (provider == null || !provider.m_bProviderEnabled)
		{
			m_network = eSocialNetwork.None;
			return;
		}
		provider.Login();
		m_bLoggingIn = true;
	}

	public bool LoginFinished()
	{
		tSocialBase provider = GetProvider();
		// False while a log-in is pending. It also stays false after a failed log-in, because the
		// network is None by then.
		return !m_bLoggingIn && provider != null && provider.IsLoggedIn();
	}

	public void Logout()
	{
		tSocialBase provider = GetProvider();
		if (provider != null)
		{
			provider.Logout();
		}
	}

	public void ReportScore(int score)
	{
		tSocialBase provider = GetProvider();
		// Scores and achievements go only to a logged-in provider. Leaderboards, achievements and
		// picture requests go to any provider.
		if (provider != null && provider.IsLoggedIn())
		{
			provider.ReportScore(score);
		}
	}

	public void UnlockAchievement(string achievementID)
	{
		tSocialBase provider = GetProvider();
		if (provider != null && provider.IsLoggedIn())
		{
			provider.UnlockAchievement(achievementID);
		}
	}

	public void ShowLeaderboard()
	{
		tSocialBase provider = GetProvider();
		if (provider != null)
		{
			provider.ShowLeaderboard();
		}
	}

	public void ShowAchievements()
	{
		tSocialBase provider = GetProvider();
		if (provider != null)
		{
			provider.ShowAchievements();
		}
	}

	public void RequestProfilePicURL(string id)
	{
		tSocialBase provider = GetProvider();
		if (provider != null)
		{
			provider.RequestProfilePicURL(id);
		}
	}

	public string GetPicURL()
	{
		tSocialBase provider = GetProvider();
		// "NULL" is the providers' value for "no picture", so having no network looks like a user
		// without one.
		return (provider != null) ? provider.GetPicURL() : "NULL";
	}
}
