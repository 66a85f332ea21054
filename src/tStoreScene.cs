/*
 * Runs the pack store screen: four scroll rows of store items plus one row of the player's
 * uncompleted packs, built from tPackManager and tPlayer data through tScrollList factory
 * callbacks. A state machine drives it. Init loads the shared StoreCommon and GameCommon scenes
 * when absent, then builds the rows, fades in and picks a tutorial or Open. Open rebuilds rows
 * marked dirty, starts the shared singletons after two seconds, handles back presses and runs the
 * idle wobble hint. Button callbacks start previews, launch packs through tStoreCommonScene, or
 * route to ReloadPack, which asks before reopening the preview.
 */
#region USING_STATEMENTS
using UnityEngine;
#endregion


public class tStoreScene : MonoBehaviour
{
	#region MEMBER_VARIABLES
	public Camera			m_storeCamera;

	public GameObject		m_pipTopPos;
	public GameObject		m_pipBottomPos;

	public tPackButton		m_packButtonPrefab;
	public tPackButton		m_ownedPackPrefab;

	public tScrollList[]	m_scrollRow;
	public tScrollList		m_scrollInPlay;

	public GameObject		m_titleNormal;
	public GameObject		m_titleTutorial;
	#endregion


	#region PRIVATE_MEMBERS
	/// <summary>
	/// Row index read by CreateStoreItemCard, which receives only an item index; BuildStoreItems
	/// sets it before each row's Init.
	/// </summary>
	int		m_callbackRow;

	/// <summary>
	/// Set from outside through the DIRTIES setters; Open rebuilds the matching rows and clears the
	/// flag.
	/// </summary>
	bool	m_bPacksInPlayDirty;
	bool	m_bStoreItemsDirty;
	/// <summary>
	/// Selects the ReloadPack prompt text: true after a failed launch, false after a long press.
	/// </summary>
	bool	m_bReloadForced;
	/// <summary>
	/// Wobble hint state: m_fidgetTimer counts seconds without scrolling and m_nextFidgetRow picks
	/// the row that wobbles next.
	/// </summary>
	bool	m_bFidgetActive = true;
	float	m_fidgetTimer;
	int		m_nextFidgetRow;

	bool	m_bCentralizeScroll;

	/// <summary>
	/// The four-row loops below also index m_scrollRow 0 to 3, so that array needs at least four
	/// lists.
	/// </summary>
	System.Collections.Generic.List<tStoreItem>[]	m_rows = new System.Collections.Generic.List<tStoreItem>[4];	// One for each row.

	tState	m_state = new tState();

	static tStoreScene s_instance = null;

	public enum eState {
		Init,
		Open,
		ReloadPack,
		ConfirmQuit,
		ShopTutorial1,
		ShopTutorial2,
		CloseApp
	}
	#endregion


	#region DIRTIES
	public void StoreItemsDirty (bool bDirty) {
		m_bStoreItemsDirty = bDirty;
	}

	public void PacksInPlayDirty (bool bDirty) {
		m_bPacksInPlayDirty = bDirty;
	}
	#endregion


	#region STATIC_MEMBERS
	public static tStoreScene Get () {
		return s_instance;
	}
	#endregion


	#region UNITY CALLBACKS
	void Awake () {
		s_instance = this;
	}

	void Update () {
		m_state.Update();

		switch ( (eState) m_state.GetMain() ) {
			case eState.Init:			OnInit();			break;
			case eState.Open:			OnOpen();			break;
			case eState.ReloadPack:		OnReloadPack();		break;
			case eState.ConfirmQuit:	OnConfirmQuit();	break;
			case eState.ShopTutorial1:	OnShopTutorial1();	break;
			case eState.ShopTutorial2:	OnShopTutorial2();	break;
			case eState.CloseApp:		OnCloseApp();		break;
		}
	}
	#endregion


