/*
 * Sets this object's tWideText, or failing that its TextMesh, to the localized text for
 * m_stringID, retrying each frame until a tLocalization instance exists.
 */
using UnityEngine;

public class tLocalizedString : MonoBehaviour 
{
	public	string	m_stringID;
	
	bool	m_bInited = false;
	
	void Update()
	{
		if ( ( !m_bInited ) && ( tLocalization.Get() != null ) ) 
		{
			InitString();
		}
	}
	
	public void InitString()
	{	
		string szStr = tLocalization.Get().GetLocalizedString( m_stringID );

		tWideText wideText = GetComponent<tWideText>();
		if ( wideText != null )
		{
			wideText.SetString( szStr );
		}
		else
		{
			TextMesh textMesh = GetComponent<TextMesh>();
			if ( textMesh != null )
			{
				textMesh.text = szStr;
			}
		}

		m_bInited = true;
	}
}
