using UnityEngine;

/// <summary>
/// A coin of a reward: it pops up, then shoots up to the coin counter, where the player gets it.
/// This is where puzzle and pack rewards are paid, one coin at a time.
/// </summary>
public class tCoin : MonoBehaviour
{
	private enum eState
	{
		Idle,
		Appear,
		ShootUp,
	}

	private tState		m_state = new tState();
	private float		m_scale = 1.0f;
	private float		m_delay;
	private bool		m_bSound;
	private Vector3		m_from;
	private Vector3		m_target;

	private float		m_appearTime = 0.25f;
	private float		m_shootTime = 0.5f;

	public bool IsBusy()
	{
		return m_state.GetMain() != (int)eState.Idle;
	}

	public void SetScale(float scale)
	{
		m_scale = scale;
		transform.localScale = new Vector3(scale, scale, 1.0f);
	}

	public void Appear(float delay, bool bSound)
	{
		m_delay = delay;
		m_bSound = bSound;
		transform.localScale = Vector3.zero;
		m_state.SetMain((int)eState.Appear);
	}

	public void ShootUp(Vector3 target, float delay)
	{
		m_delay = delay;
		m_target = target;
		m_state.SetMain((int)eState.ShootUp);
	}

	void Update()
	{
		m_state.Update();
		switch ((eState)m_state.GetMain())
		{
			case eState.Idle:
				break;

			case eState.Appear:
			{
				if (m_state.GetSub() == 0)
				{
					if (m_state.GetTime() < m_delay)
					{
						break;
					}
					if (m_bSound)
					{
						tSound.Get().PlaySFX(tSound.eSfx.PopupAppear, tSound.ePriority.Low);
					}
					m_state.IncSub();
				}
				float t = tUtils.Tween(m_state.GetTime(), m_appearTime);
				if (t < 0.0f)
				{
					t = 1.0f;
					m_state.SetMain((int)eState.Idle);
				}
				transform.localScale = new Vector3(m_scale * t, m_scale * t, 1.0f);
				break;
			}

			case eState.ShootUp:
			{
				if (m_state.GetSub() == 0)
				{
					if (m_state.GetTime() < m_delay)
					{
						break;
					}
					m_from = transform.position;
					m_state.IncSub();
				}
				float t = tUtils.Tween(m_state.GetTime(), m_shootTime);
				if (t < 0.0f)
				{
					// Arrived at the counter: the player has the coin.
					transform.position = m_target;
					gameObject.SetActive(false);
					tPlayer.Get().AddCoins(1);
					tSound.Get().PlaySFX(tSound.eSfx.AddCoin, tSound.ePriority.Low);
					m_state.SetMain((int)eState.Idle);
					break;
				}
				transform.position = m_from + (m_target - m_from) * t;
				break;
			}
		}
	}
}