	#region BUILD
	void BuildStoreItems (bool bResetPos) {
		// Clear existing.
		for ( int i=0; i<4; ++i ) {
			// Rows are rebuilt from scratch on every call.
			m_rows[i] = new System.Collections.Generic.List<tStoreItem>();
		}

		int numStoreItems = tPackManager.Get().GetNumStoreItems();

		for ( int i=0; i<numStoreItems; ++i ) {
			tStoreItem si = tPackManager.Get().GetStoreItemFromIndex( i );

			// Items whose row is outside 0 to 3, whose pack the player already has, or that lack
			// an icon are left out.
			int row = si.GetRow();
			if ( row >= 0 && row < 4 ) {
				// Only build back not already downloaded.
				if ( tPlayer.Get().GetPackFromID( si.GetPackID() ) == null && si.HasIcon() ) {
					m_rows[row].Add( si );					// Add to sorting pile.
				}
			}
		}


		// Sort
		for ( int i=0; i<4; ++i ) {
			// List.Sort with no comparer relies on tStoreItem being comparable for the row order.
			m_rows[i].Sort();
		}


		// Build.
		for ( int i=0; i<4; ++i ) {
			// Init calls CreateStoreItemCard synchronously for every item of the row, so
			// m_callbackRow must be set first.
			m_callbackRow = i;

			// Store rows are never centred, unlike the in-play row.
			m_scrollRow[i].Init( m_rows[i].Count, CreateStoreItemCard, bResetPos, false );
		}

		// Once KillFidget has been stored the wobble stays off; otherwise the rebuild counts as
		// activity and restarts the timer.
		if ( PreviewLabs.PlayerPrefs.HasKey( "KillFidget" ) ) {
			m_bFidgetActive = false;
		}
		else {
			CancelFidget();
		}
	}

	public void BuildPacksInPlay (bool bResetPos) {
		bool bBanner = tProjectSettings.Get().m_bBannersOn;
		// With banners on, the in-play row moves to the top marker, otherwise to the bottom one.
		Vector3 pos = bBanner ? m_pipTopPos.transform.localPosition : m_pipBottomPos.transform.localPosition;

		m_scrollInPlay.transform.localPosition = pos;

		// Init scroll Pack.
		int numPacks = tPlayer.Get().GetNumUncompletedPacks();
		// Centring follows m_bCentralizeScroll, which Init sets true on the first store visit.
		m_scrollInPlay.Init( numPacks, CreatePackCard, bResetPos, m_bCentralizeScroll );

		CancelFidget();
	}
	#endregion


	#region CARD CREATION
	#region CARD_CREATION
	GameObject CreateStoreItemCard (int itemIndex) {
		// New Button.
		tPackButton go = (tPackButton) Instantiate( m_packButtonPrefab );
		go.name = "StoreItemButton";

		// All buttons need this.
		tButton button = go.GetComponent<tButton>();

		// Set Id.
		tStoreItem si = m_rows[m_callbackRow][itemIndex];
		// m_ID carries the pack ID that the click handlers read back.
		button.m_ID = si.GetPackID();

		// Set graphics.
		go.Setup( si );
		
		return go.gameObject;
	}
	#endregion

	#region PACK_CREATION
	GameObject CreatePackCard (int itemIndex) {
		#region OWNED_PACK_LOAD
		// New Button.
		tPackButton go = (tPackButton) Instantiate( m_ownedPackPrefab );
		go.name = "PackButton";

		// All buttons need this.
		tPack p = tPlayer.Get().GetUnCompletedPack( itemIndex );	// Retain owned pack ids, never load packmanager packs.
		tButton button = go.GetComponent<tButton>();

		// Set common hash.
		button.m_ID = p.m_packID;

		// Set Graphics.
		tStoreItem si = tPackManager.Get().GetStoreItemFromID( p.m_packID );	// Use filename here.
		go.Setup( si );

		// Stops finger play buttons switching off.
		button.PreserveOffState();
		#endregion

		return go.gameObject;
	}
	#endregion

	#region FIDGET
	void CancelFidget () {
		m_fidgetTimer = 0.0f;
	}

	void KillFidget () {
		// Kill it and save.
		m_bFidgetActive = false;

		// Storing the flag makes later BuildStoreItems calls keep the wobble off.
		PreviewLabs.PlayerPrefs.SetInt( "KillFidget", 1 );
	}

	void UpdateFidget () {
		if ( m_bFidgetActive ) {
			// Example: the first wobble fires after 5 s without scrolling; subtracting 2 leaves
			// the timer near 3, so with no activity the next wobble follows about 2 s later.
			float waitTime = 5.0f;
			float fidgetTime = 2.0f;

			// Scrolling cancels fidget.
			for ( int i=0; i<4; ++i ) {
				// Touching a row only restarts the timer, but a row that actually scrolls disables
				// the wobble and stores that.
				if ( m_scrollRow[i].IsActive() ) {
					CancelFidget();
				}

				if ( m_scrollRow[i].IsMoving() ) {
					KillFidget();
				}
			}

			// Pips cancel fidtget.
			if ( m_scrollInPlay.IsActive() ) {
				CancelFidget();
			}

			m_fidgetTimer += tGameTime.Get().Delta();
			if ( m_fidgetTimer > waitTime ) {
				m_fidgetTimer -= fidgetTime;

				tScrollList list = ( m_nextFidgetRow < 4 ? m_scrollRow[m_nextFidgetRow] : m_scrollInPlay );

				Animator anim = list.GetComponent<Animator>();
				// Each scroll row object is expected to carry an Animator with a Wobble trigger.
				anim.SetTrigger( "Wobble" );

				++m_nextFidgetRow;
				if ( m_nextFidgetRow > 3 ) {
					m_nextFidgetRow = 0;
				}
			}
		}
	}
	#endregion

