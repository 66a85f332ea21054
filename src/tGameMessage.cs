using UnityEngine;

/// <summary>
/// The in-game dialog. One form asks before a hint is bought (its price, the hint's button on the
/// left, a close button, and a "show again" tick); the other shows a message with one button. The
/// answer stays readable after Close.
/// </summary>
public class tGameMessage : MonoBehaviour
{
	public enum eType
	{
		Yes,
	}

	public enum eButtonID
	{
		None = -1,
		Yes,
		Left,
		Close,
	}

	public tWideText	m_title;
	public tWideText	m_message;
	public GameObject	m_coinSet;
	public tWideText	m_coinsText;
	public tButton		m_leftButton;
	public tButton		m_yesButton;
	public GameObject	m_showAgainSet;
	public GameObject	m_tick;

	private eButtonID	m_result = eButtonID.None;
	private bool		m_bShowAgain = true;

	private static tGameMessage s_instance = null;

	public static tGameMessage Get()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Asks before a hint: the question, its price, the hint's button; the tick when the player may
	/// choose not to be asked again.
	/// </summary>
	public void Open(int coins, string question, string text, string button, bool bShowAgainOn, int hintType)
	{
		Show(question, text, bShowAgainOn);
		m_coinSet.SetActive(true);
		m_coinsText.SetString(coins.ToString());
		m_leftButton.gameObject.SetActive(true);
		m_leftButton.m_textMesh.SetString(button);
		m_yesButton.gameObject.SetActive(false);
	}

	public void Open(eType type, string title, string message, string button, bool bShowAgainOn, int hintType)
	{
		Show(title, message, bShowAgainOn);
		m_coinSet.SetActive(false);
		m_leftButton.gameObject.SetActive(false);
		m_yesButton.gameObject.SetActive(true);
		m_yesButton.m_textMesh.SetString(button);
	}

	void Show(string title, string message, bool bShowAgainOn)
	{
		m_result = eButtonID.None;
		m_bShowAgain = true;
		gameObject.SetActive(true);
		m_title.SetString(title);
		m_message.SetString(message);
		m_showAgainSet.SetActive(bShowAgainOn);
		m_tick.SetActive(m_bShowAgain);
		tSound.Get().PlaySFX(tSound.eSfx.PopupAppear, tSound.ePriority.Med);
	}

	public eButtonID GetResult()
	{
		return m_result;
	}

	/// <summary>
	/// Whether the player wants to be asked again (the tick).
	/// </summary>
	public bool ShowAgain()
	{
		return m_bShowAgain;
	}

	public void Close()
	{
		gameObject.SetActive(false);
		tSound.Get().PlaySFX(tSound.eSfx.PopupDisappear, tSound.ePriority.Med);
	}

	void OnButtonLeftClicked(tButton button)
	{
		m_result = eButtonID.Left;
	}

	void OnButtonYesClicked(tButton button)
	{
		m_result = eButtonID.Yes;
	}

	void OnButtonCloseClicked(tButton button)
	{
		m_result = eButtonID.Close;
	}

	void OnButtonShowAgainClicked(tButton button)
	{
		m_bShowAgain = !m_bShowAgain;
		m_tick.SetActive(m_bShowAgain);
	}
}
