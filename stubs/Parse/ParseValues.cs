// Stands in for the Parse SDK's value encoding; the Parse stand-in keeps its data in a local folder.
// Converts field values between C# and the stored JSON, and compares them for queries.
// In memory a field holds null, string, bool, long, double, DateTime (UTC), byte[], ParseFile,
// List<object> or Dictionary<string, object>. On disk bytes, files and dates are JSON objects:
// {"__type":"Bytes","base64":"..."}, {"__type":"File","name":"x.zip"}, {"__type":"Date","iso":"..."}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using ParseUtils;

namespace Parse
{
	internal static class ParseValues
	{
		/// <summary>The value a caller sets, in the form a field holds it.</summary>
		internal static object Normalize(object value)
		{
			switch (value)
			{
				case null:
				case string _:
				case bool _:
				case long _:
				case double _:
				case ParseFile _:
					return value;
				case int i: return (long)i;
				case short s: return (long)s;
				case byte b: return (long)b;
				case sbyte sb: return (long)sb;
				case ushort us: return (long)us;
				case uint ui: return (long)ui;
				case float f: return (double)f;
				case decimal d: return (double)d;
				case DateTime dt: return ParseDates.ToUtc(dt);
				case byte[] bytes: return (byte[])bytes.Clone();
			}
			throw new ArgumentException("The Parse stand-in cannot store a " + value.GetType().Name);
		}

		internal static JsonNode ToNode(object value)
		{
			switch (value)
			{
				case null: return null;
				case string s: return JsonValue.Create(s);
				case bool b: return JsonValue.Create(b);
				case long l: return JsonValue.Create(l);
				case double d: return JsonValue.Create(d);
				case DateTime dt:
					return new JsonObject { ["__type"] = "Date", ["iso"] = ParseDates.Format(dt) };
				case byte[] bytes:
					return new JsonObject { ["__type"] = "Bytes", ["base64"] = Convert.ToBase64String(bytes) };
				case ParseFile file:
					return new JsonObject { ["__type"] = "File", ["name"] = file.Name };
				case List<object> list:
					JsonArray array = new JsonArray();
					foreach (object item in list)
					{
						array.Add(ToNode(item));
					}
					return array;
				case Dictionary<string, object> map:
					JsonObject obj = new JsonObject();
					foreach (KeyValuePair<string, object> pair in map)
					{
						obj[pair.Key] = ToNode(pair.Value);
					}
					return obj;
			}
			return ToNode(Normalize(value));
		}

		internal static object FromNode(JsonNode node)
		{
			if (node == null)
			{
				return null;
			}
			if (node is JsonArray array)
			{
				List<object> list = new List<object>();
				foreach (JsonNode item in array)
				{
					list.Add(FromNode(item));
				}
				return list;
			}
			if (node is JsonObject obj)
			{
				switch (ParseStore.ReadString(obj, "__type"))
				{
					case "Bytes":
						return Convert.FromBase64String(ParseStore.ReadString(obj, "base64") ?? string.Empty);
					case "File":
						return new ParseFile(ParseStore.ReadString(obj, "name"));
					case "Date":
						DateTime time;
						if (ParseDates.TryParse(ParseStore.ReadString(obj, "iso"), out time))
						{
							return time;
						}
						break;
				}
				Dictionary<string, object> map = new Dictionary<string, object>();
				foreach (KeyValuePair<string, JsonNode> pair in obj)
				{
					map[pair.Key] = FromNode(pair.Value);
				}
				return map;
			}
			switch (node.GetValueKind())
			{
				case JsonValueKind.String: return node.GetValue<string>();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Number:
					string text = node.ToJsonString();
					long l;
					if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
					{
						return l;
					}
					return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			return null;
		}

		/// <summary>A stored row's value for key; createdAt and updatedAt read as dates. Missing is null.</summary>
		internal static object ReadRowValue(JsonObject row, string key, out bool present)
		{
			JsonNode node;
			present = row.TryGetPropertyValue(key, out node) && node != null;
			if (!present)
			{
				return null;
			}
			object value = FromNode(node);
			if ((key == "createdAt" || key == "updatedAt") && value is string text)
			{
				DateTime time;
				if (ParseDates.TryParse(text, out time))
				{
					return time;
				}
			}
			return value;
		}

