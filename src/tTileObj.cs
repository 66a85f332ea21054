/*
 * Runs one puzzle tile through a per-frame state machine. Setup works out the tile's resting grid
 * position. AnimOn, AnimOff, ShuffleOut, ShuffleIn, ShootToFront and LeaveScreen store start or
 * end values and switch m_state, and Update then interpolates position, scale, colour or alpha
 * from those values until the state reaches Idle or Dead. The selected and blocked looks come from
 * swapping the background material and face colour, using tables on tGridControl indexed by the
 * player's difficulty. CreateJSON and InitFromJSON save and restore the in-play flag, grid index
 * and picture number.
 */
using UnityEngine;
using System;

public class tTileObj : MonoBehaviour
{
	public GameObject			m_faceObj;

	public GameObject			m_backgroundObj;

	public int					m_ID;

	public int					m_picNum;

	private Texture2D				m_picTexture;

	/// <summary>
	/// Integer grid index, turned into m_gridPos by Setup and saved or restored by the JSON
	/// methods.
	/// </summary>
	private tIVector3			m_iPos;

	/// <summary>
	/// Start point for FlyOn and ShootToFront, set by AnimOn or captured by ShootToFront.
	/// </summary>
	private Vector3				m_startPos;

	private Vector3				m_gridPos;





	/// <summary>
	/// Target for ShuffleOut and ShootToFront, and the start point for ShuffleIn, so ShuffleIn
	/// after ShuffleOut brings the tile home.
	/// </summary>
	private Vector3				m_endPos;

	private float				m_startScale;

	private float				m_endScale;

	private Color 				m_startFaceCol;

	private Color				m_startBGCol;


	

	private bool				m_bInPlay;

	private bool				m_bBlocked;


	
	/// <summary>
	/// Duration of the ShootToFront tween in seconds; Setup replaces it with a value based on the
	/// session number.
	/// </summary>
	private float				m_shootToFrontTime = 0.3f;



	private tState				m_state = new tState();

	private enum eState
	{
		Idle,
		FlyOn,
		FlyOff,
		Dead,
		ShuffleOut,
		ShuffleIn,
		ShootToFront,
		LeaveScreen,
		FlickerUnblocked,
	};



	/// <summary>
	/// Seconds left before FlyOn, FlyOff or a shuffle starts to move, counted down by game time in
	/// Update.
	/// </summary>
	private float				m_delay;

	/// <summary>
	/// Horizontal speed during FlyOff and downward speed during LeaveScreen.
	/// </summary>
	private float				m_velocity;

	private float				m_acceleration;



	private float				m_alpha;






	public int GetID()
	{
		return m_ID;
	}

	public int GetPicNum()
	{
		return m_picNum;
	}

	public tIVector3 GetIPos()
	{
		return m_iPos;
	}



	public bool IsInPlay()
	{
		return m_bInPlay;
	}

	public bool Busy()
	{
		// A tile is busy during any animation or flicker, and free only while resting in Idle or
		// hidden in Dead.
		return m_state.GetMain() != (int)eState.Idle && m_state.GetMain() != (int)eState.Dead;
	}





