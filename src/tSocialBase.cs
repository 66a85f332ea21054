// NOT DONE YET: a declaration with only the members the game calls, so that the build is green; the
// social log-in issue (#7) makes it real.
using UnityEngine;

public class tSocialBase : MonoBehaviour
{
	public enum eState { Init, Idle, LoggingIn, GetPlayerProfilePic, LoggingOut, LoginFailed }
	public bool m_bProviderEnabled = false;
	protected bool m_bInitCalled = false;
	protected bool m_bUserLoggedIn = false;
	protected tState m_state = new tState();
	public virtual void Initialize() { }
	public virtual void ReportScore(int score) { }
	public virtual void ShowLeaderboard() { }
	public virtual void UnlockAchievement(string achievementID) { }
	public virtual void ShowAchievements() { }
}
