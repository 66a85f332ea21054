// NOT DONE YET: a declaration with only the members the game calls, so that the build is green; the
// puzzle issue (#4) makes it real.
using UnityEngine;

public class tFruitNinja : MonoBehaviour
{
	private static tFruitNinja s_instance = null;
	public static tFruitNinja Get() { return s_instance; }
	void Awake() { s_instance = this; }
	public void Play(tTileObj tile1, tTileObj tile2) { }
	public bool Busy() { return false; }
	public float GetAngle() { return 0.0f; }
	public void TileTrigger() { }
}
