/*
 * Singleton top bar that persists across scene loads and switches between a store set and a game
 * set. Public calls and button handlers only pick a main state; Update then runs that state's
 * sub-steps over later frames, using message boxes to report login progress, confirm logout or
 * show a login error. After the state machine, Update redraws coins and score when the profile is
 * marked dirty. In the game set it also redraws the current pack's picture, title and level when
 * they change.
 */
using UnityEngine;

public class tTopPanel : MonoBehaviour
{
	public GameObject	m_storeSet;
	public GameObject	m_gameSet;
	public GameObject	m_coinObject;

	public tWideText	m_coinsText;

	public GameObject	m_gameTitleObj;
	public GameObject	m_packPictureObj;
	public tWideText	m_packTitleObj;
	public tWideText	m_packPicNumObj;

	public GameObject	m_rightLimit;

	public Animator		m_scoreButton;
	public tWideText	m_scoreObj;

	/// <summary>
	/// Set by Show, ShowGameSet, ShowStoreSet and SetProfileDirty; Update rewrites the coin and
	/// score text while it is true, then clears it.
	/// </summary>
	bool			m_bProfileDirty;

	private enum eSet
	{
		None = -1,

		Store = 0,
		Game,
	}

	/// <summary>
	/// While None, Update redraws no pack details until ShowGameSet or ShowStoreSet is called.
	/// </summary>
	eSet m_set = eSet.None;
	/// <summary>
	/// Start at -1 so that a first pack with any other ID or level is drawn.
	/// </summary>
	int m_lastPackID = -1;
	int m_lastPackLevel = -1;

	private enum eState
	{
		Idle = 0,
		Login,
		Logout,
		Leaderboard,
		Achievements,
		LoginError,
	}

	tState m_state = new tState();

	public Vector3 GetCoinPosition()
	{
		return m_coinObject.transform.position;
	}

	public void SetProfileDirty( bool bDirty )
	{
		m_bProfileDirty = bDirty;
	}

	static tTopPanel s_instance;
	public static tTopPanel Get()
	{
		return s_instance;
	}
	
	/// <summary>
	/// Show(false) hides the panel at start and marks the profile dirty; DontDestroyOnLoad keeps
	/// this object across scene loads.
	/// </summary>
	void Awake()
	{
		s_instance = this;
		Show(false);

		DontDestroyOnLoad(gameObject);
	}

