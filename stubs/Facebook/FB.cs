// Stand-in for the Facebook SDK calls that tFacebook makes: init, log-in (the settings' local player;
// an empty setting fails), log-out, a few Graph API paths (/me, /me/scores, /app/scores) and link
// sharing. Scores and shares are recorded; every answer comes on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result);

	public enum HttpMethod
	{
		GET,
		POST
	}

	public class AccessToken
	{
		public string UserId { get; internal set; }

		public static AccessToken CurrentAccessToken { get; internal set; }
	}

	public interface ILoginResult
	{
		AccessToken AccessToken { get; }
		string Error { get; }
	}

	public interface IGraphResult
	{
		string RawResult { get; }
		string Error { get; }
	}

	public interface IShareResult
	{
		string PostId { get; }
		string Error { get; }
	}

	class Result : ILoginResult, IGraphResult, IShareResult
	{
		public AccessToken AccessToken { get; set; }
		public string RawResult { get; set; }
		public string PostId { get; set; }
		public string Error { get; set; }
	}

	public static class FB
	{
		/// <summary>The stand-in's record: scores by user id, names by user id, and the links shared.</summary>
		public static readonly Dictionary<string, int> Scores = new Dictionary<string, int>();
		public static readonly Dictionary<string, string> Names = new Dictionary<string, string>();
		public static readonly List<string> Shared = new List<string>();

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete)
		{
			Engine.Later(() =>
			{
				IsInitialized = true;
				onInitComplete();
			});
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Engine.Later(() =>
			{
				Result result = new Result();
				string id = StandIn.Settings.SocialPlayerId;
				if (string.IsNullOrEmpty(id))
				{
					result.Error = "No Facebook user is signed in on this device";
				}
				else
				{
					AccessToken.CurrentAccessToken = new AccessToken { UserId = id };
					Names[id] = StandIn.Settings.SocialPlayerName;
					result.AccessToken = AccessToken.CurrentAccessToken;
				}
				callback(result);
			});
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>/me gives the user's id and name; /me/scores (POST, formData "score") keeps the user's
		/// score; /app/scores lists every score kept, highest first.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			Engine.Later(() =>
			{
				Result result = new Result();
				string me = IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : null;
				if (me == null)
				{
					result.Error = "Not logged in";
				}
				else if (query == "/me")
				{
					result.RawResult = "{\"id\": \"" + me + "\", \"name\": \"" + Names[me] + "\"}";
				}
				else if (query == "/me/scores" && method == HttpMethod.POST)
				{
					Scores[me] = int.Parse(formData["score"]);
					result.RawResult = "{\"success\": true}";
				}
				else if (query == "/app/scores")
				{
					List<string> entries = new List<string>();
					List<KeyValuePair<string, int>> scores = new List<KeyValuePair<string, int>>(Scores);
					scores.Sort((a, b) => b.Value.CompareTo(a.Value));
					foreach (KeyValuePair<string, int> s in scores)
					{
						string name;
						Names.TryGetValue(s.Key, out name);
						entries.Add("{\"user\": {\"id\": \"" + s.Key + "\", \"name\": \"" + name + "\"}, \"score\": " + s.Value + "}");
					}
					result.RawResult = "{\"data\": [" + string.Join(", ", entries) + "]}";
				}
				else
				{
					result.Error = "Unknown path " + query;
				}
				if (callback != null)
				{
					callback(result);
				}
			});
		}

		public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
		{
			Engine.Later(() =>
			{
				Result result = new Result();
				if (!IsLoggedIn)
				{
					result.Error = "Not logged in";
				}
				else
				{
					Shared.Add(contentTitle);
					result.PostId = AccessToken.CurrentAccessToken.UserId + "_" + Shared.Count;
				}
				if (callback != null)
				{
					callback(result);
				}
			});
		}

		internal static void ResetStandIn()
		{
			Scores.Clear();
			Names.Clear();
			Shared.Clear();
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
		}
	}
}
