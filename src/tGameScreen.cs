/*
 * Drives the game scene as a per-frame state machine held in a tState: the main value picks a
 * phase and the sub value steps through stages within that phase. Update first waits for the
 * shared common scenes. It then sends play to difficulty selection or straight into a puzzle, runs
 * the puzzle until the grid reports it complete, and then advances the pack or fades out to the
 * pack store. The hint button handlers only record the hint type and its price and switch to
 * AskHint, where Update confirms, charges coins and applies the hint.
 */
using UnityEngine;

public class tGameScreen : MonoBehaviour
{
	public Camera		m_gameCamera;
	public GameObject	m_puzzleRoot;
	public tWideText	m_questionText;
	public tWideText	m_levelNameText;
	public GameObject	m_debugButtons;
	public tCoin		m_coinPrefab;
	
	private bool			m_bPuzzleActive = false;
	private tCoin[]			m_coins = new tCoin[5];
	private tPlayerGame.eHint	m_hintType = tPlayerGame.eHint.None;
	/// <summary>
	/// Price of the pending hint. It is zero when the tutorial claims the button press, and then
	/// AskHint skips the confirmation prompt, which it shows only for a non-zero price.
	/// </summary>
	private int				m_hintCoins;
	/// <summary>
	/// Scene name that LoadNextScene loads once its fade-out ends; it is set just before switching
	/// to that state.
	/// </summary>
	private string			m_sceneToLoad;

	/// <summary>
	/// Holds the current main phase as an int cast from eState and a numbered sub step. Each
	/// phase's inner switch on GetSub expects to begin at step 0.
	/// </summary>
	tState	m_state = new tState();
	
	[HideInInspector]
	public bool				m_bHandleBackButton = true;
	
	/// <summary>
	/// Order matters: the level skip buttons compare the main state with Loaded and treat every
	/// later value as being in the game.
	/// </summary>
	private enum eState
	{
		Init,
		Loaded,
		ChooseDifficulty,
		SetupPuzzle,
		PlayingPuzzle,
		AskHint,
		PuzzleComplete,
		PackComplete,
		AwardWinnings,
		LoadNextScene
	};
	
	/// <summary>
	/// Set in Awake, so Get returns null until this component has woken.
	/// </summary>
	private static tGameScreen s_instance = null;	
	
// Use this for initialization
	void Start ()
	{
		m_levelNameText.gameObject.SetActive(false);
		m_bPuzzleActive = false;
		SetDebugButtons();
	}
	
	public bool PuzzleActive()
	{
		return m_bPuzzleActive;
	}
	
