/*
 * Plays the end-of-puzzle sequence once StartSequence is called. It disables the shop button,
 * hides the hint buttons and logs analytics. It then waits for tFruitNinja to finish, plays the
 * completion sound and spawns coins in a ring. After the coins appear and a one-second pause, they
 * shoot to the top panel and are destroyed before the state settles on Finished, which callers
 * poll.
 */
using UnityEngine;
using System.Collections.Generic;

public class tWinSequence : MonoBehaviour
{
	private static tWinSequence 		s_instance = null;

	public tCoin						m_coinPrefab;



	/// <summary>
	/// Replaced in AwardCoins by an array sized to the coins actually awarded.
	/// </summary>
	private tCoin[] 					m_coins = new tCoin[5];



	private int 						m_timerSegmentNum = 0;

	private float 						m_segmentFraction = 0.0f;





	private string						m_sceneToLoad;






	private enum eState
	{
		Idle,
		Start,
		WaitForTiles,
		AwardCoins,

		Finished,
	};

	private tState						m_state = new tState();

	



	public void StartSequence()
	{
		m_state.SetMain((int)eState.Start);
	}

	public bool Finished()
	{
		return (m_state.GetMain() == (int)eState.Finished);
	}





	public static tWinSequence Get() 
	{ 
		return s_instance; 
	}





	private void Awake()
	{
		s_instance = this;
	}

	// Use this for initialization
	private void Start()
	{

	}
	
	// Update is called once per frame
	private void Update()
	{
		m_state.Update();
		switch((eState)m_state.GetMain())
		{
			case eState.Idle:
			break;







			case eState.Start:
				// The Start state lasts one frame, making its calls once and moving straight to
				// WaitForTiles.
				tStoreCommonScene.Get().ShopButtonEnabled(false);

				tHintButtons.Get().AnimOff();

				tFlurry.Get().LogEvent("PuzzleComplete" + (tPlayerGame.Get().m_difficulty + 1));
				tSocialManager.Get().ReportScore(tPlayer.Get().GetScore());






				// PARSE ANALYTICS
				Dictionary<string, string> dimensions = new Dictionary<string, string>
				{
					{ "name", tPackManager.Get().GetPackZip().GetTitle() },
					{ "difficulty", (tPlayerGame.Get().m_difficulty + 1).ToString() },
					{ "level", tPlayer.Get().GetCurrentPack().GetLevel().ToString() },
				};
				
				Parse.ParseAnalytics.TrackEventAsync("FinishedPuzzle", dimensions);



				m_state.SetMain((int)eState.WaitForTiles);
			break;

			case eState.WaitForTiles:
				// Holds the coins back until the tile animation is done.
				if(!tFruitNinja.Get().Busy())
				{
					tSound.Get().PlaySFX(tSound.eSfx.PuzzleComplete, tSound.ePriority.Med);

					m_state.SetMain((int)eState.AwardCoins);
				}
			break;







			case eState.AwardCoins:
				switch(m_state.GetSub())
				{
					case 0:
						int numCoins = tPlayerGame.Get().GetPuzzleCoins(tPlayerGame.Get().m_difficulty);
						m_coins = new tCoin[numCoins];

						float radius = 4.0f;
						// One coin sits in the centre. Two coins get a quarter-turn offset, so
						// they land at (4,0) and (-4,0). Three coins land at angles 0, 120 and 240
						// degrees, starting from the top at (0,4). With zero coins the loops do
						// nothing and the sequence runs straight through.
						if(numCoins == 1)
							radius = 0.0f;

						float offset = (numCoins == 2)?(Mathf.PI * 0.5f):0.0f;

						for(int i=0; i<numCoins; ++i)
						{
							tCoin newCoin = (tCoin)Instantiate(m_coinPrefab);
							newCoin.transform.parent = transform;

							float angle = (((float)i) / ((float)numCoins)) * Mathf.PI * 2.0f;
							float x = Mathf.Sin(offset + angle) * radius;
							float y = Mathf.Cos(offset + angle) * radius;
							Vector3 pos = new Vector3(x, y, -1.0f);
							newCoin.transform.localPosition = pos;

							// Coins appear 0.1 s apart.
							newCoin.Appear(i * 0.1f, false);

							m_coins[i] = newCoin;
						}

						m_state.IncSub();
					break;


					case 1:
					{
						bool bAllDone = true;

						for(int i=0; i<m_coins.Length; ++i)
						{
							// The step advances only when no coin reports IsBusy().
							if(m_coins[i].IsBusy())
								bAllDone = false;
						}

						if(bAllDone)
						{
							m_state.SetTime(0.0f);
							m_state.IncSub();
						}
					}
					break;

					case 2:
						// Holds the coins on screen for one second.
						if(m_state.GetTime() > 1.0f)
							m_state.IncSub();
					break;


					case 3:
						for(int i=0; i<m_coins.Length; ++i)
						{
							// Coins fly to the panel's coin position 0.2 s apart.
							m_coins[i].ShootUp(tTopPanel.Get().GetCoinPosition(), (i * 0.2f));
						}

						m_state.SetTime(0.0f);
						m_state.IncSub();
					break;


					case 4:
					{
						bool bAllDone = true;

						for(int i=0; i<m_coins.Length; ++i)
						{
							if(m_coins[i].IsBusy())
								bAllDone = false;
						}

						if(bAllDone)
							m_state.IncSub();
					}
					break;


					case 5:
						for(int i=0; i<m_coins.Length; ++i)
						{
							// Once every coin has landed, they are destroyed and the shop button
							// comes back on.
							Destroy(m_coins[i].gameObject);
						}

						tStoreCommonScene.Get().ShopButtonEnabled(true);

						m_state.SetMain((int)eState.Finished);
					break;
				}
			break;





			case eState.Finished:
			
			break;
		}
	}
}
