// Stand-in for the Facebook SDK calls that tFacebook makes: init, log-in (the settings' local player;
// an empty setting fails), log-out, a few Graph API paths (/me, /me/scores, /app/scores,
// /{id}/picture) and link sharing. Scores and shares are recorded; every answer comes on a later frame.
// The app's users (id, name, score, picture) are kept in FACEBOOK_DATA_DIR/users.json when that
// setting names a folder, so scores last across starts and other players can be given; else in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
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
		/// <summary>The stand-in's record: scores, names and picture addresses by user id, and the links shared.</summary>
		public static readonly Dictionary<string, int> Scores = new Dictionary<string, int>();
		public static readonly Dictionary<string, string> Names = new Dictionary<string, string>();
		public static readonly Dictionary<string, string> Pictures = new Dictionary<string, string>();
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
					Pictures.Remove(id);
					if (StandIn.Settings.PlayerPictureAddress != null)
					{
						Pictures[id] = StandIn.Settings.PlayerPictureAddress;
					}
					Save();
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
		/// score; /app/scores lists every score kept, highest first; /{id}/picture (or /me/picture) gives
		/// the address of the user's picture as data.url, none with data.is_silhouette.</summary>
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
					Save();
					result.RawResult = "{\"success\": true}";
				}
				else if (query.Split('?')[0].EndsWith("/picture"))
				{
					string user = query.Split('/')[1];
					user = user == "me" ? me : user;
					string picture;
					if (!Names.ContainsKey(user))
					{
						result.Error = "Unknown user " + user;
					}
					else if (Pictures.TryGetValue(user, out picture))
					{
						string url = StandIn.Settings.PictureAddress(picture, StandIn.Settings.FacebookDataPath ?? Directory.GetCurrentDirectory());
						result.RawResult = new JsonObject { ["data"] = new JsonObject { ["url"] = url, ["is_silhouette"] = false } }.ToJsonString();
					}
					else
					{
						result.RawResult = "{\"data\": {\"is_silhouette\": true}}";
					}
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
			Pictures.Clear();
			Shared.Clear();
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
			Load();
		}

		static string UsersFile
		{
			get { return StandIn.Settings.FacebookDataPath == null ? null : Path.Combine(StandIn.Settings.FacebookDataPath, "users.json"); }
		}

		// users.json: an array of the app's users, {"id", "name", "score" (once one is posted), "picture"
		// (a PNG file in the folder or an address)}.
		static void Load()
		{
			if (UsersFile == null || !File.Exists(UsersFile))
			{
				return;
			}
			foreach (JsonNode user in JsonNode.Parse(File.ReadAllText(UsersFile)).AsArray())
			{
				string id = (string)user["id"];
				Names[id] = (string)user["name"];
				if (user["score"] != null)
				{
					Scores[id] = (int)user["score"];
				}
				if (user["picture"] != null)
				{
					Pictures[id] = (string)user["picture"];
				}
			}
		}

		static void Save()
		{
			if (UsersFile == null)
			{
				return;
			}
			JsonArray users = new JsonArray();
			foreach (KeyValuePair<string, string> name in Names)
			{
				JsonObject user = new JsonObject { ["id"] = name.Key, ["name"] = name.Value };
				if (Scores.ContainsKey(name.Key))
				{
					user["score"] = Scores[name.Key];
				}
				if (Pictures.ContainsKey(name.Key))
				{
					user["picture"] = Pictures[name.Key];
				}
				users.Add(user);
			}
			Directory.CreateDirectory(StandIn.Settings.FacebookDataPath);
			File.WriteAllText(UsersFile, users.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
