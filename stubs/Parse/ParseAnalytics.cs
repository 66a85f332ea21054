// Stands in for the Parse SDK's ParseAnalytics; the Parse stand-in keeps its data in a local folder
// (StandIn.Settings.ParseDataPath). Each tracked event is a row of _Analytics.json with name,
// dimensions (an object of strings, left out when there are none) and time, so it can be read back.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ParseUtils;

namespace Parse
{
	public static class ParseAnalytics
	{
		internal const string AnalyticsClass = "_Analytics";
		internal const string AppOpenedName = "AppOpened";

		public static Task TrackAppOpenedAsync()
		{
			return Track(AppOpenedName, null);
		}

		public static Task TrackEventAsync(string name, IDictionary<string, string> dimensions)
		{
			JsonObject copy = null;
			if (dimensions != null)
			{
				copy = new JsonObject();
				foreach (KeyValuePair<string, string> pair in dimensions)
				{
					copy[pair.Key] = pair.Value;
				}
			}
			return Track(name, copy);
		}

		static Task Track(string name, JsonObject dimensions)
		{
			return Task.Run(() =>
			{
				if (string.IsNullOrEmpty(name))
				{
					throw new ArgumentException("An event name is required");
				}
				string now = ParseDates.Format(ParseDates.Now());
				ParseStore.Change(AnalyticsClass, rows =>
				{
					JsonObject row = new JsonObject
					{
						["objectId"] = ParseStore.NewObjectId(rows),
						["createdAt"] = now,
						["updatedAt"] = now,
						["name"] = name,
					};
					if (dimensions != null)
					{
						row["dimensions"] = dimensions;
					}
					row["time"] = now;
					rows.Add(row);
					return true;
				});
			});
		}
	}
}
