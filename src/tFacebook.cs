/*
 * Runs the Facebook side of the game's social features. Log-in is a per-frame state machine in
 * Update. It asks for the public_profile read permission, then reads /me to give tPlayer its name,
 * id and login method, then requests and downloads the profile picture before going idle. The SDK
 * callbacks only set m_bRequestDone, m_bRequestFailed or m_picURL, and later frames of Update poll
 * those fields, so all work after a request happens in Update. Any failure goes to LoginFailed,
 * which clears the network in tSocialManager and tPlayer and rebuilds the settings dialog. Scores,
 * the leaderboard and pack sharing are single Graph or share calls whose answers are logged.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// Facebook as a social provider: log-in gives the player's id, name and picture; scores go to the
/// app's scores, whose list is the game's own leaderboard dialog; packs can be shared.
/// </summary>
public class tFacebook : tSocialBase
{
	/// <summary>
	/// The pack id is appended to this base with nothing between them. With pack id "p7" the link
	/// is this string followed by p7, so the base needs its own trailing slash.
	/// </summary>
	public string		m_shareURL = "https://example.com/packs/";

	/// <summary>
	/// Set by SDK callbacks and polled by Update's sub-steps. It is cleared before each request so
	/// that an earlier answer is not taken for the new one.
	/// </summary>
	private bool		m_bRequestDone;
	/// <summary>
	/// Written only by the log-in callback and read only by the LoggingIn step that follows it.
	/// </summary>
	private bool		m_bRequestFailed;
	/// <summary>
	/// Shared by RequestProfilePicURL, GetPicURL and the GetPlayerProfilePic steps. Those steps
	/// wait for as long as it is null.
	/// </summary>
	private string		m_picURL = null;
	/// <summary>
	/// Holds a value only between sub-step 2, which starts the download, and sub-step 3, which
	/// reads it and drops it.
	/// </summary>
	private WWW			m_picWWW = null;

	private static tFacebook s_instance = null;

	public static tFacebook Get()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
		// Keeps the provider, its pending callbacks and its state across scene loads.
		DontDestroyOnLoad(gameObject);
	}

	public override void Initialize()
	{
		// FB.Init is called at most once, and only when the provider is enabled. Later calls do
		// nothing, even before the first init has finished.
		if (m_bProviderEnabled && !m_bInitCalled)
		{
			m_bInitCalled = true;
			FB.Init(() => tLog.Log(tLog.eType.Info, "Facebook initialised"));
		}
	}

	void Update()
	{
		m_state.Update();
		switch ((eState)m_state.GetMain())
		{
			case eState.LoggingIn:
				switch (m_state.GetSub())
				{
					// Sub-step 0 sends the request once and moves on at once, so later frames wait
					// in sub-step 1 instead of sending it again.
					case 0:
						m_bRequestDone = false;
						m_bRequestFailed = false;
						FB.LogInWithReadPermissions(new List<string> { "public_profile" }, result =>
						{
							// Only result.Error counts as failure here. An answer without one goes
							// on to the /me read.
							m_bRequestFailed = result.Error != null;
							m_bRequestDone = true;
						});
						m_state.IncSub();
						break;

					case 1:
						if (m_bRequestDone)
						{
							if (m_bRequestFailed)
							{
								tLog.Log(tLog.eType.Info, "Facebook Login failed");
								m_state.SetMain((int)eState.LoginFailed);
							}
							else
							{
								m_state.SetMain((int)eState.GetPlayerProfilePic);
							}
						}
						break;
				}
				break;

			case eState.GetPlayerProfilePic:
				switch (m_state.GetSub())
				{
					case 0:
						m_bRequestDone = false;
						// On success, name and id are read from the raw JSON answer. The player is
						// recorded as a Facebook login before the picture step starts.
						FB.API("/me", HttpMethod.GET, result =>
						{
							if (result.Error == null)
							{
								SimpleJSON.JSONNode me = SimpleJSON.JSON.Parse(result.RawResult);
								m_bUserLoggedIn = true;
								tPlayer.Get().SetLoginMethod(tSocialManager.eSocialNetwork.Facebook);
								tPlayer.Get().SetPlayerName(me["name"]);
								tPlayer.Get().SetSocialID(me["id"]);
							}
							// Done is set on error as well, so sub-step 1 always moves on. After
							// an error, m_bUserLoggedIn keeps whatever value it already had.
							m_bRequestDone = true;
						});
						m_state.IncSub();
						break;

					case 1:
						if (m_bRequestDone)
						{
							if (!m_bUserLoggedIn)
							{
								m_state.SetMain((int)eState.LoginFailed);
								break;
							}
							// This sets m_picURL back to null, so sub-step 2 waits for this new
							// answer and not an older one.
							RequestProfilePicURL("me");
							m_state.IncSub();
						}
						break;

					case 2:
						// The player's picture is downloaded as GameCircle's avatar is; none leaves the blank one.
						if (m_picURL == "NULL")
						{
							tPlayer.Get().SetProfilePic(null);
							m_state.SetMain((int)eState.Idle);
						}
						else if (m_picURL != null)
						{
							m_picWWW = new WWW(m_picURL);
							m_state.IncSub();
						}
						break;

					case 3:
						if (m_picWWW.isDone)
						{
							Texture2D texture = null;
							// A finished download with no texture leaves the profile picture null,
							// as "NULL" does. Otherwise the image is copied into a new texture
							// from tUtils.NewTexture.
							if (m_picWWW.texture != null)
							{
								texture = tUtils.NewTexture();
								m_picWWW.LoadImageIntoTexture(texture);
							}
							tPlayer.Get().SetProfilePic(texture);
							m_picWWW = null;
							m_state.SetMain((int)eState.Idle);
						}
						break;
				}
				break;

			// Finishes in one frame. Unlike LoginFailed, it leaves tPlayer's login method as it
			// is.
			case eState.LoggingOut:
				FB.LogOut();
				tSocialManager.Get().SetNetwork(tSocialManager.eSocialNetwork.None);
				tSettingsDialog.Get().Repopulate();
				m_state.SetMain((int)eState.Idle);
				break;

			case eState.LoginFailed:
				tSocialManager.Get().SetNetwork(tSocialManager.eSocialNetwork.None);
				tPlayer.Get().SetLoginMethod(tSocialManager.eSocialNetwork.None);
				tSettingsDialog.Get().Repopulate();
				m_state.SetMain((int)eState.Idle);
				break;
		}
	}

	/// <summary>
	/// The score is posted as the form field "score". The answer is only logged, and nothing is
	/// retried.
	/// </summary>
	public override void ReportScore(int score)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		form["score"] = score.ToString();
		FB.API("/me/scores", HttpMethod.POST, result =>
		{
			tLog.Log(tLog.eType.Info, result.Error == null ? "Facebook: score reported" : "Facebook: score not reported: " + result.Error);
		}, form);
	}

	/// <summary>
	/// Facebook has no leaderboard of its own: the app's scores fill the game's leaderboard dialog.
	/// </summary>
	public override void ShowLeaderboard()
	{
		// On error only a log line is written and the dialog stays closed. On success the old
		// entries are cleared first, so the list holds only this answer.
		FB.API("/app/scores", HttpMethod.GET, result =>
		{
			if (result.Error != null)
			{
				tLog.Log(tLog.eType.Leaderboard, "Facebook scores failed: " + result.Error);
				return;
			}
			SimpleJSON.JSONNode data = SimpleJSON.JSON.Parse(result.RawResult)["data"];
			tLeaderboardManager.Get().ClearEntries();
			for (int i = 0; i < data.Count; ++i)
			{
				tLeaderboardEntry entry = new tLeaderboardEntry();
				// For an item {user:{id:"1",name:"A"},score:50}, the entry gets id "1", name "A"
				// and score 50. The order is then set by SortList.
				entry.m_id = data[i]["user"]["id"];
				entry.m_name = data[i]["user"]["name"];
				entry.m_score = data[i]["score"].AsInt;
				tLeaderboardManager.Get().AddEntry(entry);
			}
			tLeaderboardManager.Get().SortList();
			tLeaderboardDialog.Get().Open();
		});
	}

	public override void UnlockAchievement(string achievementID)
	{
		// Only logs; unlocking is never passed to Facebook.
		tLog.Log(tLog.eType.Info, "Facebook has no achievements: " + achievementID);
	}

	/// <summary>
	/// Asks Facebook for the address of a user's picture; GetPicURL is null until it answers, then the
	/// address, or "NULL" when the user has none.
	/// </summary>
	public override void RequestProfilePicURL(string id)
	{
		// Each request resets m_picURL to null. If two requests are pending, whichever callback
		// runs last sets the value.
		m_picURL = null;
		FB.API("/" + id + "/picture?redirect=false", HttpMethod.GET, result =>
		{
			// With redirect=false, the Graph API answers with JSON whose data.url holds the
			// address. An error or an empty url is stored as "NULL".
			string url = result.Error == null ? (string)SimpleJSON.JSON.Parse(result.RawResult)["data"]["url"] : null;
			m_picURL = string.IsNullOrEmpty(url) ? "NULL" : url;
		});
	}

	public override string GetPicURL()
	{
		return m_picURL;
	}

	public void SharePack(tStoreItem storeItem)
	{
		// The link is m_shareURL plus the pack id, with the pack's title and description and no
		// photo. The post id or the error is only logged.
		FB.ShareLink(new System.Uri(m_shareURL + storeItem.GetPackID()), storeItem.GetTitle(), storeItem.GetDescription(), null, result =>
		{
			tLog.Log(tLog.eType.Info, result.Error == null ? "Facebook: shared " + result.PostId : "Facebook: share failed: " + result.Error);
		});
	}
}
