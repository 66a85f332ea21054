// NOT DONE YET: a declaration with only the members the game calls, so that the build is green; the
// social log-in issue (#7) makes it real.
using UnityEngine;

public class tSettingsDialog : MonoBehaviour
{
	private static tSettingsDialog s_instance = null;
	public static tSettingsDialog Get() { return s_instance; }
	void Awake() { s_instance = this; }
	public void Open() { }
	public void Repopulate() { }
	public void SetProfileDirty(bool bDirty) { }
}
