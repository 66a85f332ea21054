// NOT DONE YET: a declaration with only the members the game calls, so that the build is green; the
// social log-in issue (#7) makes it real.
using UnityEngine;

public class tFacebook : tSocialBase
{
	private static tFacebook s_instance = null;
	public static tFacebook Get() { return s_instance; }
	void Awake() { s_instance = this; }
	public void SharePack(tStoreItem storeItem) { }
}
