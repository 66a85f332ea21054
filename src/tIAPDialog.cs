// NOT DONE YET: a declaration with only the members the game calls, so that the build is green; the
// hints, coins and purchases issue (#5) makes it real.
using UnityEngine;

public class tIAPDialog : MonoBehaviour
{
	private static tIAPDialog s_instance = null;
	public static tIAPDialog Get() { return s_instance; }
	void Awake() { s_instance = this; }
	public void Open() { }
}
