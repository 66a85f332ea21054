using UnityEngine;

/// <summary>
/// The difficulty choice before a puzzle: Play drops the four size buttons in, each showing the
/// coins its puzzle pays; a tap on one sets the difficulty, the chosen button hops to the middle and
/// the choice is Finished.
/// </summary>
public class tDifficultySelect : MonoBehaviour
{
	public tSizeButton[]	m_sizeButtons;
	public GameObject		m_title;
	public Vector3			m_chosenPos = new Vector3(0.0f, 0.0f, 0.0f);

	private enum eState
	{
		Hidden,
		Choosing,
		Chosen,
		Finished,
	}

	private tState			m_state = new tState();
	private tSizeButton		m_chosen;
	private bool			m_bStarted;

	private static tDifficultySelect s_instance = null;

	public static tDifficultySelect Get()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
	}

	public void Play()
	{
		m_bStarted = true;
		m_title.SetActive(true);
		for (int i = 0; i < m_sizeButtons.Length; ++i)
		{
			m_sizeButtons[i].Setup(i);
			m_sizeButtons[i].FallOn(i * 0.1f);
		}
		tSound.Get().PlaySFX(tSound.eSfx.DifficultyAppear, tSound.ePriority.Med);
		m_state.SetMain((int)eState.Choosing);
	}

	public bool Finished()
	{
		return m_state.GetMain() == (int)eState.Finished;
	}

	void Update()
	{
		m_state.Update();
		switch ((eState)m_state.GetMain())
		{
			case eState.Hidden:
				// The buttons are laid out in the scene and take their resting places in Awake; they
				// are hidden after the first frame.
				if (!m_bStarted)
				{
					m_bStarted = true;
					Hide();
				}
				break;

			case eState.Chosen:
				if (!m_chosen.Busy() && m_state.GetTime() > 0.6f)
				{
					tSound.Get().PlaySFX(tSound.eSfx.DifficultyDisappear, tSound.ePriority.Med);
					Hide();
					m_state.SetMain((int)eState.Finished);
				}
				break;
		}
	}

	void Hide()
	{
		m_title.SetActive(false);
		for (int i = 0; i < m_sizeButtons.Length; ++i)
		{
			m_sizeButtons[i].gameObject.SetActive(false);
		}
	}

	void OnButtonSizeClicked(tButton button)
	{
		if (m_state.GetMain() == (int)eState.Choosing)
		{
			m_chosen = button.GetComponent<tSizeButton>();
			tPlayerGame.Get().m_difficulty = m_chosen.GetDifficulty();
			tSound.Get().PlaySFX(tSound.eSfx.Select, tSound.ePriority.Med);

			for (int i = 0; i < m_sizeButtons.Length; ++i)
			{
				if (m_sizeButtons[i] != m_chosen)
				{
					m_sizeButtons[i].gameObject.SetActive(false);
				}
			}
			m_chosen.JumpToButton(m_chosenPos);
			m_state.SetMain((int)eState.Chosen);
		}
	}
}
