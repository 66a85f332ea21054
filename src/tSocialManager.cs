// NOT DONE YET: a declaration with only the members the game calls, so that the build is green; the
// social log-in issue (#7) makes it real.
using UnityEngine;

public class tSocialManager : MonoBehaviour
{
	public enum eSocialNetwork { None, Anonymous, Facebook, GooglePlus, GameCircle, GameCenter, Custom }
	private eSocialNetwork m_network = eSocialNetwork.None;
	private eSocialNetwork m_primaryNetwork = eSocialNetwork.Facebook;
	private static tSocialManager s_instance = null;
	public static tSocialManager Get() { return s_instance; }
	void Awake() { s_instance = this; }
	public void Initialize() { }
	public void SetNetwork(eSocialNetwork network) { m_network = network; }
	public eSocialNetwork GetCurrentNetwork() { return m_network; }
	public void SetPrimaryNetwork(eSocialNetwork network) { m_primaryNetwork = network; }
	public eSocialNetwork GetPrimaryNetwork() { return m_primaryNetwork; }
	public void Login() { }
	public bool LoginFinished() { return true; }
	public void Logout() { }
	public void ReportScore(int score) { }
	public void UnlockAchievement(string achievementID) { }
	public void ShowLeaderboard() { }
	public void ShowAchievements() { }
	public string GetPicURL() { return null; }
	public void RequestProfilePicURL(string id) { }
}