	public void RestartPuzzle()
	{
		// The level is dealt again rather than rebuilt from the saved puzzle.
		tPlayerGame.Get().GetCurrentPackState().PuzzleInPlay(false);
		// On the next Update, SetupPuzzle builds and starts the grid and marks the puzzle in play
		// again.
		m_state.SetMain((int)eState.SetupPuzzle);
	}

// Update is called once per frame
	void Update ()
	{
		// The state object is ticked before its main value is read, so changes made during this
		// frame's switch take effect on the following frames.
		m_state.Update();
		switch((eState)m_state.GetMain())
		{
			case eState.Init:
			{
				// While in Init, a missing common scene is requested additively each frame; the
				// state stays in Init until the store scene exists and reports ready.
				if (tStoreCommonScene.Get() == null)
				{
					Application.LoadLevelAdditive("StoreCommon");
				}
				if (tGlobals.Get() == null)
				{
					Application.LoadLevelAdditive("GameCommon");
				}
				if (tStoreCommonScene.Get() != null && tStoreCommonScene.Get().IsReady())
				{
					if (tPackManager.Get().GetPackZip() == null || tPlayer.Get().GetCurrentPack() == null)
					{
						// not set up correctly, fall back to the default pack
						int defPackID = tPackManager.Get().GetDefaultPack(0);
						tPlayer.Get().SetCurrentPack(defPackID);
						tPackManager.Get().InitPack(defPackID);
					}
					// The scene's own camera is removed once the common scenes are up.
					if (m_gameCamera != null)
					{
						Destroy(m_gameCamera.gameObject);
					}
					m_state.SetMain((int)eState.Loaded);
				}
				break;
			}
			case eState.Loaded:
			{
				tPlayer.Get().NeverLowerLevel(false);
				tButtonManager.Get().Initialise();
				tTopPanel.Get().ShowGameSet();
				tTopPanel.Get().Show(true);
				tAdManager.Get().Trigger(tAdManager.eTrigger.BannerGame);
				tPackState packState = tPlayerGame.Get().GetCurrentPackState();
				// A puzzle left in play is resumed. The tutorial's first stage also goes straight
				// into a puzzle, skipping difficulty selection.
				if (packState.PuzzleInPlay() || tPlayerGame.Get().GetTutorialStage() == (int)tTutorial.eStage.LevelStarted)
				{
					tParseLogging.Log("Start GameScene Puzzle");
					m_state.SetMain((int)eState.SetupPuzzle);
				}
				else
				{
					tParseLogging.Log("Start GameScene Difficulty");
					m_state.SetMain((int)eState.ChooseDifficulty);
				}
				tFade.Get().FadeIn();
				break;
			}
			case eState.ChooseDifficulty:
			{
				switch(m_state.GetSub())
				{
					case 0:
					{
						// At level 0 of the pack, a level order list is created before the first
						// difficulty choice.
						int level = tPlayer.Get().GetCurrentPack().GetLevel();
						if (level == 0)
						{
							tPlayerGame.Get().GetCurrentPackState().CreateLevelOrderList();
						}
						tAdManager.Get().CoinBoosterPopUp();
						tHintButtons.Get().AnimOff();
						m_puzzleRoot.SetActive(false);
						tDifficultySelect.Get().Play();
						// Step 0 runs once to start the selector; step 1 then polls it every frame
						// until it finishes.
						m_state.IncSub();
						break;
					}
					case 1:
					{
						if (tDifficultySelect.Get().Finished())
						{
							m_state.SetMain((int)eState.SetupPuzzle);
						}
						break;
					}
					
				}
				break;
			}
			case eState.SetupPuzzle:
			{
				// SetupPuzzle clears the active flag and builds the level before StartPuzzle
				// starts it and sets the flag, so PuzzleActive reports true only for a started
				// grid.
				m_puzzleRoot.SetActive(true);
				SetupPuzzle();
				StartPuzzle();
				tLocalNotifications.Get().SetCurrentWord(tPackManager.Get().GetPackZip().GetWordText(tPlayer.Get().GetCurrentPack().GetLevel()));
				tPackState packState = tPlayerGame.Get().GetCurrentPackState();
				// Marking the puzzle in play makes a later entry into Loaded resume it rather than
				// ask for a difficulty.
				packState.PuzzleInPlay(true);
				// Hint buttons appear only once the tutorial is past GotoStore.
				if (tPlayerGame.Get().GetTutorialStage() > (int)tTutorial.eStage.GotoStore)
				{
					tHintButtons.Get().AnimOn();
				}
				m_state.SetMain((int)eState.PlayingPuzzle);
				break;
			}
			case eState.PlayingPuzzle:
			{
				CheckCheatKeys();
				tAdManager.Get().Trigger(tAdManager.eTrigger.DuringGameplay);
				// The remaining tile count is passed on every frame while playing.
				tLocalNotifications.Get().SetNumPiecesLeft(tGridControl.Get().GetNumActiveTiles());
				if (tGridControl.Get().CheckForComplete())
				{
					tPackState packState = tPlayerGame.Get().GetCurrentPackState();
					// Clearing the in-play flag sends the next load of this scene to difficulty
					// selection.
					packState.PuzzleInPlay(false);
					m_bPuzzleActive = false;
					tTutorial.Get().PuzzleComplete();
					m_state.SetMain((int)eState.PuzzleComplete);
				}
				if (m_bHandleBackButton && tStoreCommonScene.Get().BackButtonPressed())
				{
					GotoStore();
				}
				break;
			}
			case eState.AskHint:
			{
				switch(m_state.GetSub())
				{
					case 0:
					{
						tHintButtons.Get().FlagTileSelected(false);
						// A prompt is shown only when the player still wants it for this hint type
						// and the hint costs something; otherwise the flow jumps to the coin check
						// at step 5.
						if (tPlayerGame.Get().ShowHintAgain(m_hintType) && m_hintCoins != 0)
						{
							// Both ID arrays are indexed by the hint type value, so their order
							// must match eHint.
							string hintQStr = hintQuestionIDs[(int)m_hintType];
							string buttonStr = hintButtonIDs[(int)m_hintType];
							string question = tLocalization.Get().GetLocalizedString(hintQStr);
							string buttonText = tLocalization.Get().GetLocalizedString(buttonStr);
							Get().m_bHandleBackButton = false;
							tGameMessage.Get().Open(m_hintCoins, question, string.Empty, buttonText, tPlayerGame.Get().HintShowAgainMessageOn(), (int)m_hintType);
							m_state.IncSub();
						}
						else
						{
							m_state.SetSub(5);
						}
						break;
					}
					case 1:
					{
						// Any button or a back press closes the message. The back flag is cleared
						// so the same press is not seen again, and the handling flag is restored.
						if (tGameMessage.Get().GetResult() != tGameMessage.eButtonID.None || tStoreCommonScene.Get().BackButtonPressed())
						{
							tStoreCommonScene.Get().BackButtonPressed(false);
							Get().m_bHandleBackButton = true;
							tGameMessage.Get().Close();
							// Only the left button confirms. Its "show again" choice is stored for
							// this hint type, but forced off when confirmations are disabled
							// overall; any other result returns to play without charging.
							if (tGameMessage.Get().GetResult() == tGameMessage.eButtonID.Left)
							{
								bool promptInFuture = tGameMessage.Get().ShowAgain();
								if (!tPlayerGame.Get().HintShowAgainMessageOn())
								{
									promptInFuture = false;	// have force disabled confirmation so no prompt in future
								}
								tPlayerGame.Get().ShowHintAgain(m_hintType, promptInFuture);
								m_state.SetSub(5);
							}
							else
							{
								m_state.SetMain((int)eState.PlayingPuzzle);
							}
						}
						break;
					}
					case 5:
					{
						// When the player is short of coins, the purchase dialog opens and play
						// resumes with nothing charged.
						if (tPlayer.Get().GetCoins() >= m_hintCoins)
						{
							m_state.IncSub();
						}
						else
						{
							tIAPDialog.Get().Open();
							m_state.SetMain((int)eState.PlayingPuzzle);
						}
						break;
					}
					case 6:
					{
						tPlayer.Get().AddCoins(-m_hintCoins);
						// The apply step is (hint type + 1) × 10, so type 0 goes to 10, type 1 to
						// 20 and type 2 to 30, matching the undo, shuffle and show free cases
						// below.
						m_state.SetSub(((int)m_hintType+1)*10);
						break;
					}
					case 10:	// undo
					{
						tFlurry.Get().LogEvent("HintUndo");
						tGridControl.Get().Undo();
						m_state.SetMain((int)eState.PlayingPuzzle);
						break;
					}
					case 20:	//shuffle
					{
						tFlurry.Get().LogEvent("HintShuffle");
						tGridControl.Get().Shuffle();
						m_state.SetMain((int)eState.PlayingPuzzle);
						break;
					}
					case 30:	// show free
					{
						tFlurry.Get().LogEvent("HintTakePair");
						tGridControl.Get().RemoveTilePair();
						m_state.SetMain((int)eState.PlayingPuzzle);
						break;
					}
				}
				break;
			}
			case eState.PuzzleComplete:
			{
				switch(m_state.GetSub())
				{
					case 0:
					{
						// Step 0 ends the grid and starts the win sequence once; step 1 waits for
						// it to finish.
						tGridControl.Get().EndPuzzle();
						tWinSequence.Get().StartSequence();
						m_state.IncSub();
						break;
					}
					case 1:
					{
						if (tWinSequence.Get().Finished())
						{
							if (tPlayerGame.Get().PlayTutorial() && tPlayerGame.Get().GetTutorialStage() == (int)tTutorial.eStage.GotoStore)// is this our first puzzle? forcibly exit puzzle early after it has been won
							{
								tPlayerGame.Get().PlayTutorial(false);
								tPlayerGame.Get().SetTutorialStage((int)tTutorial.eStage.NoMoreMoves);
								GotoStore();
							}
							else
							{
								tPack currentPack = tPlayer.Get().GetCurrentPack();
								// Completing a puzzle raises the pack level by one; the debug
								// auto-complete option sets it to 99 instead.
								currentPack.AddLevel(1);
								if (tDebugMenu.Get().AutoCompletePack())
								{
									currentPack.SetLevel(99);
								}
								
								RegisterAchievement();
								tAdManager.Get().Trigger(tAdManager.eTrigger.PuzzleComplete);
								// While the pack is not completed, play goes back to difficulty
								// selection; otherwise the pack-complete sequence runs.
								if (!currentPack.IsCompleted())
								{
									m_state.SetMain((int)eState.ChooseDifficulty);
								}
								else
								{
									m_state.SetMain((int)eState.PackComplete);
								}
							}
							// Saved in both branches, including the tutorial exit to the store.
							tPlayer.Get().Save();
						}
						break;
					}
				}
				break;
			}
			case eState.PackComplete:
			{
				// UpdatePackCompleteSequence uses this state's sub step counter and returns true
				// on each frame once the sequence has finished.
				if (UpdatePackCompleteSequence())
				{
					m_sceneToLoad = "PackStore";
					m_state.SetMain((int)eState.LoadNextScene);
				}			
				break;
			}
			case eState.LoadNextScene:
			{
				switch (m_state.GetSub())
				{
					case 0:
					{
						tFade.Get().FadeOut(1);
						m_state.IncSub();
						break;
					}
					case 1:
					{
						if (tFade.Get().FadeFinished())
						{
							// The sub step is advanced before the load so that step 2, which has
							// no case, stops the load from being requested again on later frames.
							m_state.IncSub();
							Application.LoadLevel(m_sceneToLoad);
						}
						break;
					}
				}
				break;
			}
		}
	}
	
