// Stands in for the Parse SDK's ParseUser; the Parse stand-in keeps its data in a local folder
// (StandIn.Settings.ParseDataPath). Users are rows of _User.json with a username field and a SHA-256
// hash of the password (passwordHash, hex), never the password itself.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseUser : ParseObject
	{
		internal const string UserClass = "_User";
		internal const string UsernameKey = "username";
		internal const string HashKey = "passwordHash";

		static ParseUser s_currentUser;
		string m_password;

		public ParseUser() : base(UserClass)
		{
		}

		/// <summary>The signed-up or logged-in user, or null.</summary>
		public static ParseUser CurrentUser
		{
			get { return Volatile.Read(ref s_currentUser); }
		}

		public string Username
		{
			set { this[UsernameKey] = value; }
		}

		/// <summary>Kept in memory only; its hash is stored by SignUpAsync and later saves.</summary>
		public string Password
		{
			set { Volatile.Write(ref m_password, value); }
		}

		/// <summary>Adds the user's row and makes it CurrentUser; faults when the username is taken or missing.</summary>
		public Task SignUpAsync()
		{
			Dictionary<string, JsonNode> snapshot = Snapshot();
			string username = ContainsKey(UsernameKey) ? this[UsernameKey] as string : null;
			string password = Volatile.Read(ref m_password);
			return Enqueue(() =>
			{
				if (string.IsNullOrEmpty(username))
				{
					throw new InvalidOperationException("A username is required to sign up");
				}
				if (string.IsNullOrEmpty(password))
				{
					throw new InvalidOperationException("A password is required to sign up");
				}
				if (ObjectId != null)
				{
					throw new InvalidOperationException("This user has already signed up");
				}
				Write(snapshot, true, rows =>
				{
					if (FindRow(rows, username) != null)
					{
						throw new InvalidOperationException("The username " + username + " is already taken");
					}
				});
				Volatile.Write(ref s_currentUser, this);
			});
		}

		/// <summary>The stored user with that username and password, made CurrentUser; faults otherwise.</summary>
		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			return Task.Run(() =>
			{
				JsonObject row = FindRow(ParseStore.Read(UserClass), username);
				if (row == null || password == null || ParseStore.ReadString(row, HashKey) != Hash(password))
				{
					throw new InvalidOperationException("Invalid username or password");
				}
				ParseUser user = (ParseUser)FromRow(UserClass, row);
				Volatile.Write(ref s_currentUser, user);
				return user;
			});
		}

		/// <summary>Forgets CurrentUser, as an app restart without a saved session would.</summary>
		internal static void ResetStandIn()
		{
			Volatile.Write(ref s_currentUser, null);
		}

		internal override bool IsHiddenKey(string key)
		{
			return key == HashKey;
		}

		/// <summary>A user gets its row by signing up, not by SaveAsync.</summary>
		internal override bool SaveMayInsert
		{
			get { return false; }
		}

		internal override void AddHiddenFields(Dictionary<string, JsonNode> snapshot)
		{
			string password = Volatile.Read(ref m_password);
			if (password != null)
			{
				snapshot[HashKey] = Hash(password);
			}
		}

		static JsonObject FindRow(List<JsonObject> rows, string username)
		{
			if (username == null)
			{
				return null;
			}
			foreach (JsonObject row in rows)
			{
				if (ParseStore.ReadString(row, UsernameKey) == username)
				{
					return row;
				}
			}
			return null;
		}

		static string Hash(string password)
		{
			return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
		}
	}
}
