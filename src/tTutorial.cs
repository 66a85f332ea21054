/*
 * Steps the player through a scripted first puzzle. While the puzzle is active, Update advances a
 * stage machine that dims the screen with a mask, places cutouts over chosen tiles and shows
 * numbered text objects. Other components move the stages on by calling PairMade,
 * FruitNinjaComplete, PuzzleComplete, NoMoreMoves and HintButtonPressed. Progress is stored
 * through tPlayerGame's tutorial stage, and a separate fade machine animates the mask's alpha
 * every frame.
 */
using UnityEngine;

public class tTutorial : MonoBehaviour
{
	private static tTutorial				s_instance = null;
	public static tTutorial Get() 
	{ 
		return s_instance; 
	}



	public GameObject					m_mask;

	public GameObject[]					m_cutouts;

	public tWideText[]					m_tutorialTexts;

	public GameObject					m_box;

	private bool						m_bFadeBusy;


	
	
	
	
	public enum eStage
	{
		/// <summary>
		/// The order of these values matters: StartStage, FruitNinjaComplete and PuzzleComplete
		/// compare them as integers, so stages only move forward.
		/// </summary>
		None = -1,
		LevelStarted,
		FirstPair,
		WaitForFruitNinja,
		SecondPair,
		LastPair,
		GotoStore,
		NoMoreMoves,
		Completed,
	};
	
	private tState 						m_stage = new tState();

	/// <summary>
	/// The stage to enter once the pair animation ends; set by PairMade and used by
	/// FruitNinjaComplete.
	/// </summary>
	private eStage						m_nextStage = eStage.Completed;




	
	private enum eFadeState
	{
		Init,
		FadeOut,
		Out,
		FadeIn,
		In,
		Max,
	};
	
	private tState 						m_fadeState = new tState();
	
	private float						m_fadeInTime = 0.5f;
	
	private float						m_fadeOutTime = 0.5f;

	/// <summary>
	/// Mask alpha when fully faded in.
	/// </summary>
	private float						m_fullFade = 0.75f;







	private void Awake()
	{
		s_instance = this;



		// The mask starts hidden and all texts are off, with no stage running.
		ForceFadeOut();

		ClearTextActive();



		m_stage.SetMain((int)eStage.None);
	}

	// Use this for initialization
	private void Start()
	{

	}
	
