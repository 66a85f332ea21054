// NOT DONE YET: a declaration with only the members the game calls, so that the build is green; the
// puzzle issue (#4) makes it real.
using UnityEngine;

public class tGameMessage : MonoBehaviour
{
	public enum eType { Yes }
	public enum eButtonID { None = -1, Yes, Left }
	private static tGameMessage s_instance = null;
	public static tGameMessage Get() { return s_instance; }
	void Awake() { s_instance = this; }
	public void Open(int coins, string question, string text, string button, bool bShowAgainOn, int hintType) { }
	public void Open(eType type, string title, string message, string button, bool bShowAgainOn, int hintType) { }
	public eButtonID GetResult() { return eButtonID.None; }
	public bool ShowAgain() { return true; }
	public void Close() { }
}
