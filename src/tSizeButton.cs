/*
 * Drives one difficulty-choice button through a tState machine ticked in Update. Setup places it
 * under tDifficultySelect at the rest position captured in Awake, and fills its labels with the
 * localized difficulty name and that difficulty's coin reward. FallOn drops it from height 15
 * after a delay with gravity and damped bounces. JumpToButton tweens it along an arc to a target,
 * and Busy reports whether either motion is still running.
 */
using UnityEngine;
using PreviewLabs;

public class tSizeButton : MonoBehaviour
{
	//Inspector
	public tWideText	m_difficultyText;
	public tWideText	m_amountText;

	private int			m_difficulty;
	/// <summary>
	/// Local rest position captured in Awake; falls land here and Setup resets to it.
	/// </summary>
	private Vector3 	m_origin;
	private float		m_delay;
	private float		m_yVelocity;
	private Vector3		m_fromPos;
	private Vector3		m_toPos;
	/// <summary>
	/// Downward acceleration in units per second squared used by the fall.
	/// </summary>
	private float		m_gravity = 50.0f;

	//--------------State machine enums and member var
	private enum eState {Idle = 0, FallOn, Jump}
	private tState m_state = new tState();


	public int GetDifficulty()
	{
		return m_difficulty;
	}
	
	public bool Busy()
	{
		return m_state.GetMain() != (int)eState.Idle;
	}


	//---------------------- MonoBehaviour --------------------
	// Use this for initialization
	void Awake ()
	{
		m_origin = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update ()
	{
		m_state.Update();
		switch((eState)m_state.GetMain())
		{
		case eState.Idle:
			break;
		case eState.FallOn:
			switch(m_state.GetSub())
			{
			case 0:
				if (m_state.GetTime() > m_delay)
				{
					m_yVelocity = 0.0f;
					m_state.IncSub();
				}
				break;

			case 1:
				// Integrates velocity, then position, each frame using tGameTime's delta.
				m_yVelocity -= m_gravity * tGameTime.Get().Delta();
				Vector3 pos = transform.localPosition;
				pos.y += m_yVelocity * tGameTime.Get().Delta();
				// On passing the rest height the button is clamped there and rebounds with a
				// quarter of its speed. For example, landing at -20 gives 5 upward, a landing near
				// -5 gives 1.25, and one near -1.25 gives about 0.31, which is under 1 and ends
				// the fall.
				if (pos.y < m_origin.y)
				{
					pos.y = m_origin.y;
					m_yVelocity = -m_yVelocity * 0.25f;
					if (m_yVelocity < 1)
					{
						m_state.IncSub();
					}
				}
				transform.localPosition = pos;
				break;

			case 2:
				m_state.SetMain((int)eState.Idle);
				break;
			}
			break;

		case eState.Jump:
			// A negative tween result is treated as the end of the jump, snapping to the target
			// and returning to Idle.
			float t = tUtils.Tween(m_state.GetTime(), 0.5f);
			if (t < 0.0f)
			{
				t = 1.0f;
				m_state.SetMain((int)eState.Idle);
			}
			
			Vector3 diff = m_toPos - m_fromPos;
			Vector3 newPos = m_fromPos + diff * t;
			// sin(PI*t) adds a hop peaking 2 units up at mid-jump and zero at both ends, so start
			// and target heights are exact.
			float angle = Mathf.PI * t;
			newPos.y += Mathf.Sin(angle) * 2.0f;
			transform.localPosition = newPos;
			break;
		}
	}

	//------------------ SizeButton ---------------------
	public void Setup(int diff)
	{
		name = "ButtonSize";
		m_difficulty = diff;
		transform.parent = tDifficultySelect.Get().transform;
		transform.localPosition = m_origin;

		int level = tPlayer.Get().GetCurrentPack().GetLevel();

		//Difficulty
		string key = "Diff" + diff.ToString();
		string str = tLocalization.Get().GetLocalizedString(key);
		m_difficultyText.SetString(str);

		//Coins
		
		m_amountText.SetString(tPlayerGame.Get().GetPuzzleCoins(diff).ToString());

	}

	public void FallOn(float delay)
	{
		gameObject.SetActive(true);
		Vector3 pos = m_origin;
		// Starts above the rest position at local y 15 and waits m_delay before falling.
		pos.y = 15.0f;
		transform.localPosition = pos;
		m_delay = delay;

		m_state.SetMain((int)eState.FallOn);
	}

	public void JumpToButton(Vector3 target)
	{
		m_fromPos = transform.localPosition;
		m_toPos = target;
		
		m_state.SetMain((int)eState.Jump);
	}
}
