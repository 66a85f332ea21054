/*
 * Global sound-effect player kept across scene loads: each new instance takes over Get, and
 * PlaySFX plays the AudioSource whose m_sources index equals the effect's enum value, only while
 * the player has sound effects on.
 */
#region USING_STATEMENTS
using UnityEngine;
#endregion



public class tStoreSound : MonoBehaviour
{
	#region MEMBER_VARS
	public AudioSource[]	m_sources;

	static tStoreSound s_instance = null;
	#endregion

	#region ENUMS
	public enum eSfx {
		None = -1,
		Select,
	}
	#endregion


	#region PUBLIC_INTERFACE
	public static tStoreSound Get () {
		return s_instance;
	}
	#endregion

	
	#region UNITY CALLBACKS
	void Awake () {
		s_instance = this;

		DontDestroyOnLoad( gameObject );
	}
	#endregion


	#region PLAYBACK
	public void PlaySFX (eSfx soundID) {
		if ( tPlayer.Get().GetSfxOn() ) {
			// Centre play on the camera.
			transform.position = Camera.main.transform.position;

			// Select maps to index 0, so m_sources needs an entry for each effect value.
			AudioSource source = m_sources[(int) soundID];
			if ( source != null ) {
				source.Play();
			}
		}
	}
	#endregion

}
