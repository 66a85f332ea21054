using UnityEngine;

/// <summary>
/// Development menu, drawn with the GUI when m_bShowMenu is set: it switches the game screen's debug
/// level buttons on and off, and makes the next won puzzle complete the pack.
/// </summary>
public class tDebugMenu : MonoBehaviour
{
	public bool		m_bShowMenu = false;
	public bool		m_debugButtonsOn = false;

	private bool	m_bAutoCompletePack = false;

	private static tDebugMenu s_instance = null;

	public static tDebugMenu Get()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
	}

	public bool AutoCompletePack()
	{
		return m_bAutoCompletePack;
	}

	void OnGUI()
	{
		if (!m_bShowMenu)
		{
			return;
		}
		if (GUI.Button(new Rect(10, 10, 200, 40), "Debug Buttons"))
		{
			m_debugButtonsOn = !m_debugButtonsOn;
			if (tGameScreen.Get() != null)
			{
				tGameScreen.Get().SetDebugButtons();
			}
		}
		if (GUI.Button(new Rect(10, 60, 200, 40), "Auto Complete Pack"))
		{
			m_bAutoCompletePack = !m_bAutoCompletePack;
		}
	}
}
