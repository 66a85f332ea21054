// Stands in for the Parse SDK's server side: the classes, config and files live in a local folder
// (StandIn.Settings.ParseDataPath, read at each operation). One JSON file per class holds an array of
// rows; config.json holds the config object. One lock serialises every read and write of the folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Parse
{
	internal static class ParseStore
	{
		internal const string ConfigFile = "config.json";

		static readonly object s_lock = new object();
		static readonly JsonSerializerOptions s_writeOptions = new JsonSerializerOptions { WriteIndented = true };
		const string IdChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

		internal static string Folder
		{
			get
			{
				string folder = StandIn.Settings.ParseDataPath;
				if (string.IsNullOrEmpty(folder))
				{
					throw new InvalidOperationException("The Parse server cannot be reached (no PARSE_DATA_DIR is set)");
				}
				return Path.GetFullPath(folder);
			}
		}

		/// <summary>Class names become file names, so only letters, digits and '_' are allowed.</summary>
		internal static void CheckClassName(string className)
		{
			if (string.IsNullOrEmpty(className))
			{
				throw new ArgumentException("A class name is required");
			}
			foreach (char c in className)
			{
				if (!(c == '_' || (c < 128 && char.IsLetterOrDigit(c))))
				{
					throw new ArgumentException("Invalid class name: " + className);
				}
			}
		}

		/// <summary>The class's rows as they are now (no rows when the folder or file is missing).</summary>
		internal static List<JsonObject> Read(string className)
		{
			lock (s_lock)
			{
				return ReadRows(ClassPath(className));
			}
		}

		/// <summary>
		/// Reads the class's rows, lets change edit them and writes them back when it returns true, all
		/// under the lock. An exception from change leaves the file as it was.
		/// </summary>
		internal static void Change(string className, Func<List<JsonObject>, bool> change)
		{
			lock (s_lock)
			{
				string path = ClassPath(className);
				List<JsonObject> rows = ReadRows(path);
				if (change(rows))
				{
					WriteRows(path, rows);
				}
			}
		}

		/// <summary>The config object (empty when config.json is missing).</summary>
		internal static JsonObject ReadConfig()
		{
			lock (s_lock)
			{
				string path = Path.Combine(Folder, ConfigFile);
				if (!File.Exists(path))
				{
					return new JsonObject();
				}
				string text = File.ReadAllText(path);
				if (string.IsNullOrWhiteSpace(text))
				{
					return new JsonObject();
				}
				return JsonSerializer.Deserialize<JsonObject>(text) ?? new JsonObject();
			}
		}

		internal static int IndexOf(List<JsonObject> rows, string objectId)
		{
			for (int i = 0; i < rows.Count; i++)
			{
				if (objectId == ReadString(rows[i], "objectId"))
				{
					return i;
				}
			}
			return -1;
		}

		internal static string ReadString(JsonObject row, string key)
		{
			JsonNode node;
			if (row.TryGetPropertyValue(key, out node) && node is JsonValue && node.GetValueKind() == JsonValueKind.String)
			{
				return node.GetValue<string>();
			}
			return null;
		}

		/// <summary>A new ten character id not used by any of rows.</summary>
		internal static string NewObjectId(List<JsonObject> rows)
		{
			while (true)
			{
				string id = RandomNumberGenerator.GetString(IdChars, 10);
				if (IndexOf(rows, id) < 0)
				{
					return id;
				}
			}
		}

		static string ClassPath(string className)
		{
			CheckClassName(className);
			return Path.Combine(Folder, className + ".json");
		}

		static List<JsonObject> ReadRows(string path)
		{
			List<JsonObject> rows = new List<JsonObject>();
			if (!File.Exists(path))
			{
				return rows;
			}
			string text = File.ReadAllText(path);
			if (string.IsNullOrWhiteSpace(text))
			{
				return rows;
			}
			List<JsonObject> stored = JsonSerializer.Deserialize<List<JsonObject>>(text);
			if (stored != null)
			{
				foreach (JsonObject row in stored)
				{
					if (row != null)
					{
						rows.Add(row);
					}
				}
			}
			return rows;
		}

		/// <summary>Writes a temporary file and moves it over the old one, so a reader never sees half a file.</summary>
		static void WriteRows(string path, List<JsonObject> rows)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			string temp = path + ".tmp";
			File.WriteAllText(temp, JsonSerializer.Serialize(rows, s_writeOptions));
			File.Move(temp, path, true);
		}
	}
}
