// Stand-in for PreviewLabs.PlayerPrefs: a key/value store of ints and strings kept in a file under
// StandIn.Settings.PersistentDataPath, read on first use and written only by Flush().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		// The file holds one entry a line: "i" or "s", a tab, the key, a tab, the value, with
		// backslash, tab, newline and carriage return escaped as \\ \t \n \r.
		const string FileName = "PlayerPrefs.txt";

		static readonly object s_lock = new object();
		static Dictionary<string, object> s_values;

		public static bool HasKey(string key)
		{
			lock (s_lock)
			{
				return Values().ContainsKey(key);
			}
		}

		public static void SetInt(string key, int value)
		{
			lock (s_lock)
			{
				Values()[key] = value;
			}
		}

		/// <summary>The int under key; 0 when missing or not an int.</summary>
		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		/// <summary>The int under key; defaultValue when missing or not an int.</summary>
		public static int GetInt(string key, int defaultValue)
		{
			lock (s_lock)
			{
				object value;
				if (Values().TryGetValue(key, out value) && value is int)
				{
					return (int)value;
				}
				return defaultValue;
			}
		}

		/// <summary>Stores a string; null is stored as the empty string.</summary>
		public static void SetString(string key, string value)
		{
			lock (s_lock)
			{
				Values()[key] = value ?? string.Empty;
			}
		}

		/// <summary>The string under key; defaultValue when missing or not a string.</summary>
		public static string GetString(string key, string defaultValue)
		{
			lock (s_lock)
			{
				object value;
				if (Values().TryGetValue(key, out value) && value is string)
				{
					return (string)value;
				}
				return defaultValue;
			}
		}

		/// <summary>Writes every entry to the file, creating the folder when missing.</summary>
		public static void Flush()
		{
			lock (s_lock)
			{
				Dictionary<string, object> values = Values();
				StringBuilder text = new StringBuilder();
				foreach (KeyValuePair<string, object> entry in values)
				{
					if (entry.Value is int)
					{
						text.Append("i\t").Append(Escape(entry.Key)).Append('\t');
						text.Append(((int)entry.Value).ToString(CultureInfo.InvariantCulture)).Append('\n');
					}
					else
					{
						text.Append("s\t").Append(Escape(entry.Key)).Append('\t');
						text.Append(Escape((string)entry.Value)).Append('\n');
					}
				}

				string path = FilePath();
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				string temp = path + ".tmp";
				File.WriteAllText(temp, text.ToString(), Encoding.UTF8);
				File.Move(temp, path, true);
			}
		}

		/// <summary>Drops what is in memory, so the next use reads the file again (as after a restart).</summary>
		internal static void ResetStandIn()
		{
			lock (s_lock)
			{
				s_values = null;
			}
		}

		static string FilePath()
		{
			return Path.Combine(StandIn.Settings.PersistentDataPath, FileName);
		}

		// The entries, read from the file on first use. Lines that don't parse are skipped.
		static Dictionary<string, object> Values()
		{
			if (s_values != null)
			{
				return s_values;
			}
			s_values = new Dictionary<string, object>();
			string path = FilePath();
			if (!File.Exists(path))
			{
				return s_values;
			}
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				string key = Unescape(parts[1]);
				if (parts[0] == "i")
				{
					int i;
					if (int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
					{
						s_values[key] = i;
					}
				}
				else if (parts[0] == "s")
				{
					s_values[key] = Unescape(parts[2]);
				}
			}
			return s_values;
		}

		static string Escape(string text)
		{
			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '\t': sb.Append("\\t"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		static string Unescape(string text)
		{
			StringBuilder sb = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c != '\\' || i + 1 >= text.Length)
				{
					sb.Append(c);
					continue;
				}
				char e = text[++i];
				switch (e)
				{
					case 't': sb.Append('\t'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					default: sb.Append(e); break;
				}
			}
			return sb.ToString();
		}
	}
}
