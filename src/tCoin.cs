// NOT DONE YET: a declaration with only the members the game calls, so that the build is green; the
// puzzle issue (#4) makes it real.
using UnityEngine;

public class tCoin : MonoBehaviour
{
	public void Appear(float delay, bool bSound) { }
	public void ShootUp(Vector3 target, float delay) { }
	public bool IsBusy() { return false; }
	public void SetScale(float scale) { }
}