	private bool UpdatePackCompleteSequence()
	{
		bool result = false;
		switch(m_state.GetSub())
		{
			case 0:
			{
				tPackCompleteSequence.Get().Play();
				m_state.IncSub();
				break;
			}
			case 1:
			{
				if (tPackCompleteSequence.Get().IsFinished())
				{
					result = true;
				}
				break;
			}
		}
		return result;
	}
	
	private void SetupPuzzle()
	{
		m_bPuzzleActive = false;
		// Clears the active flag before building so that nothing treats the old grid as playable
		// during the rebuild.
		tGridControl.Get().BuildLevel();
	}
	
	private void StartPuzzle()
	{
		tGridControl.Get().StartPuzzle();
		tAdManager.Get().StartPlay();
		m_bPuzzleActive = true;
	}
	
	private void OnUndoButtonClicked()
	{
		if (m_state.GetMain() == (int)eState.PlayingPuzzle)
		{	
			// Undo is offered only when the grid has a move to undo; otherwise a wrong sound plays
			// and the state is unchanged.
			if (tGridControl.Get().CanUndo())
			{
				tSound.Get().PlaySFX(tSound.eSfx.Select, tSound.ePriority.Med);
				// The tutorial's answer decides whether this press is free.
				bool tutorialPuzzle = tTutorial.Get().HintButtonPressed();
				m_hintType = tPlayerGame.eHint.Undo;
				m_hintCoins = (tutorialPuzzle) ? 0 : tPlayerGame.Get().GetHintUndoPrice();
				m_state.SetMain((int)eState.AskHint);
			}
			else
			{
				tSound.Get().PlaySFX(tSound.eSfx.Wrong, tSound.ePriority.Med);
			}
		}
	}
	