	void Update () 
	{
		m_state.Update();

		switch( (eState)m_state.GetMain() )
		{
		case eState.Idle:
			break;
		case eState.Login:
			{
				int subState = m_state.GetSub();
				switch( subState )
				{
				// Opens a box without buttons and starts the login, then waits in sub-step 1.
				case 0:
					tMessageBox.Get().Open(tMessageBox.eType.Info,
					                       tLocalization.Get().GetLocalizedString("Login"),
					                       tLocalization.Get().GetLocalizedString("Facebook_Login_Process"),
					                       false);

					tSocialManager.Get().Login();
					m_state.IncSub();
					break;
				case 1:
					// A network of None is checked before LoginFinished and counts as a failed
					// login.
					if( tSocialManager.Get().GetCurrentNetwork() == tSocialManager.eSocialNetwork.None )
					{
						tMessageBox.Get().Close();
						m_state.SetMain((int)eState.LoginError);
					}
					else if( tSocialManager.Get().LoginFinished() )
					{
						// On success the settings, leaderboard entries and packs are refreshed
						// before the box closes.
						tSettingsDialog.Get().Repopulate();

						tLeaderboardManager.Get().ClearEntries();
						
						tPlayer.Get().LoadPacksFromParse();

						tMessageBox.Get().Close();
						m_state.SetMain((int)eState.Idle);
					}
					break;
				}
			}
			break;

		case eState.Logout:
			{
				int subState = m_state.GetSub();
				switch( subState )
				{
				case 0:
					tMessageBox.Get().Open(   
					                       tMessageBox.eType.YesNo,
					                       tLocalization.Get().GetLocalizedString("LogoutFBTitle"),
					                       tLocalization.Get().GetLocalizedString("LogoutWarning"),
					                       false ) ;
					m_state.IncSub();
					break;
				case 1:
					// Waits until a button is picked; any button closes the box, but only Yes logs
					// out.
					if( tMessageBox.Get().GetResult() != tMessageBox.eButtonID.None )
					{
						tMessageBox.Get().Close();
						if( tMessageBox.Get().GetResult() == tMessageBox.eButtonID.Yes )
						{
							tLeaderboardManager.Get().ClearEntries();
							tSocialManager.Get().Logout();
							tPlayer.Get().ClearSocialData();
							Get().SetProfileDirty(true);
							// With a store scene loaded its lists are marked dirty; otherwise the
							// store is opened.
							if( tStoreScene.Get() != null )
							{
								tStoreScene.Get().StoreItemsDirty(true);
								tStoreScene.Get().PacksInPlayDirty(true);
							}
							else
							{
								tStoreCommonScene.Get().OpenStore();
							}
						}
						m_state.SetMain((int)eState.Idle);
					}
					break;
				}
			}
			break;
			
		case eState.Leaderboard:
			// Custom logins use the in-game leaderboard dialog; all other networks use the social
			// manager's.
			if( tPlayer.Get().GetLoginMethod() == tSocialManager.eSocialNetwork.Custom )
			{
				tLeaderboardDialog.Get().Open();
			}
			else
			{
				tSocialManager.Get().ShowLeaderboard();
			}

			// Leaderboard and Achievements act once and return to Idle in the same frame.
			m_state.SetMain((int)eState.Idle);
			break;
			
		case eState.Achievements:
			tSocialManager.Get().ShowAchievements();
			m_state.SetMain((int)eState.Idle);
			break;

		case eState.LoginError:
			{
				int subState = m_state.GetSub();
				switch( subState )
				{
				case 0:
					tMessageBox.Get().Open( tMessageBox.eType.Ok,
					                       tLocalization.Get().GetLocalizedString("Error"),
					                       tLocalization.Get().GetLocalizedString("LoginFailed"),
					                       false );
					m_state.IncSub();
					break;
				case 1:
					// After Ok, the settings and profile are refreshed as they would be after a
					// logout, but no logout is made.
					if( tMessageBox.Get().GetResult() != tMessageBox.eButtonID.None )
					{
						tMessageBox.Get().Close();
						tSettingsDialog.Get().Repopulate();
						Get().SetProfileDirty(true);
						if( tStoreScene.Get() != null )
						{
							tStoreScene.Get().StoreItemsDirty(true);
							tStoreScene.Get().PacksInPlayDirty(true);
						}
						m_state.SetMain((int)eState.Idle);
					}
					break;
				}
			}
			break;
		}


		// profile UI refresh
		if( tPlayer.Get() != null )
		{
			if( m_bProfileDirty == true )
			{
				m_coinsText.SetString( tPlayer.Get().GetCoins().ToString() );
				m_scoreObj.SetString( tPlayer.Get().GetScore().ToString() );
				m_bProfileDirty = false;
			}
		
			switch( m_set )
			{
			case eSet.Store:
				break;
			case eSet.Game:
				{
					tPack pack = tPlayer.Get().GetCurrentPack();
					if( pack != null )
					{
						// Runs only when the current pack differs from the last one drawn.
						if( pack.m_packID != m_lastPackID )
						{
							tStoreItem item = tPackManager.Get().GetStoreItemFromID( pack.m_packID ); 
							item.SetPicRequired(true);
							m_packPictureObj.GetComponent<Renderer>().material.mainTexture = item.GetIcon();
							
							// The title wraps at the horizontal gap up to m_rightLimit; a title at
							// x 1.0 with the limit at 4.5 wraps at 3.5.
							float gapWidth = m_rightLimit.transform.position.x - m_packTitleObj.transform.position.x;
							m_packTitleObj.m_wordWrapWidth = gapWidth;

							m_packTitleObj.SetString( item.GetTitle().ToUpper() );

							// The ID is cached only once the raw icon exists, so this block runs
							// every frame until the picture has loaded, setting the texture again
							// each time.
							if( item.GetIconRaw() != null )
							{
								m_lastPackID = pack.m_packID;
							}
						}
						int level = pack.GetLevel();
						if( level != m_lastPackLevel )
						{
							// Shows a one-based level, so level 0 is formatted as "1"; for a
							// completed pack the cached level is not updated, so the check repeats
							// each frame.
							if( pack.IsCompleted() == false )
							{
								string str = tLocalization.Get().GetLocalizedString("LevelNumber");
								string result = string.Format(str, (level+1).ToString());
								m_packPicNumObj.SetString(result);
								m_lastPackLevel = level;
							}
						}
					}
				}
				break;
			}
		}

	}

