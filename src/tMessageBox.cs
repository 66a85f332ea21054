/*
 * Shows one persistent modal message box. Open sets the type, moves the box to the camera, fills
 * in the title and description, and slides it on. The button handlers store the chosen result, and
 * callers poll it with GetResult. Close slides the box off, and Update deactivates it a second
 * later. Get returns the last instance that ran Awake.
 */
using System;
using UnityEngine;


public class tMessageBox : MonoBehaviour
{
	public tWideText m_title;
	public tWideText m_description;

	public tButton[] m_buttons;

	eType m_type;
	eButtonID m_result;

	
	static tMessageBox s_instance = null;

	
	tState m_state = new tState();	
		
	enum eState
	{
		Closed,
		Open
	}
	
	public enum eType
	{
		None = -1,
		YesNo,
		OkCancel,
		Ok,
		Info
	}
	
	public enum eButtonID
	{
		None = -1,
		Yes = 0,
		No = 1,
		Ok = 2,
		/// <summary>
		/// Cancel shares No's value of 1, so a cancelled OkCancel box reports the same result as
		/// No.
		/// </summary>
		Cancel = No
	}

	/// <summary>
	/// Returns None after each Open until a button handler runs, so callers poll it until it
	/// changes.
	/// </summary>
	public eButtonID GetResult()
	{
		return m_result;
	}
	
	void OnYesButtonClicked()
	{
		tStoreSound.Get().PlaySFX(tStoreSound.eSfx.Select);
		m_result = eButtonID.Yes;
	}
	
	void OnNoButtonClicked()
	{
		tStoreSound.Get().PlaySFX(tStoreSound.eSfx.Select);
		m_result = eButtonID.No;
	}
	
	void OnOkButtonClicked()
	{
		tStoreSound.Get().PlaySFX(tStoreSound.eSfx.Select);
		m_result = eButtonID.Ok;
	}
	
	public static tMessageBox Get()
	{
		return s_instance;
	}
	
	
	void Awake()
	{
		// Each Awake overwrites the static, so if there are several boxes, Get returns the one
		// woken last.
		s_instance = this;
		
		DontDestroyOnLoad(gameObject);
		
		SetVisible(false);		
	}
	
	void Start()
	{	

	}
	
	void Update()
	{
		m_state.Update();

		switch ((eState)m_state.GetMain())
		{
		case eState.Closed:
			// Close switches to the Closed state; once more than 1.0 has passed in it, the object
			// is deactivated, which lets the SlideOff animation play first.
			if (m_state.GetTime() > 1.0f)
			{
				SetVisible(false);	
			}
			break;
			
		case eState.Open:
			break;
		}

	}

	public void Open(eType type, String title, String description, bool bLeftJustify)
	{
		// Stored before SetVisible(true), because SetVisible reads it to pick the buttons.
		m_type = type;
		
		// SetVisible resets localPosition to zero, so the camera-based position set below must
		// come after this call or it would be overwritten.
		SetVisible(true);
		
		{
			Vector3 v = Camera.main.transform.position;
			// Follows only the camera's x and y, keeping the box on the z = 0 plane.
			v.z = 0.0f;
			transform.position = v;
	
	        m_title.SetString(title);
	
			TextMesh textMesh = m_description.GetComponent<TextMesh>();
			textMesh.anchor = bLeftJustify ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
			textMesh.alignment = bLeftJustify ? TextAlignment.Left : TextAlignment.Center;
			textMesh.lineSpacing = bLeftJustify ? 1.2f : 0.8f;
			
			v = m_description.transform.localPosition;
			// With a wrap width of 10, left justification moves the text to x = -5, so
			// MiddleLeft-anchored lines start at the left edge of the wrap area.
			v.x = bLeftJustify ? -m_description.m_wordWrapWidth/2 : 0.0f;
			m_description.transform.localPosition = v;
			
	        m_description.SetString(description);

			m_result = eButtonID.None;
	
	        Animator animator = GetComponent<Animator>();	
	        animator.SetTrigger("SlideOn");
	        m_state.SetMain((int)eState.Open);
		}
	}
	
	public void Close()
	{
        Animator animator = GetComponent<Animator>();	
        animator.SetTrigger("SlideOff");
        m_state.SetMain((int)eState.Closed);		
	}

	void SetVisible(bool bVisible)
	{
		gameObject.SetActive(bVisible);
		
		if (bVisible == true)
		{
			transform.localPosition = Vector3.zero;
			
			// Buttons 0 and 1 carry the two-choice pair, button 2 the lone OK, and Info shows
			// none; eType.None matches no case and leaves the buttons as they were.
			switch (m_type)
			{
			case eType.YesNo:
				m_buttons[0].gameObject.SetActive(true);
				m_buttons[0].m_textMesh.SetString(tLocalization.Get().GetLocalizedString("Yes"));
				m_buttons[1].gameObject.SetActive(true);
				m_buttons[1].m_textMesh.SetString(tLocalization.Get().GetLocalizedString("No"));
				m_buttons[2].gameObject.SetActive(false);
				break;
			case eType.OkCancel:
				m_buttons[0].gameObject.SetActive(true);
				m_buttons[0].m_textMesh.SetString(tLocalization.Get().GetLocalizedString("OK"));
				m_buttons[1].gameObject.SetActive(true);
				m_buttons[1].m_textMesh.SetString(tLocalization.Get().GetLocalizedString("Cancel"));
				m_buttons[2].gameObject.SetActive(false);
				break;
			case eType.Ok:
				m_buttons[0].gameObject.SetActive(false);
				m_buttons[1].gameObject.SetActive(false);
				m_buttons[2].gameObject.SetActive(true);
				m_buttons[2].m_textMesh.SetString(tLocalization.Get().GetLocalizedString("OK"));
				break;
			case eType.Info:
				m_buttons[0].gameObject.SetActive(false);
				m_buttons[1].gameObject.SetActive(false);
				m_buttons[2].gameObject.SetActive(false);
				break;
			}
		}
	}	
}
