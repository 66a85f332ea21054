// NOT DONE YET: a declaration with only the members the game calls, so that the build is green; the
// puzzle issue (#4) makes it real.
using UnityEngine;

public class tZoomControl : MonoBehaviour
{
	private static tZoomControl s_instance = null;
	public static tZoomControl Get() { return s_instance; }
	void Awake() { s_instance = this; }
	public void Dirty() { }
	public void SetPuzzleDims(float left, float top, float width, float height, bool bInstant) { }
}