	/// <summary>
	/// Selects the network, then enters Login; the login itself starts on the next Update.
	/// </summary>
	public void Login( tSocialManager.eSocialNetwork network )
	{
		tSocialManager.Get().SetNetwork( network );
		m_state.SetMain((int)eState.Login);
	}

	/// <summary>
	/// Does nothing unless a network is logged in.
	/// </summary>
	public void Logout( )
	{
		if( tSocialManager.Get().GetCurrentNetwork() != tSocialManager.eSocialNetwork.None )
		{
			m_state.SetMain((int)eState.Logout);
		}
	}
	
	public void ShowLeaderboard( )
	{
		m_state.SetMain((int)eState.Leaderboard);
	}
	
	public void ShowAchievements( )
	{
		m_state.SetMain((int)eState.Achievements);
	}

	/// <summary>
	/// Marks the profile dirty so that coins and score are redrawn on the next Update while the
	/// panel is active.
	/// </summary>
	public void Show( bool bShow )
	{
		gameObject.SetActive( bShow );
		m_bProfileDirty = true;
	}

	/// <summary>
	/// Swaps in the game set; the score button is shown only if tPlayerGame allows it.
	/// </summary>
	public void ShowGameSet()
	{
		m_set = eSet.Game;
		m_storeSet.SetActive(false);
		m_gameSet.SetActive(true);
		m_bProfileDirty = true;

		m_scoreButton.gameObject.SetActive( tPlayerGame.Get().ShowLeaderboardButton() );
	}

	public void ShowStoreSet()
	{
		m_set = eSet.Store;
		m_gameSet.SetActive(false);
		m_storeSet.SetActive(true);
		m_bProfileDirty = true;

		m_scoreButton.gameObject.SetActive( tPlayerGame.Get().ShowLeaderboardButton() );
	}

	public void SetGameTitleTexture( Texture2D tex )
	{
		m_gameTitleObj.GetComponent<Renderer>().material.mainTexture = tex;
	}

	public void PulseScore()
	{
		m_scoreButton.SetTrigger("Pulse");
	}

	/// <summary>
	/// The click is ignored while the shop button is disabled; tPlayerGame is told first only when
	/// it exists.
	/// </summary>
	void OnButtonStoreClicked(tButton button)
	{
		if( tStoreCommonScene.Get().ShopButtonEnabled() )
		{
			tStoreSound.Get().PlaySFX( tStoreSound.eSfx.Select );
			if( tPlayerGame.Get() != null )
			{
				tPlayerGame.Get().GoingToStore();
			}
			tStoreCommonScene.Get().OpenStore();
		}
	}
	void OnButtonSettingsClicked(tButton button)
	{
		tStoreSound.Get().PlaySFX( tStoreSound.eSfx.Select );
		tSettingsDialog.Get().Open();
	}
	void OnButtonCoinsClicked(tButton button)
	{
		tStoreSound.Get().PlaySFX( tStoreSound.eSfx.Select );
		tIAPDialog.Get().Open();
	}
	/// <summary>
	/// With no network logged in, a tap logs into the primary network through the Login state;
	/// otherwise it opens the leaderboard.
	/// </summary>
	void OnButtonScoreClicked(tButton button)
	{
		tStoreSound.Get().PlaySFX( tStoreSound.eSfx.Select );
		if( tSocialManager.Get().GetCurrentNetwork() == tSocialManager.eSocialNetwork.None )
		{
			tSocialManager.Get().SetNetwork( tSocialManager.Get().GetPrimaryNetwork() );
			m_state.SetMain((int)eState.Login);
		}
		else
		{
			ShowLeaderboard();
		}
	}
}