	#endregion


	#region BUTTON_CALLBACKS
	void OnStoreItemButtonClicked (tButton button) {
		int packID = button.m_ID;

		// The preview opens only when the download call reports ready; otherwise no sound plays
		// and nothing opens, though the wobble timer still restarts.
		bool bReady = tPackManager.Get().StartPreviewDownload( packID );
		if ( bReady ) {
			tStoreSound.Get().PlaySFX( tStoreSound.eSfx.Select );

			// Get data for dialog.
			tStoreItem si = tPackManager.Get().GetStoreItemFromID( packID );

			// Display the preview it immediately.
			tPreviewDialog.Get().Open( si, false );
		}



		CancelFidget();
	}

	/// <summary>
	/// Same launch path as OnPackButtonClicked but with no sound, and a failed InitPack leaves the
	/// state unchanged.
	/// </summary>
	public void LaunchPack (int packID) {
		tPlayer.Get().SetCurrentPack( packID );

		bool bReady = tPackManager.Get().InitPack( packID );
		if ( bReady ) {
			// Vital switch from store bg before scene change.
			tStoreCommonScene.Get().OpenGameScene();
		}
	}

	void OnPackButtonClicked (tButton button) {
		tStoreSound.Get().PlaySFX( tStoreSound.eSfx.Select );

		int packID = button.m_ID;
		tPlayer.Get().SetCurrentPack( packID );

		bool bReady = tPackManager.Get().InitPack( packID );
		if ( bReady ) {
			// Vital switch from store bg before scene change.
			tStoreCommonScene.Get().OpenGameScene();
		}
		else {
			// A pack that cannot be initialised goes to ReloadPack with the forced wording.
			m_bReloadForced = true;

			m_state.SetMain( (int) eState.ReloadPack );
		}

		CancelFidget();
	}

	void OnPackButtonLongPress (tButton button) {
		tStoreSound.Get().PlaySFX( tStoreSound.eSfx.Select );

		int packID = button.m_ID;
		tPlayer.Get().SetCurrentPack( packID );

		// A long press always offers a re-download, using the optional wording.
		m_bReloadForced = false;

		m_state.SetMain( (int) eState.ReloadPack );

		CancelFidget();
	}
	#endregion


	#region STATE HANDLERS
	void OnInit () {
		switch ( m_state.GetSub() ) {
			case 0:
				// Shared scenes load additively only when their singletons are missing; building
				// waits for sub-state 1, a frame after these loads are requested.
				if ( tStoreCommonScene.Get() == null ) {
					Application.LoadLevelAdditive( "StoreCommon" );
				}

				if ( tProjectSettings.Get() == null ) {
					Application.LoadLevelAdditive( "GameCommon" );
				}



				// Remove connection to other cameras.
				if ( m_storeCamera != null ) {
					Destroy( m_storeCamera.gameObject );
				}

				m_state.IncSub();
				break;

			case 1:
				// Ready to fade in.
				tTopPanel.Get().ShowStoreSet();
				tTopPanel.Get().Show( true );

				// FirstTimeInStore selects three paths: 0 centres the in-play row, shows the
				// tutorial title and runs ShopTutorial1; 1 runs the help message in ShopTutorial2;
				// other values open normally, and a negative value shows neither title.
				m_bCentralizeScroll = tPlayer.Get().FirstTimeInStore() == 0;
				BuildStoreItems( true );
				BuildPacksInPlay( true );



				// Show different title for tutorial.
				m_titleNormal.SetActive( tPlayer.Get().FirstTimeInStore() > 0 );
				m_titleTutorial.SetActive( tPlayer.Get().FirstTimeInStore() == 0 );


				tGlobals.Get().StoreOpened();


				// Fade screen.
				tFade.Get().FadeIn();


				// Start Tutorial if required.
				if ( tPlayer.Get().FirstTimeInStore() == 0 ) {
					m_state.SetMain( (int) eState.ShopTutorial1 );
				}
				else if ( tPlayer.Get().FirstTimeInStore() == 1 ) {
					m_state.SetMain( (int) eState.ShopTutorial2 );
				}
				else {
					m_state.SetMain( (int) eState.Open );
				}
				break;
		}
	}