	private void OnShuffleButtonClicked()
	{
		// The hint buttons act only during PlayingPuzzle, so presses during other phases are
		// ignored.
		if (m_state.GetMain() == (int)eState.PlayingPuzzle)
		{
			tSound.Get().PlaySFX(tSound.eSfx.Select, tSound.ePriority.Med);
			bool tutorialPuzzle = tTutorial.Get().HintButtonPressed();
			m_hintType = tPlayerGame.eHint.Shuffle;
			m_hintCoins = (tutorialPuzzle) ? 0 : tPlayerGame.Get().GetHintShufflePrice();
			m_state.SetMain((int)eState.AskHint);
		}
	}
	
	private void OnShowFreeButtonClicked()
	{
		if (m_state.GetMain() == (int)eState.PlayingPuzzle)
		{
			tSound.Get().PlaySFX(tSound.eSfx.Select, tSound.ePriority.Med);
			bool tutorialPuzzle = tTutorial.Get().HintButtonPressed();
			m_hintType = tPlayerGame.eHint.ShowMove;
			m_hintCoins = (tutorialPuzzle) ? 0 : tPlayerGame.Get().GetHintShowMovePrice();
			m_state.SetMain((int)eState.AskHint);
		}
	}
	
	private void RegisterAchievement()
	{
		try 
		{
			// The completed-puzzle count is the sum of the current levels of all packs.
			int numPacks = tPlayer.Get().GetNumPacks();
			int numPuzzleCompleted = 0;
			for (int i = 0 ; i < numPacks; i ++)
			{
				numPuzzleCompleted += tPlayer.Get().GetPackByIndex(i).GetLevel();
			}
			int[] completedTotals = {1, 5, 10, 25, 50, 100};
			string[] achievementIDs_IOS = {	"ACHIEVEMENT_ID_1", // 1 puzzle complete
											"ACHIEVEMENT_ID_5", // 5 puzzle complete
											"ACHIEVEMENT_ID_10", // 10 puzzle complete
											"ACHIEVEMENT_ID_25", // 25 puzzle complete
											"ACHIEVEMENT_ID_50", // 50 puzzle complete
											"ACHIEVEMENT_ID_100" // 100 puzzle complete
											};
			string[] achievementIDs_HTC = {	"com.zalleza.mahjong.1packcomplete", // 1 puzzle complete
											"com.zalleza.mahjong.5packcomplete", // 5 puzzle complete
											"com.zalleza.mahjong.10packcomplete", // 10 puzzle complete
											"com.zalleza.mahjong.25packcomplete", // 25 puzzle complete
											"com.zalleza.mahjong.50packcomplete", // 50 puzzle complete
											"com.zalleza.mahjong.100packcomplete" // 100 puzzle complete
											};
			string[] achievementIDs_T = {	"1packcomplete", // 1 puzzle complete
											"5packcomplete", // 5 puzzle complete
											"10packcomplete", // 10 puzzle complete
											"25packcomplete", // 25 puzzle complete
											"50packcomplete", // 50 puzzle complete
											"100packcomplete" // 100 puzzle complete
											};
			string[][] achievementIDs = {achievementIDs_IOS, achievementIDs_HTC, achievementIDs_T};
			
			// Every threshold reached is unlocked on each call. For example, a total of 27 unlocks
			// the entries for 1, 5, 10 and 25.
			for (int i = 0 ; i < completedTotals.Length; i ++)
			{
				if (numPuzzleCompleted >= completedTotals[i])
				{
					// The outer index is the platform enum value (Google, iOS, Amazon), so the arrays
					// stand in that order.
					tSocialManager.Get().UnlockAchievement(achievementIDs[(int)tProjectSettings.Get().m_platform][i]);
				}
			}
		}
		catch(System.Exception)
		{
		}
	}
	