	public void Setup(int ID, tIVector3 iPos)
	{
		m_ID = ID;
		m_iPos = iPos;








		// parent
		name = "Tile";
		this.transform.parent = tGridControl.Get().transform;
		this.transform.localScale = Vector3.one;






		// position
		float xPos = m_iPos.x * 0.4f;
		// Each column moves 0.4 units and each row 0.5. With iPos (2,3,1): x=0.8, y=1.5, z=-1. The
		// stagger makes z=-1.23 and the alignment makes y=1.3, so m_gridPos is (0.8,-1.3,-1.23),
		// with y negated so that rows run downward.
		float yPos = m_iPos.y * 0.5f;
		float zPos = -m_iPos.z;

		// stagger it
		zPos -= (xPos * 0.1f) + (yPos * 0.1f);



		// alignment
		yPos -= m_iPos.z * 0.2f;



		// final
		m_gridPos = new Vector3(xPos, -yPos, zPos);





		// flags
		m_bInPlay = true;

		SetSelected(false);

		m_bBlocked = true;



		float sessionNum = tPlayer.Get().GetSessionNumber();
		if(sessionNum > 5.0f)
			sessionNum = 5.0f;
			
		// The session number is capped at 5, so the shoot time goes from 0.4 s in session 0 to
		// 0.25 s in session 3, and is 0.15 s from session 5 onward.
		m_shootToFrontTime = 0.4f - (sessionNum * 0.05f);



		// The tile stays hidden until AnimOn activates it and flies it in.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Uses the m_iPos already held, for example one restored by InitFromJSON, and leaves m_bInPlay
	/// and m_bBlocked as they are.
	/// </summary>
	public void Setup(int ID)
	{
		m_ID = ID;





		
		// parent
		name = "Tile";
		this.transform.parent = tGridControl.Get().transform;
		this.transform.localScale = Vector3.one;






		// position
		float xPos = m_iPos.x * 0.4f;
		float yPos = m_iPos.y * 0.5f;
		float zPos = -m_iPos.z;
		
		// stagger it
		zPos -= (xPos * 0.1f) + (yPos * 0.1f);



		// alignment
		yPos -= m_iPos.z * 0.2f;



		// final
		m_gridPos = new Vector3(xPos, -yPos, zPos);



		
		// flags
		SetSelected(false);

		float sessionNum = tPlayer.Get().GetSessionNumber();
		if(sessionNum > 5.0f)
			sessionNum = 5.0f;
			
		m_shootToFrontTime = 0.4f - (sessionNum * 0.05f);
		gameObject.SetActive(false);
	}

	public void SetPic(int pic)
	{
		m_picNum = pic;
		// Clearing the texture makes Update fetch the new picture from tImageCache on the next
		// frame.
		m_picTexture = null;
	}

	public void SetSelected(bool bSelected)
	{
		// Ending a flicker first stops the flicker's per-frame material swap from overwriting the
		// look set here.
		if(m_state.GetMain() == (int)eState.FlickerUnblocked)
			m_state.SetMain((int)eState.Idle);

		int difficulty = tPlayerGame.Get().m_difficulty;
		m_backgroundObj.renderer.material = (bSelected)?(tGridControl.Get().m_selectedMaterials[difficulty]):(tGridControl.Get().m_tileMaterials[difficulty]);
		// Face colour index 1 marks a selected tile and 0 a normal one; SetBlocked uses 2 for
		// blocked.
		m_faceObj.renderer.material.SetColor("_Color", tGridControl.Get().m_tilePicColors[(bSelected)?1:0]);
	}

	public void SetBlocked(bool bBlocked)
	{
		// A flicker starts only when the tile goes from blocked to unblocked while Idle. Blocking
		// it again mid-flicker returns it to Idle, so the blocked look set below stays.
		if(!bBlocked && m_bBlocked && m_state.GetMain() == (int)eState.Idle)
			m_state.SetMain((int)eState.FlickerUnblocked);
		else if(bBlocked && m_state.GetMain() == (int)eState.FlickerUnblocked)
			m_state.SetMain((int)eState.Idle);

		m_bBlocked = bBlocked;

		int difficulty = tPlayerGame.Get().m_difficulty;
		m_backgroundObj.renderer.material = (bBlocked)?(tGridControl.Get().m_blockedMaterials[difficulty]):(tGridControl.Get().m_tileMaterials[difficulty]);
		m_faceObj.renderer.material.SetColor("_Color", tGridControl.Get().m_tilePicColors[(bBlocked)?2:0]);
	}



	// Update is called once per frame
	void Update()
	{
		// A picture number of -1 means no picture; otherwise the texture is fetched once after
		// each SetPic.
		if(m_picNum != -1 && m_picTexture == null)
		{
			m_picTexture = tImageCache.Get().GetImage(m_picNum);
			m_faceObj.renderer.material.mainTexture = m_picTexture;
		}



		m_state.Update();



		switch((eState)m_state.GetMain())
		{
			case eState.Idle:
			break;


			case eState.FlyOn:
				if(m_delay > 0.0f)
				{
					m_delay -= tGameTime.Get().Delta();
					// Holding the state time at zero during the delay makes the 0.5 s tween start
					// from its beginning once the delay has run out.
					m_state.SetTime(0.0f);

					break;
				}

				float flyOnTween = tUtils.Tween(m_state.GetTime(), 0.5f);
				// A negative Tween result is treated as finished: it is pinned at 1 so the tile
				// lands exactly on m_gridPos, and the state goes to Idle.
				if(flyOnTween < 0.0f)
				{
					flyOnTween = 1.0f;
					m_state.SetMain((int)eState.Idle);
				}
				// Requests the deal sound in every frame of the last fifth of the flight.
				if(flyOnTween > 0.8f)
					tGridControl.Get().PlayDealSFXAllowed();

				Vector3 disp = m_gridPos - m_startPos;
				Vector3 pos = m_startPos + (disp * flyOnTween);
				transform.localPosition = pos;
			break;


			case eState.FlyOff:
				if(m_delay > 0.0f)
				{
					m_delay -= tGameTime.Get().Delta();

					break;
				}

				Vector3 offPos = transform.localPosition;

				// Starting at x=0 with direction 1, the tile passes x=20 after about 1.26 s, since
				// 0.5·25·t² = 20.
				m_velocity += m_acceleration * tGameTime.Get().Delta();
				// A fixed depth of -15 keeps the sliding tile in front of the grid.
				offPos.z = -15.0f;
				offPos.x += m_velocity * tGameTime.Get().Delta();

				transform.localPosition = offPos;

				// Past ±20 on x the tile counts as off screen, and Dead hides it.
				if(offPos.x < -20.0f || offPos.x > 20.0f)
				{
					m_state.SetMain((int)eState.Dead);
				}
			break;


			case eState.Dead:
				// Deactivating the object also stops Update, so the tile stays hidden until AnimOn
				// reactivates it.
				gameObject.SetActive(false);
			break;
			
			
			case eState.ShuffleOut:
				if(m_delay > 0.0f)
				{
					m_delay -= tGameTime.Get().Delta();
					m_state.SetTime(0.0f);

					break;
				}
				
				// Moves from the grid slot to m_endPos in 0.25 s; ShuffleIn below makes the
				// reverse trip.
				float shuffleOutTween = tUtils.Tween(m_state.GetTime(), 0.25f);
				if(shuffleOutTween < 0.0f)
				{
					shuffleOutTween = 1.0f;
					m_state.SetMain((int)eState.Idle);
				}

				Vector3 shuffleOutDisp = m_endPos - m_gridPos;
				Vector3 shuffleOutPos = m_gridPos + (shuffleOutDisp * shuffleOutTween);
				transform.localPosition = shuffleOutPos;
			break;


			case eState.ShuffleIn:
				if(m_delay > 0.0f)
				{
					m_delay -= tGameTime.Get().Delta();
					m_state.SetTime(0.0f);

					break;
				}
				
				float shuffleInTween = tUtils.Tween(m_state.GetTime(), 0.25f);
				if(shuffleInTween < 0.0f)
				{
					shuffleInTween = 1.0f;
					m_state.SetMain((int)eState.Idle);
				}

				Vector3 shuffleInDisp = m_gridPos - m_endPos;
				Vector3 shuffleInPos = m_endPos + (shuffleInDisp * shuffleInTween);
				transform.localPosition = shuffleInPos;
			break;


			case eState.ShootToFront:
				float tween = tUtils.Tween(m_state.GetTime(), m_shootToFrontTime);
				if(tween < 0.0f)
				{
					// When the tween completes it is pinned at 1 and tFruitNinja is notified that
					// the tile has arrived.
					tween = 1.0f;
					tFruitNinja.Get().TileTrigger();
				}

				// The background fades 1.5 times faster than the rest: at tween 0.4, bgTween is
				// 0.6 and alpha is 0.4. It is fully transparent from tween 2/3 onward.
				float bgTween = tween * 1.5f;
				if(bgTween > 1.0f)
					bgTween = 1.0f;
				float bgAlpha = 1.0f - bgTween;

				// Each channel moves linearly toward 1, so both layers whiten; a red of 0.2
				// becomes 0.6 at tween 0.5.
				float bgRed = m_startBGCol.r + ((1.0f - m_startBGCol.r) * tween);
				float bgGreen = m_startBGCol.g + ((1.0f - m_startBGCol.g) * tween);
				float bgBlue = m_startBGCol.b + ((1.0f - m_startBGCol.b) * tween);

				Color col = new Color(bgRed, bgGreen, bgBlue, bgAlpha);
				m_backgroundObj.renderer.material.SetColor("_Color", col);

				float faceRed = m_startFaceCol.r + ((1.0f - m_startFaceCol.r) * tween);
				float faceGreen = m_startFaceCol.g + ((1.0f - m_startFaceCol.g) * tween);
				float faceBlue = m_startFaceCol.b + ((1.0f - m_startFaceCol.b) * tween);

				col = new Color(faceRed, faceGreen, faceBlue, 1.0f);
				m_faceObj.renderer.material.SetColor("_Color", col);

				Vector3 shootDisp = m_endPos - m_startPos;
				Vector3 shootPos = m_startPos + (shootDisp * tween);
				transform.localPosition = shootPos;

				float scaleDisp = m_endScale - m_startScale;
				float scale = m_startScale + (scaleDisp * tween);
				// Only x and y scale; z stays at 1.
				transform.localScale = new Vector3(scale, scale, 1.0f);

				// Rotation grows from 0 to tFruitNinja's angle as the tween runs.
				float angle = tFruitNinja.Get().GetAngle() * tween;
				transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
			break;


			case eState.LeaveScreen:
				// Alpha drops by 1 per second, so the tile goes Dead about one second after
				// LeaveScreen.
				m_alpha -= (tGameTime.Get().Delta() * 1.0f);
				if(m_alpha <= 0.0f)
					m_state.SetMain((int)eState.Dead);

				Color alphaCol = m_faceObj.renderer.material.GetColor("_Color");
				alphaCol.a = m_alpha;
				m_faceObj.renderer.material.SetColor("_Color", alphaCol);

				alphaCol = m_backgroundObj.renderer.material.GetColor("_Color");
				alphaCol.a = m_alpha;
				m_backgroundObj.renderer.material.SetColor("_Color", alphaCol);

				// Falling speed grows by 20 units per second, applied to the world position rather
				// than the local one.
				m_velocity += tGameTime.Get().Delta() * 20;

				Vector3 fallPos = transform.position;
				fallPos.y -= m_velocity * tGameTime.Get().Delta();
				transform.position = fallPos;
			break;

			case eState.FlickerUnblocked:
				bool flickerBlocked = false;
				// Sub-steps 0, 2, 4 and 6 show the unblocked look and 1, 3 and 5 the blocked look.
				// Step 7 returns to Idle, and that last frame still draws unblocked because
				// flickerBlocked stays false.
				switch(m_state.GetSub())
				{
					case 0:case 2:case 4:case 6:
						flickerBlocked = false;
					break;

					case 1:case 3:case 5:
						flickerBlocked = true;
					break;

					case 7:
						m_state.SetMain((int)eState.Idle);
					break;
				}
				
				// A new threshold is drawn every frame, so each sub-step lasts a random time of up
				// to about 0.3 s.
				if(m_state.GetTime() > UnityEngine.Random.Range(0.0f, 0.3f))
				{
					m_state.SetTime(0.0f);
					m_state.IncSub();
				}

				int difficulty = tPlayerGame.Get().m_difficulty;

				m_backgroundObj.renderer.material = (flickerBlocked)?(tGridControl.Get().m_blockedMaterials[difficulty]):(tGridControl.Get().m_tileMaterials[difficulty]);
				m_faceObj.renderer.material.SetColor("_Color", tGridControl.Get().m_tilePicColors[(flickerBlocked)?2:0]);
			break;
		}
	}


	
	
	public void AnimOn(float delay)
	{
		m_bInPlay = true;



		m_delay = delay;



		// Starts off to the left of the grid; FlyOn carries the tile from here to m_gridPos.
		Vector3 onPos = new Vector3(-10.0f, -2.0f, -5.0f);
		m_startPos = onPos;

		gameObject.SetActive(true);
		transform.localPosition = onPos;



		m_state.SetMain((int)eState.FlyOn);
	}

	public void AnimOff(int direction, float delay)
	{
		m_bInPlay = false;



		m_delay = delay;

		float initialSpeed = 0.0f;
		m_velocity = initialSpeed;

		// The sign of direction picks the side: 1 speeds up toward +x and -1 toward -x. With 0 the
		// tile stays still and never reaches Dead.
		float acceleration = direction * 25.0f;
		m_acceleration = acceleration;



		m_state.SetMain((int)eState.FlyOff);
	}




	public void ShootToFront(Vector3 dest, float scale)
	{
		m_bInPlay = false;



		m_endPos = dest;
		m_endScale = scale;
		



		// Start values are read before SetSelected and the material swap, so the tween begins from
		// the tile's look at the moment of the call.
		m_startPos = transform.localPosition;
		m_startScale = transform.localScale.x;

		m_startFaceCol = m_faceObj.renderer.material.GetColor("_Color");
		m_startBGCol = m_backgroundObj.renderer.material.GetColor("_Color");


		
		SetSelected(false);

		int difficulty = tPlayerGame.Get().m_difficulty;
		// The alpha material lets the ShootToFront step fade the background.
		m_backgroundObj.renderer.material = tGridControl.Get().m_tileAlphaMaterials[difficulty];



		m_state.SetMain((int)eState.ShootToFront);
	}



	public void LeaveScreen()
	{
		// The tile starts falling from rest at full opacity.
		m_velocity = 0;



		m_alpha = 1.0f;
		m_state.SetMain((int)eState.LeaveScreen);
	}




	public void ShuffleOut(Vector3 dest, float delay)
	{
		m_delay = delay;

		m_endPos = dest;

		m_state.SetMain((int)eState.ShuffleOut);
	}

	public void ShuffleIn(float delay)
	{
		m_delay = delay;

		m_state.SetMain((int)eState.ShuffleIn);
	}


	public string CreateJSON()
	{
		// Builds an object in which every value is a string, for example inPlay "1", iPos "2,3,1",
		// picNum "7".
		string str = "  {\n";



		// update in play info
		str += "   \"inPlay\": \"" + ((m_bInPlay)?"1":"0") + "\",\n";



		// update grid position
		str += "   \"iPos\": \"" + m_iPos.x + "," + m_iPos.y + "," + m_iPos.z + "\",\n";



		// update picture number
		str += "   \"picNum\": \"" + m_picNum + "\"\n"; // finishes end of lines



		// closing brace
		str += "  }";



		return str;
	}

	public void InitFromJSON(SimpleJSON.JSONNode json)
	{
		try
		{
			string iPosStr = (string)json["iPos"];
			string picNumStr = (string)json["picNum"];
			string inPlayStr = (string)json["inPlay"];
			
			// Any value other than "0", including a missing one read as another string, counts as
			// in play.
			m_bInPlay = inPlayStr != "0";
			
			char[] splitter = new char[]{ ',' };

			string[] iPosSplits = iPosStr.Split(splitter);
			// Unparseable parts become 0. Fewer than three comma-separated parts throws
			// IndexOutOfRangeException; the catch swallows it, so m_bInPlay is already updated
			// while the position and picture keep their old values.
			int.TryParse(iPosSplits[0], out int x);
			int.TryParse(iPosSplits[1], out int y);
			int.TryParse(iPosSplits[2], out int z);
			m_iPos = new tIVector3(x, y, z);
			
			int picNum = 0;
			// An unparseable picture number becomes 0.
			int.TryParse(picNumStr, out picNum);
			
			SetPic(picNum);
		}
		catch( Exception )
		{

		}
	}
}
