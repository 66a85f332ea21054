/*
 * Base component for settings panels, giving every subclass a shared button reference.
 */
using UnityEngine;

public class tSettingsPanel : MonoBehaviour 
{
	public tButton		m_button;
}
