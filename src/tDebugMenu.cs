// NOT DONE YET: a declaration with only the members the game calls, so that the build is green; the
// puzzle issue (#4) makes it real.
using UnityEngine;

public class tDebugMenu : MonoBehaviour
{
	public bool m_debugButtonsOn = false;
	private static tDebugMenu s_instance = null;
	public static tDebugMenu Get() { return s_instance; }
	void Awake() { s_instance = this; }
	public bool AutoCompletePack() { return false; }
}
