// Stands in for the Parse SDK's ParseConfig; the Parse stand-in keeps its data in a local folder
// (StandIn.Settings.ParseDataPath). The config is the JSON object in config.json (empty when the file
// is missing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseConfig
	{
		readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.Ordinal);

		ParseConfig(JsonObject values)
		{
			foreach (KeyValuePair<string, JsonNode> pair in values)
			{
				m_values[pair.Key] = ParseValues.FromNode(pair.Value);
			}
		}

		public static Task<ParseConfig> GetAsync()
		{
			return Task.Run(() => new ParseConfig(ParseStore.ReadConfig()));
		}

		/// <summary>
		/// False when the key is missing, null or will not convert. Strings, numbers and bools convert
		/// between each other where the meaning is clear: "12" is an int, "1"/"true"/"yes"/"on" (and
		/// "0"/"false"/"no"/"off") a bool, a non-zero number true, a number or bool a string.
		/// </summary>
		public bool TryGetValue<T>(string key, out T value)
		{
			value = default(T);
			object stored;
			if (key == null || !m_values.TryGetValue(key, out stored) || stored == null)
			{
				return false;
			}
			object converted;
			if (!TryConvert(stored, typeof(T), out converted))
			{
				return false;
			}
			value = (T)converted;
			return true;
		}

		static bool TryConvert(object stored, Type wanted, out object result)
		{
			result = null;
			Type type = Nullable.GetUnderlyingType(wanted) ?? wanted;
			if (type.IsInstanceOfType(stored))
			{
				result = stored;
				return true;
			}
			if (type == typeof(string))
			{
				switch (stored)
				{
					case long l: result = l.ToString(CultureInfo.InvariantCulture); return true;
					case double d: result = d.ToString("R", CultureInfo.InvariantCulture); return true;
					case bool b: result = b ? "true" : "false"; return true;
				}
				return false;
			}
			if (type == typeof(bool))
			{
				switch (stored)
				{
					case long l: result = l != 0; return true;
					case double d: result = d != 0; return true;
					case string s:
						switch (s.Trim().ToLowerInvariant())
						{
							case "1": case "true": case "yes": case "on": result = true; return true;
							case "0": case "false": case "no": case "off": result = false; return true;
						}
						return false;
				}
				return false;
			}
			if (stored is bool flag)
			{
				stored = flag ? 1L : 0L;
			}
			else if (stored is string text)
			{
				long l;
				double d;
				if (long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
				{
					stored = l;
				}
				else if (double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				{
					stored = d;
				}
				else
				{
					return false;
				}
			}
			return ParseValues.TryNumber(stored, type, out result);
		}
	}
}