		/// <summary>Get&lt;T&gt;: the value as T, numbers converting between numeric types when exact.</summary>
		internal static T ConvertTo<T>(object value, string key)
		{
			if (value is T same)
			{
				return same;
			}
			if (value == null && default(T) == null)
			{
				return default(T);
			}
			object number;
			if (TryNumber(value, typeof(T), out number))
			{
				return (T)number;
			}
			string held = value == null ? "null" : value.GetType().Name;
			throw new InvalidCastException("Field " + key + " holds " + held + ", not " + typeof(T).Name);
		}

		/// <summary>A long or double as the numeric type wanted (or its nullable), when it fits exactly.</summary>
		internal static bool TryNumber(object value, Type wanted, out object result)
		{
			result = null;
			Type type = Nullable.GetUnderlyingType(wanted) ?? wanted;
			double d;
			if (value is long l)
			{
				d = l;
			}
			else if (value is double dv)
			{
				d = dv;
			}
			else
			{
				return false;
			}
			try
			{
				if (type == typeof(double)) { result = d; return true; }
				if (type == typeof(float)) { result = (float)d; return true; }
				if (type == typeof(decimal)) { result = value is long lv ? (decimal)lv : (decimal)d; return true; }
				if (Math.Floor(d) != d)
				{
					return false;
				}
				if (type == typeof(long)) { result = value is long lv2 ? lv2 : checked((long)d); return true; }
				if (type == typeof(int)) { result = checked((int)d); return true; }
				if (type == typeof(short)) { result = checked((short)d); return true; }
				if (type == typeof(byte)) { result = checked((byte)d); return true; }
				if (type == typeof(uint)) { result = checked((uint)d); return true; }
			}
			catch (OverflowException)
			{
			}
			return false;
		}

		/// <summary>
		/// Compares a stored value with a query value: numbers as numbers, dates as dates (a stored
		/// string that reads as a date compares with a DateTime), strings ordinally. False when they
		/// cannot be compared.
		/// </summary>
		internal static bool TryCompare(object stored, object wanted, out int result)
		{
			result = 0;
			if (wanted is DateTime && stored is string text)
			{
				DateTime time;
				if (!ParseDates.TryParse(text, out time))
				{
					return false;
				}
				stored = time;
			}
			if (stored is long l1 && wanted is long l2)
			{
				result = l1.CompareTo(l2);
				return true;
			}
			if ((stored is long || stored is double) && (wanted is long || wanted is double))
			{
				result = Convert.ToDouble(stored, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(wanted, CultureInfo.InvariantCulture));
				return true;
			}
			if (stored is DateTime t1 && wanted is DateTime t2)
			{
				result = t1.CompareTo(t2);
				return true;
			}
			if (stored is string s1 && wanted is string s2)
			{
				result = string.CompareOrdinal(s1, s2);
				return true;
			}
			if (stored is bool b1 && wanted is bool b2)
			{
				result = b1.CompareTo(b2);
				return true;
			}
			return false;
		}

		internal static bool AreEqual(object stored, object wanted)
		{
			if (stored == null || wanted == null)
			{
				return stored == null && wanted == null;
			}
			int result;
			if (TryCompare(stored, wanted, out result))
			{
				return result == 0;
			}
			return ToNode(stored).ToJsonString() == ToNode(wanted).ToJsonString();
		}

		/// <summary>Sort order: missing, bools, numbers, dates, strings, then anything else by its JSON text.</summary>
		internal static int CompareForOrder(object a, object b)
		{
			int rankA = Rank(a);
			int rankB = Rank(b);
			if (rankA != rankB)
			{
				return rankA.CompareTo(rankB);
			}
			if (a == null)
			{
				return 0;
			}
			int result;
			if (TryCompare(a, b, out result))
			{
				return result;
			}
			return string.CompareOrdinal(ToNode(a).ToJsonString(), ToNode(b).ToJsonString());
		}

		static int Rank(object value)
		{
			switch (value)
			{
				case null: return 0;
				case bool _: return 1;
				case long _:
				case double _: return 2;
				case DateTime _: return 3;
				case string _: return 4;
			}
			return 5;
		}
	}
}