	public void GotoStore()
	{
		// The player game object is told about the move to the store only when it exists.
		if (tPlayerGame.Get() != null)
		{
			tPlayerGame.Get().GoingToStore();
		}
		m_sceneToLoad = "PackStore";
		m_state.SetMain((int)eState.LoadNextScene);
	}
	
	private void CheckCheatKeys()
	{
	}
	
	private void OnButtonLevelLeftClicked(tButton button)
	{
		// Level skipping works only once the scene has passed Loaded. The in-play flag is cleared
		// so that the rebuild deals a fresh level.
		if (m_state.GetMain() > (int)eState.Loaded)
		{
			tPack currentPack = tPlayer.Get().GetCurrentPack();
			tPackState packState = tPlayerGame.Get().GetCurrentPackState();
			packState.PuzzleInPlay(false);
			
			// The level never goes below 0; at level 0 the same level is rebuilt.
			if (currentPack.GetLevel() > 0)
			{
				currentPack.AddLevel(-1);
			}
			tPlayer.Get().Save();
			m_state.SetMain((int)eState.SetupPuzzle);
		}
	}
	
	private void OnButtonLevelRightClicked(tButton button)
	{
		if (m_state.GetMain() > (int)eState.Loaded)
		{
			tPack currentPack = tPlayer.Get().GetCurrentPack();
			tPackState packState = tPlayerGame.Get().GetCurrentPackState();
			packState.PuzzleInPlay(false);
			
			// The level stops at 99; for example, pressing at level 99 rebuilds level 99.
			if (currentPack.GetLevel() < 99)
			{
				currentPack.AddLevel(1);
			}
			tPlayer.Get().Save();
			m_state.SetMain((int)eState.SetupPuzzle);
		}
	}
	
	public void SetDebugButtons()
	{
		// The debug buttons stay hidden when no debug menu object exists.
		bool bShowDebugButtons = (tDebugMenu.Get() != null) ? tDebugMenu.Get().m_debugButtonsOn : false;
		m_debugButtons.SetActive(bShowDebugButtons);
	}
	
	void Awake()
	{
		s_instance = this;
	}

	public static tGameScreen Get()
	{
		return s_instance;
	}
	
	/// <summary>
	/// Indexed by the hint type value in the order undo, shuffle, show move.
	/// </summary>
	private string[] hintQuestionIDs = {"HintUndoQuestion", "HintShuffleQuestion", "HintShowMoveQuestion"};
	private string[] hintButtonIDs = {"HintUndoButton", "HintShuffleButton", "HintShowMoveButton"};
}
