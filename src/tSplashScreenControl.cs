/*
 * Runs the splash sequence as a tState machine ticked in Update. Init plays the splash audio if
 * the saved sound setting allows. LoadCommonScenes additively loads the StoreCommon and GameCommon
 * scenes and waits until their singletons exist. LoadMainMenu then starts the tutorial pack in the
 * Game scene or opens PackStore. Every step advances m_tick, which scales the progress bar.
 */
using PreviewLabs;
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class tSplashScreenControl : MonoBehaviour
{
	private enum eState {Init, LoadCommonScenes, LoadMainMenu}
	//--------------State machine enums and member var
	private tState m_state = new tState();

	public GameObject m_screen;

	public AudioSource m_splashAudio;

	public tQuad m_progressObj;
	
	private int	m_tick;	//Actual ticks
	/// <summary>
	/// Matches the minimum tick count: one each for Init, two timed waits, two loads, two singleton
	/// checks and the fade. Extra waiting frames push past 7, and the progress is clamped.
	/// </summary>
	private int m_maxTick = 7; //Total ticks
	//---------------Singleton-----------------
	private static tSplashScreenControl s_instance;
	public static tSplashScreenControl Get()
	{
		return s_instance;
	}
	
	void Awake()
	{
		s_instance = this;	
	}
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		m_state.Update();
		switch((eState)m_state.GetMain())
		{
		case eState.Init:
			if (m_splashAudio != null)
			{
				// Reads the sound setting straight from PlayerPrefs, defaulting to on.
				bool bOn = PlayerPrefs.GetInt("SfxOn", 1) > 0 ? true : false;
				if (bOn)
				{
					m_splashAudio.Play();
				}
			}
			m_tick++;
			m_state.SetMain((int)eState.LoadCommonScenes);
			break;
			
		case eState.LoadCommonScenes:
			switch(m_state.GetSub())
			{
			case 0:
				if (m_state.GetTime() > 0.25f)
				{
					m_tick++;
					m_state.IncSub();
				}
				break;

			case 1:
				if (m_state.GetTime() > 0.5f)
				{
					m_tick++;
					Application.LoadLevelAdditive("StoreCommon");
					m_state.IncSub();
				}
				break;
					
			case 2:
				m_tick++;
				// Waits a frame at a time until the additively loaded scene's tStoreCommonScene
				// singleton is available.
				if (tStoreCommonScene.Get() != null)
				{
					m_state.IncSub();
				}
				break;
			
			case 3:
				m_tick++;
				Application.LoadLevelAdditive("GameCommon");
				m_state.IncSub();
				break;
					
			case 4:
				m_tick++;
				// tProjectSettings must exist before LoadMainMenu, which uses settings from the
				// loaded common scenes.
				if (tProjectSettings.Get() != null)
				{
					m_state.SetMain((int)eState.LoadMainMenu);
				}
				break;
			}
			break;

		case eState.LoadMainMenu:
			switch(m_state.GetSub())
			{
			case 0:
				m_tick++;
				tFade.Get().ForceOut(0);
				m_state.IncSub();
				break;

			//Figure out where to go: tutorial or store
			case 1:
				// Stages before NoMoreMoves are the unfinished tutorial; NoMoreMoves marks it as done.
				if (tPlayerGame.Get().PlayTutorial() && tPlayerGame.Get().GetTutorialStage() < (int)tTutorial.eStage.NoMoreMoves)
				{
					// Fixed pack ID used for the tutorial.
					int packID = 236; 
					tPlayer.Get().SetCurrentPack(packID);
					bool bPackLoaded = tPackManager.Get().InitPack(packID);
					if (bPackLoaded)
					{
						Application.LoadLevel("Game"); 						
					}
					else
					{
						// If the tutorial pack fails to load, the tutorial is marked finished so
						// the check above sends the player to PackStore from then on.
						tPlayerGame.Get().PlayTutorial(false);
						tPlayerGame.Get().SetTutorialStage((int)tTutorial.eStage.NoMoreMoves);
						Application.LoadLevel("PackStore"); 
					}
				}
				else
				{
					Application.LoadLevel("PackStore"); 
				}
				break;
			}
			break;
		}
		
		// The bar's x scale is ticks over 7, e.g. 4 ticks gives about 0.57, capped at 1.
		float progress = (float)m_tick / (float)m_maxTick;
		if (progress > 1.0f)
		{
			progress = 1.0f;
		}
		m_progressObj.transform.localScale = new Vector3(progress, 1.0f, 1.0f);
	}

}