	// Update is called once per frame
	private void Update()
	{
		// The stage machine pauses while no puzzle is active, but the fade keeps running, so a
		// started fade still completes.
		if(tGameScreen.Get().PuzzleActive())
		{
			m_stage.Update();



			switch((eStage)m_stage.GetMain())
			{
				case eStage.None:
				break;






				case eStage.LevelStarted:
					// Gives the board one second before the first pair is highlighted.
					if(m_stage.GetTime() > 1.0f)
						m_stage.SetMain((int)eStage.FirstPair);
				break;







				case eStage.FirstPair:
					// Arguments are the two tile indices to cut out, the two text indices, and
					// whether to show the box.
					UpdatePair(0, 1, 0, 1, false);
				break;






				case eStage.SecondPair:
					UpdatePair(2, 5, 2, 3, true);
				break;





				case eStage.LastPair:
					UpdatePair(3, 4, 4, 5, false);
				break;





				// Waits here until FruitNinjaComplete enters m_nextStage.
				case eStage.WaitForFruitNinja:
				break;






				case eStage.NoMoreMoves:
					switch(m_stage.GetSub())
					{
						case 0:
						break;

						case 1:
							ClearCutouts();

							// Cutout 2 is shown again at its own current position instead of over
							// a tile. Sub-step 2 then waits for HintButtonPressed.
							SetCutoutActive(2, m_cutouts[2].transform.position);

							ClearTextActive();
							SetTextActive(6);
							SetTextActive(7);
							SetTextActive(8);
							SetTextActive(9);

							FadeIn();

							m_stage.IncSub();
						break;

						case 2:
						break;

						case 3:
						break;
					}
				break;
			}
		}

		UpdateFade();
	}


	
	private void UpdatePair(int tile0, int tile1, int text0, int text1, bool bBox)
	{
		switch(m_stage.GetSub())
		{
			case 0:
				// Input is off while the guide appears and comes back in sub-step 3, so the pair
				// can't be made early.
				tGridControl.Get().EnableInput(false);
				
				m_stage.IncSub();
			break;

			case 1:
				if(m_stage.GetTime() > 1.0f)
				{
					ClearCutouts();

					SetCutoutActive(0, tGridControl.Get().GetTileFromIndex(tile0).transform.position);
					SetCutoutActive(1, tGridControl.Get().GetTileFromIndex(tile1).transform.position);

					ClearTextActive();

					FadeIn();

					m_stage.SetTime(0.0f);
					m_stage.IncSub();
				}
			break;

			case 2:
				if(m_stage.GetTime() > 0.5f)
				{
					SetTextActive(text0);

					m_stage.SetTime(0.0f);
					m_stage.IncSub();
				}
			break;

			case 3:
				if(m_stage.GetTime() > 1.0f)
				{
					// The box appears only when bBox is set, which is the second pair.
					m_box.SetActive(bBox);

					SetTextActive(text1);

					tGridControl.Get().EnableInput(true);

					m_stage.SetTime(0.0f);
					m_stage.IncSub();
				}
			break;

			// Waits for PairMade to leave this stage.
			case 4:
			break;
		}
	}


	
	public void StartStage(int stage)
	{
		// Moves forward only; for example, in SecondPair (3) a call with FirstPair (1) is ignored.
		if(stage > m_stage.GetMain())
			m_stage.SetMain(stage);
	}


	public void NoMoreMoves()
	{
		if(m_stage.GetMain() == (int)eStage.NoMoreMoves && m_stage.GetSub() == 0)
			m_stage.IncSub();
	}
	



	public bool HintButtonPressed()
	{
		// Consumes the press only while waiting at sub-step 2, returning true so the caller knows
		// the tutorial took it.
		if(m_stage.GetMain() == (int)eStage.NoMoreMoves && m_stage.GetSub() == 2)
		{
			ClearTextActive();

			FadeOut();

			tPlayerGame.Get().SetTutorialStage((int)eStage.Completed);
			m_stage.SetMain((int)eStage.Completed);

			return true;
		}

		return false;
	}



	public void PairMade()
	{
		// A pair made in any other stage leaves m_nextStage at None, so nothing changes.
		m_nextStage = eStage.None;
		switch((eStage)m_stage.GetMain())
		{
			case eStage.FirstPair:
				m_nextStage = eStage.SecondPair;
				break;
			
			case eStage.SecondPair:
				m_nextStage = eStage.LastPair;
				break;
			
			case eStage.LastPair:
				m_nextStage = eStage.GotoStore;
				break;
		}

		if(m_nextStage != eStage.None)
		{
			ClearTextActive();

			FadeOut();

			m_stage.SetMain((int)eStage.WaitForFruitNinja);
		}
	}


	

	public void FruitNinjaComplete()
	{
		int tutorialStage = tPlayerGame.Get().GetTutorialStage();
		// For example, with saved stage 1 and m_nextStage SecondPair (3), both the saved and the
		// current stage become 3. None (-1) never passes this test.
		if((int)m_nextStage > tutorialStage)
		{
			tPlayerGame.Get().SetTutorialStage((int)m_nextStage);

			m_stage.SetMain((int)m_nextStage);
		}
	}
	
	
	public void PuzzleComplete()
	{
		// Finishing the puzzle before GotoStore was reached jumps straight to it.
		if(tPlayerGame.Get().GetTutorialStage() < (int)eStage.GotoStore)
		{
			tPlayerGame.Get().SetTutorialStage((int)eStage.GotoStore);
			m_stage.SetMain((int)eStage.GotoStore);
		}
	}







