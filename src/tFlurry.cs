using UnityEngine;

/// <summary>
/// Analytics: events and sessions. No analytics SDK is part of the game, so they are written to the
/// log under the project's analytics key.
/// </summary>
public class tFlurry : MonoBehaviour
{
	private string	m_key = null;

	private static tFlurry s_instance = null;

	public static tFlurry Get()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		if (m_key == null && tProjectSettings.Get() != null)
		{
			m_key = tProjectSettings.Get().GetFlurryKey();
			tLog.Log(tLog.eType.Flurry, "Analytics started: key " + m_key);
		}
	}

	/// <summary>
	/// Ready once the project's settings, with the key, are loaded.
	/// </summary>
	public bool IsReady()
	{
		return m_key != null;
	}

	public void NewSession(int sessionNumber)
	{
		tLog.Log(tLog.eType.Flurry, "Session " + sessionNumber);
	}

	public void LogEvent(string eventName)
	{
		tLog.Log(tLog.eType.Flurry, "Event " + eventName);
	}
}
