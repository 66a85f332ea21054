// NOT DONE YET: a declaration with only the members the game calls, so that the build is green; the
// puzzle issue (#4) makes it real.
using UnityEngine;

public class tDifficultySelect : MonoBehaviour
{
	private static tDifficultySelect s_instance = null;
	public static tDifficultySelect Get() { return s_instance; }
	void Awake() { s_instance = this; }
	public void Play() { }
	public bool Finished() { return true; }
}
