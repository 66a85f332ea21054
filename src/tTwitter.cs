// NOT DONE YET: a declaration with only the members the game calls, so that the build is green; the
// social log-in issue (#7) makes it real.
using UnityEngine;

public class tTwitter : MonoBehaviour
{
	public bool m_bProviderEnabled = false;
	private static tTwitter s_instance = null;
	public static tTwitter Get() { return s_instance; }
	void Awake() { s_instance = this; }
}
