using UnityEngine;

/// <summary>
/// The settings dialog: sound on or off, the player's profile, and either the connect panel (the
/// enabled ways to log in) or, logged in, the leader panel (log out, leaderboard, achievements).
/// </summary>
public class tSettingsDialog : MonoBehaviour
{
	public tWideText		m_soundText;
	public tWideText		m_nameText;
	public GameObject		m_profilePic;
	public tPanelConnect	m_panelConnect;
	public tPanelLeader		m_panelLeader;

	private bool			m_bProfileDirty = true;

	private static tSettingsDialog s_instance = null;

	public static tSettingsDialog Get()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
		gameObject.SetActive(false);
	}

	public void Open()
	{
		gameObject.SetActive(true);
		Repopulate();
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the panel that fits the log-in state.
	/// </summary>
	public void Repopulate()
	{
		bool bLoggedIn = tSocialManager.Get().GetCurrentNetwork() != tSocialManager.eSocialNetwork.None;
		m_panelConnect.gameObject.SetActive(!bLoggedIn);
		m_panelLeader.gameObject.SetActive(bLoggedIn);
		if (bLoggedIn)
		{
			m_panelLeader.Populate();
		}
		else
		{
			m_panelConnect.Populate();
		}
		m_bProfileDirty = true;
	}

	public void SetProfileDirty(bool bDirty)
	{
		m_bProfileDirty = bDirty;
	}

	void Update()
	{
		if (m_bProfileDirty)
		{
			m_bProfileDirty = false;
			string name = tPlayer.Get().GetPlayerName();
			bool bLoggedIn = tSocialManager.Get().GetCurrentNetwork() != tSocialManager.eSocialNetwork.None;
			m_nameText.SetString(bLoggedIn && name != null ? name : tLocalization.Get().GetLocalizedString("NotLoggedIn"));
			m_profilePic.renderer.material.mainTexture = tPlayer.Get().GetProfilePic();
			m_soundText.SetString(tLocalization.Get().GetLocalizedString(tPlayer.Get().GetSfxOn() ? "SoundOn" : "SoundOff"));
		}

		// The back press is taken here, so the screen behind does not act on it too.
		if (tStoreCommonScene.Get().BackButtonPressed())
		{
			tStoreCommonScene.Get().BackButtonPressed(false);
			Close();
		}
	}

	void OnButtonSoundClicked(tButton button)
	{
		tPlayer.Get().SetSfxOn(!tPlayer.Get().GetSfxOn());
		tStoreSound.Get().PlaySFX(tStoreSound.eSfx.Select);
		m_bProfileDirty = true;
	}

	void OnButtonFacebookClicked(tButton button)
	{
		tTopPanel.Get().Login(tSocialManager.eSocialNetwork.Facebook);
	}

	void OnButtonGoogleClicked(tButton button)
	{
		tTopPanel.Get().Login(tSocialManager.eSocialNetwork.GooglePlus);
	}

	void OnButtonAmazonClicked(tButton button)
	{
		tTopPanel.Get().Login(tSocialManager.eSocialNetwork.GameCircle);
	}

	void OnButtonGameCenterClicked(tButton button)
	{
		tTopPanel.Get().Login(tSocialManager.eSocialNetwork.GameCenter);
	}

	void OnButtonLogoutClicked(tButton button)
	{
		tTopPanel.Get().Logout();
	}

	void OnButtonLeaderboardClicked(tButton button)
	{
		tTopPanel.Get().ShowLeaderboard();
	}

	void OnButtonAchievementsClicked(tButton button)
	{
		tTopPanel.Get().ShowAchievements();
	}

	void OnButtonCloseClicked(tButton button)
	{
		tStoreSound.Get().PlaySFX(tStoreSound.eSfx.Select);
		Close();
	}
}
