/// <summary>
/// State machine used by every screen: a main state, a sub state and the time spent in the current
/// one, advanced by Update once a frame.
/// </summary>
public class tState
{
	private int		m_main;
	private int		m_sub;
	private float	m_time;

	public void Update()
	{
		m_time += tGameTime.Get().Delta();
	}

	/// <summary>
	/// A new main state starts at sub state 0 with its timer at 0.
	/// </summary>
	public void SetMain(int main)
	{
		m_main = main;
		m_sub = 0;
		m_time = 0.0f;
	}

	public int GetMain()
	{
		return m_main;
	}

	public void SetSub(int sub)
	{
		m_sub = sub;
		m_time = 0.0f;
	}

	public void IncSub()
	{
		SetSub(m_sub + 1);
	}

	public int GetSub()
	{
		return m_sub;
	}

	public float GetTime()
	{
		return m_time;
	}

	public void SetTime(float time)
	{
		m_time = time;
	}
}
