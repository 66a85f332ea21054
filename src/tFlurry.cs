// NOT DONE YET: a declaration with only the members the game calls, so that the build is green; the
// ads and analytics issue (#8) makes it real.
using UnityEngine;

public class tFlurry : MonoBehaviour
{
	private static tFlurry s_instance = null;
	public static tFlurry Get() { return s_instance; }
	void Awake() { s_instance = this; }
	public void LogEvent(string eventName) { }
	public void NewSession(int sessionNumber) { }
	public bool IsReady() { return true; }
}
