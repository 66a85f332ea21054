// NOT DONE YET: a declaration with only the members the game calls, so that the build is green; the
// ads and analytics issue (#8) makes it real.
using UnityEngine;

public class tAdManager : MonoBehaviour
{
	public enum eTrigger { BannerGame, DuringGameplay, PuzzleComplete, GoingToStore, CloseIAPMenu }
	public int[] m_adLevels = new int[13];
	public int[] m_adTimes = new int[13];
	private static tAdManager s_instance = null;
	public static tAdManager Get() { return s_instance; }
	void Awake() { s_instance = this; }
	public void Trigger(eTrigger trigger) { }
	public void SetWaterfallBanner(string waterfall) { }
	public void SetWaterfallStatic(string waterfall) { }
	public void SetWaterfallVideo(string waterfall) { }
	public void EnableXPromo(bool bEnable) { }
	public void SetNoAds(bool bNoAds) { }
	public void StartPlay() { }
	public void InterstitialClosed() { }
	public void AdDismissed() { }
	public void TriggerRateAppPopUp() { }
	public void CoinBoosterPopUp() { }
}