	private void ClearCutouts()
	{
		for(int i=0; i<m_cutouts.Length; ++i)
			m_cutouts[i].SetActive(false);
	}
	
	private void SetCutoutActive(int index, Vector3 pos)
	{
		m_cutouts[index].SetActive(true);

		// Keeps the cutout's own depth, so only x and y follow the target.
		pos.z = m_cutouts[index].transform.position.z;

		m_cutouts[index].transform.position = pos;
	}





	private void ClearTextActive()
	{
		for(int i=0; i<m_tutorialTexts.Length; ++i)
			m_tutorialTexts[i].gameObject.SetActive(false);

		m_box.SetActive(false);
	}

	private void SetTextActive(int index)
	{
		m_tutorialTexts[index].gameObject.SetActive(true);
		m_tutorialTexts[index].MakeMyString();
	}







	private void UpdateFade()
	{
		m_fadeState.Update();
		
		switch((eFadeState)m_fadeState.GetMain())
		{
			case eFadeState.Init:
				// The mask starts out considered fully faded in.
				m_fadeState.SetMain((int)eFadeState.In);
			break;

			case eFadeState.FadeOut:
			{
				float tween = tUtils.Tween(m_fadeState.GetTime(), m_fadeOutTime);
				if(tween < 0.0f)
				{
					tween = 1.0f;
					m_fadeState.SetMain((int)eFadeState.Out);
				}

				// tween the alpha
				Color displayCol = m_mask.renderer.material.GetColor("_Color");
				// Alpha falls from m_fullFade to 0; at tween 0.5 it is 0.375.
				displayCol.a = (1.0f - tween) * m_fullFade;
				m_mask.renderer.material.SetColor("_Color", displayCol);
			}
			break;

			case eFadeState.Out:
				switch(m_fadeState.GetSub())
				{
					case 0:
						// Runs once on entering Out: hides the mask, zeroes its alpha and clears
						// the busy flag.
						m_mask.SetActive(false);

						// tween the alpha
						Color displayCol = m_mask.renderer.material.GetColor("_Color");
						displayCol.a = 0.0f;
						m_mask.renderer.material.SetColor("_Color", displayCol);

						m_bFadeBusy = false;

						m_fadeState.IncSub();
					break;

					case 1:
					break;
				}
			break;

			case eFadeState.FadeIn:
				if(m_fadeState.GetSub() == 0)
				{
					// The mask is activated on the first frame of the fade-in, before its alpha
					// rises.
					m_mask.SetActive(true);
					m_fadeState.IncSub();
				}

				float fadeInTween = tUtils.Tween(m_fadeState.GetTime(), m_fadeInTime);
				if(fadeInTween < 0.0f)
				{
					fadeInTween = 1.0f;
					m_fadeState.SetMain((int)eFadeState.In);
				}

				// tween the alpha
				Color fadeInCol = m_mask.renderer.material.GetColor("_Color");
				// At tween 0.5 the alpha is 0.375, reaching 0.75 at the end.
				fadeInCol.a = fadeInTween * m_fullFade;
				m_mask.renderer.material.SetColor("_Color", fadeInCol);
			break;

			case eFadeState.In:
				switch(m_fadeState.GetSub())
				{
					case 0:
						// tween the alpha
						Color displayCol = m_mask.renderer.material.GetColor("_Color");
						displayCol.a = m_fullFade;
						m_mask.renderer.material.SetColor("_Color", displayCol);

						m_bFadeBusy = false;

						m_fadeState.IncSub();
					break;

					case 1:
					break;
				}
			break;
		}
	}

	
	public void FadeIn()
	{
		m_bFadeBusy = true;
	
		m_fadeState.SetMain((int)eFadeState.FadeIn);
	}
	
	public void FadeOut()
	{
		m_bFadeBusy = true;
		
		m_fadeState.SetMain((int)eFadeState.FadeOut);
	}
	
	public void ForceFadeOut()
	{
		// Jumps straight to Out with no animation.
		m_fadeState.SetMain((int)eFadeState.Out);
	}
}
