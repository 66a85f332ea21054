/*
 * Holds app-wide game flags that persist across scene loads: the paused state, whether a pack is
 * starting, and a pair of flags recording that the application was paused and then resumed. Awake
 * registers the instance and keeps its object tree alive. The store and purchase notifications
 * trigger ads.
 */
using UnityEngine;

public class tGlobals : MonoBehaviour
{
	public enum eScene
	{
		Login,
		Game,
		Loading,
		None
	}
	
	public Camera					m_2DCamera;
	public Texture2D				m_titleLogo;

	private bool					m_bPaused = false;
	private bool					m_bStartingPack = false;
	
	private bool					m_bFirstTimeInStore = true;
	private bool m_pauseHitFlag = false;
	private bool m_unPauseHitFlag = false;
		
	private static tGlobals s_instance = null;
	
	void Awake()
	{
		s_instance = this;	
		if (m_2DCamera != null)
		{
			// The scene's own 2D camera is removed on wake.
			Destroy(m_2DCamera.gameObject);
		}

		tUtils.DontDestroyOnLoadRecursive(this.gameObject);
	}
	
// Use this for initialization
	void Start ()
	{
		tStoreCommonScene.Get().SetStoreReturnScene("Game");
		tTopPanel.Get().SetGameTitleTexture(m_titleLogo);
	}
	
// Update is called once per frame
	void Update ()
	{
	}
	
	public void ResetPauseUnpauseFlags()
	{ 
		// Resets both pause flags before watching for a new pause and resume pair.
		m_pauseHitFlag = m_unPauseHitFlag = false;
	}

	public void FakePauseUnpause()
	{
		// Marks both flags as hit, as if a pause and a resume had happened.
		m_pauseHitFlag = m_unPauseHitFlag = true;
	}
	
	public bool HasPausedAndUnpaused()
	{
		// True only after both a pause and a resume have been seen since the last reset.
		return m_pauseHitFlag && m_unPauseHitFlag;
	}

	public void GamePaused(bool bPaused)
	{
		m_bPaused = bPaused;
	}

	public bool GamePaused()
	{
		return m_bPaused;
	}
	
	void OnApplicationPause(bool bPaused)
	{
		tLog.Log(tLog.eType.Status, "tGlobals Paused: "+bPaused);
		if(bPaused)
		{
			m_pauseHitFlag = true;
		}
		else
		{
			m_unPauseHitFlag = true;
		}
	}
	
	public void StartingPack(bool bStarting)
	{
		m_bStartingPack = bStarting;
	}
	
	public bool StartingPack()
	{
		return m_bStartingPack;
	}
	
	public void StoreOpened()
	{
		// No ad is triggered on the first store opening, only on later ones.
		if (!m_bFirstTimeInStore)
		{
			tAdManager.Get().Trigger(tAdManager.eTrigger.GoingToStore);
		}
		m_bFirstTimeInStore = false;
	}
	
	public void LeaveStore()
	{
		tPlayer.Get().IncFirstTimeInStore();	// have opened the store and moved to game puzzle
	}
	
	public void IAPOpened()
	{
	}
	
	public void IAPClosed()
	{
		tAdManager.Get().Trigger(tAdManager.eTrigger.CloseIAPMenu);
	}	

	public static tGlobals Get()
	{
		return s_instance;
	}
}