	void OnOpen () {
		// Start singletons.
		if ( m_state.GetTime() > 2.0f ) {
			tStoreCommonScene.Get().StartSingletons();
		}


		// Back button to store screen.
		if ( tStoreCommonScene.Get().BackButtonPressed() ) {
			// ConfirmQuit passes straight on to CloseApp, so Escape while Open ends the app a few
			// frames later.
			m_state.SetMain( (int) eState.ConfirmQuit );
		}



		// Both rebuilds keep the current scroll positions, unlike the Init build, which resets
		// them.
		if ( m_bPacksInPlayDirty ) {
			BuildPacksInPlay( false );

			m_bPacksInPlayDirty = false;
		}

		if ( m_bStoreItemsDirty ) {
			BuildStoreItems( false );

			m_bStoreItemsDirty = false;
		}


		UpdateFidget();
	}

	void OnReloadPack () {
		switch ( m_state.GetSub() ) {
			case 0:
			{
				// Make sure downloading.
				tPackManager.Get().StartPreviewDownload( tPlayer.Get().GetCurrentPack().m_packID );

				// Open message.
				string title = tLocalization.Get().GetLocalizedString( "Download" );
				string message = tLocalization.Get().GetLocalizedString( m_bReloadForced ? "This pack needs downloading, do it now?" : "Re-download pack?" );
				tMessageBox.Get().Open( tMessageBox.eType.OkCancel, title, message, false );

				m_state.IncSub();
				break;
			}

			case 1:
				if ( tMessageBox.Get().GetResult() != tMessageBox.eButtonID.None ) {
					// Close message.
					tMessageBox.Get().Close();

					if ( tMessageBox.Get().GetResult() == tMessageBox.eButtonID.Yes ) {
						m_state.IncSub();
					}
					else {
						m_state.SetMain( (int) eState.Open );
					}
				}
				break;

			case 2:
				// Go into Preview mode and let the dialog handle it from here.
				int packID = tPlayer.Get().GetCurrentPack().m_packID;
				tStoreItem si = tPackManager.Get().GetStoreItemFromID( packID );
				tPreviewDialog.Get().Open( si, true );

				// Back to idle mode.
				m_state.SetMain( (int) eState.Open );
				break;
		}
	}


	void OnConfirmQuit () {
		m_state.SetMain( (int) eState.CloseApp );
	}

	void OnShopTutorial1 () {
		switch ( m_state.GetSub() ) {
			case 0:
				// Sub 0 shows tutorial texts 0 and 1 and switches to Open in the same frame.
				tStoreTutorial.Get().FadeIn();
				tStoreTutorial.Get().ClearTextActive();
				tStoreTutorial.Get().SetTextActive( 0 );
				tStoreTutorial.Get().SetTextActive( 1 );

				m_state.SetMain( (int) eState.Open );
				break;

			case 1:
				if ( m_bPacksInPlayDirty ) {
					BuildPacksInPlay( true );

					m_bPacksInPlayDirty = false;
				}

				if ( m_bStoreItemsDirty ) {
					BuildStoreItems( false );

					m_bStoreItemsDirty = false;
				}
				break;
		}
	}

	void OnShopTutorial2 () {
		// Normal "help info". Looks like a tutorial screen but not.
		switch ( m_state.GetSub() ) {
			case 0:
				string title = tLocalization.Get().GetLocalizedString( "StoreHelpTitle" );
				string message = tLocalization.Get().GetLocalizedString( "StoreHelpDesc" );
				// Sub 0 opens a single-button box and sub 1 returns to Open on any answer.
				tMessageBox.Get().Open( tMessageBox.eType.Ok, title, message, true );

				m_state.IncSub();
				break;

			case 1:
				if ( tMessageBox.Get().GetResult() != tMessageBox.eButtonID.None ) {
					tMessageBox.Get().Close();

					m_state.SetMain( (int) eState.Open );
				}
				break;
		}
	}

	void OnCloseApp () {
		switch ( m_state.GetSub() ) {
			// Each frame advances the sub-state, so Application.Quit runs on the sixth frame in
			// this state, after sub-states 0 to 4 pass.
			case 5:
				m_state.IncSub();

				Application.Quit();
				break;

			default:
				m_state.IncSub();
				break;
		}
	}
	#endregion

}
