/*
 * Persistent store-side controller that survives scene loads and moves between scenes behind a
 * fade. OpenStore and OpenGameScene act only while Idle; Update then fades out, waits for the fade
 * to finish, loads the target scene and returns to Idle. In Init it waits until tProjectSettings
 * exists, then initialises the shared managers once through InitializeSingletons, while
 * StartSingletons is a separate one-time step that tStoreScene triggers later. Each Idle frame
 * samples Escape into a one-frame back-button flag.
 */
#region USING_STATEMENTS
using UnityEngine;
#endregion


public class tStoreCommonScene : MonoBehaviour
{
	#region MEMBER_VARIABLES
	public Camera		m_commonCamera;
	#endregion


	#region PRIVATE_MEMBERS
	bool				m_bReady;
	bool				m_bStarted;
	bool				m_bShopButtonEnabled = true;
	bool				m_bBackButtonPressed;

	tState				m_state = new tState();

	/// <summary>
	/// Scene loaded by the OpenGameScene transition; SetStoreReturnScene replaces it.
	/// </summary>
	string				m_returnToScene = "Game";

	static tStoreCommonScene s_instance;

	public enum eState {
		Init,
		Idle,
		OpenStore,
		OpenGameScene
	}
	#endregion


	#region GAME OPENING REQUESTS
	public void SetStoreReturnScene (string returnTo) {
		m_returnToScene = returnTo;
	}

	public void OpenStore () {
		if ( m_state.GetMain() == (int) eState.Idle ) {
			m_state.SetMain( (int) eState.OpenStore );
		}
	}

	public void OpenGameScene () {
		if ( m_state.GetMain() == (int) eState.Idle ) {
			m_state.SetMain( (int) eState.OpenGameScene );
		}
	}
	#endregion


	#region PUBLIC_INTERFACE
	public bool IsReady () {
		return m_bReady;
	}

	public void ShopButtonEnabled (bool bEn) {
		m_bShopButtonEnabled = bEn;
	}

	public bool ShopButtonEnabled () {
		return m_bShopButtonEnabled;
	}

	public void BackButtonPressed (bool bPressed) {
		m_bBackButtonPressed = bPressed;
	}

	public bool BackButtonPressed () {
		return m_bBackButtonPressed;
	}
	#endregion


	#region STATIC_MEMBERS
	public static tStoreCommonScene Get () {
		return s_instance;
	}
	#endregion


	#region UNITY_CALLBACKS
	void Awake () {
		// Each new instance replaces s_instance, unlike tProjectSettings, which keeps the first.
		s_instance = this;

		tUtils.DontDestroyOnLoadRecursive( gameObject );
	}

	void Update () {
		m_state.Update();

		// Reset back button pressed.
		m_bBackButtonPressed = false;

		// The flag is cleared before OnIdle sets it, so readers see it true only during the frame
		// Escape went down; outside Idle only an outside BackButtonPressed(true) call can raise
		// it, and the next Update clears it.
		switch ( (eState) m_state.GetMain() ) {
			case eState.Init:	OnInit();	break;
			case eState.Idle:	OnIdle();	break;

			case eState.OpenStore:
				// Sub-state 0 starts the fade and sub-state 1 polls it, so the scene load waits
				// for the fade to finish.
				switch ( m_state.GetSub() ) {
					case 0:
						tFade.Get().FadeOut( 1 );

						m_state.IncSub();
						break;

					case 1:
						if ( tFade.Get().FadeFinished() ) {
							Application.LoadLevel( "PackStore" );

							m_state.SetMain( (int) eState.Idle );
						}
						break;
				}
				break;

			case eState.OpenGameScene:
				switch ( m_state.GetSub() ) {
					case 0:
						tFade.Get().FadeOut( 1 );

						m_state.IncSub();
						break;

					case 1:
						if ( tFade.Get().FadeFinished() ) {
							// Before leaving, SetPicRequired is set true only for the store item
							// whose pack ID matches the player's current pack, and false for the
							// rest.
							int numItems = tPackManager.Get().GetNumStoreItems();
							int currentPackID = tPlayer.Get().GetCurrentPackID();

							for ( int i=0; i<numItems; ++i ) {
								tStoreItem si = tPackManager.Get().GetStoreItemFromIndex( i );

								si.SetPicRequired( si.GetPackID() == currentPackID );
							}

							Application.LoadLevel( m_returnToScene );

							tGlobals.Get().LeaveStore();

							m_state.SetMain( (int) eState.Idle );
						}
						break;
				}
				break;
		}
	}
	#endregion


	#region INTERNAL_SINGLETON_MGMNT
	#region MGMT
	public void InitializeSingletons () {
		// m_bReady makes this run once; billing and local notifications start only after the five
		// managers are initialised in this order.
		if ( !m_bReady ) {
			tPackManager.Get().Initialize();
			tPlayer.Get().Initialize();
			tColorManager.Get().Initialize();
			tButtonManager.Get().Initialise();
			tSocialManager.Get().Initialize();

			tIAPManager.Get().InitializeBilling();

			tLocalNotifications.Get().StartNotifications();

			m_bReady = true;
		}
	}

	public void StartSingletons () {
		// Runs at most once; tStoreScene calls it on every Open frame after two seconds, relying
		// on this guard.
		if( !m_bStarted )
		{
			tPackManager.Get().StartPlay();
			tColorManager.Get().StartPlay();

			m_bStarted = true;
		}
	}
	#endregion


	#region STATE HANDLERS
	void OnInit () {
		switch ( m_state.GetMain() ) {
			case (int) eState.Init:
				// PackStore is loaded additively only when none of the store, game or splash
				// scenes has registered its singleton.
				if ( tStoreScene.Get() == null && tGameScreen.Get() == null && tSplashScreenControl.Get() == null ) {
					Application.LoadLevelAdditive( "PackStore" );
				}
		
				// Wait for ProjSettings to load.
				if ( tProjectSettings.Get() != null ) {
					InitializeSingletons();

					m_state.SetMain( (int) eState.Idle );
				}
				break;
		}
	}
	void OnIdle () {
		m_bBackButtonPressed = Input.GetKeyDown( KeyCode.Escape );
	}
	#endregion
	#endregion

}
