// Stands in for the Parse SDK's ParseObject; the Parse stand-in keeps its data in a local folder
// (StandIn.Settings.ParseDataPath), one JSON file of rows per class. A row holds objectId, createdAt,
// updatedAt and the object's fields.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using ParseUtils;

namespace Parse
{
	public class ParseObject
	{
		readonly object m_sync = new object();
		readonly Dictionary<string, object> m_fields = new Dictionary<string, object>(StringComparer.Ordinal);
		string m_objectId;
		DateTime? m_updatedAt;
		// Writes of one object run one after another, in the order they were asked for.
		Task m_lastWrite = Task.CompletedTask;

		public ParseObject(string className)
		{
			ParseStore.CheckClassName(className);
			ClassName = className;
		}

		internal string ClassName { get; }

		internal string ObjectId
		{
			get { lock (m_sync) { return m_objectId; } }
		}

		public DateTime? UpdatedAt
		{
			get { lock (m_sync) { return m_updatedAt; } }
		}

		public static ParseQuery<ParseObject> GetQuery(string className)
		{
			return new ParseQuery<ParseObject>(className);
		}

		/// <summary>Getting a missing key throws KeyNotFoundException.</summary>
		public object this[string key]
		{
			get
			{
				lock (m_sync)
				{
					object value;
					if (key == null || !m_fields.TryGetValue(key, out value))
					{
						throw new KeyNotFoundException("No field " + key + " in " + ClassName);
					}
					return value;
				}
			}
			set
			{
				if (string.IsNullOrEmpty(key) || IsSystemKey(key) || IsHiddenKey(key))
				{
					throw new ArgumentException("Cannot set field " + key);
				}
				object normal = ParseValues.Normalize(value);
				lock (m_sync)
				{
					m_fields[key] = normal;
				}
			}
		}

		public bool ContainsKey(string key)
		{
			lock (m_sync)
			{
				return key != null && m_fields.ContainsKey(key);
			}
		}

		public T Get<T>(string key)
		{
			return ParseValues.ConvertTo<T>(this[key], key);
		}

		/// <summary>
		/// Stores the fields as they are now: a new row with a new objectId the first time, then
		/// updates of that row (its other stored fields are kept).
		/// </summary>
		public Task SaveAsync()
		{
			Dictionary<string, JsonNode> snapshot = Snapshot();
			bool mayInsert = SaveMayInsert;
			return Enqueue(() => Write(snapshot, mayInsert, null));
		}

		/// <summary>Removes the object's row (nothing when it was never saved).</summary>
		public Task DeleteAsync()
		{
			return Enqueue(() =>
			{
				string id = ObjectId;
				if (id == null)
				{
					return;
				}
				ParseStore.Change(ClassName, rows =>
				{
					int index = ParseStore.IndexOf(rows, id);
					if (index < 0)
					{
						return false;
					}
					rows.RemoveAt(index);
					return true;
				});
			});
		}

		/// <summary>Fields stored in the row that the object does not show.</summary>
		internal virtual bool IsHiddenKey(string key)
		{
			return false;
		}

		/// <summary>Whether SaveAsync may add a row for an object that has none.</summary>
		internal virtual bool SaveMayInsert
		{
			get { return true; }
		}

		/// <summary>Adds stored fields that are not among the visible ones.</summary>
		internal virtual void AddHiddenFields(Dictionary<string, JsonNode> snapshot)
		{
		}

		internal Dictionary<string, JsonNode> Snapshot()
		{
			Dictionary<string, JsonNode> snapshot = new Dictionary<string, JsonNode>(StringComparer.Ordinal);
			lock (m_sync)
			{
				foreach (KeyValuePair<string, object> pair in m_fields)
				{
					snapshot[pair.Key] = ParseValues.ToNode(pair.Value);
				}
			}
			AddHiddenFields(snapshot);
			return snapshot;
		}

		internal Task Enqueue(Action work)
		{
			lock (m_sync)
			{
				Task next = m_lastWrite.ContinueWith(previous => work(), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
				m_lastWrite = next;
				return next;
			}
		}

		/// <summary>
		/// Inserts or updates the object's row with snapshot. check, when given, sees the rows first
		/// and may throw to refuse the write.
		/// </summary>
		internal void Write(Dictionary<string, JsonNode> snapshot, bool mayInsert, Action<List<JsonObject>> check)
		{
			string id = ObjectId;
			if (id == null && !mayInsert)
			{
				throw new InvalidOperationException("A " + ClassName + " object must be created before it is saved");
			}
			DateTime now = ParseDates.Now();
			ParseStore.Change(ClassName, rows =>
			{
				if (check != null)
				{
					check(rows);
				}
				int index = id == null ? -1 : ParseStore.IndexOf(rows, id);
				JsonObject row;
				if (index < 0)
				{
					if (id == null)
					{
						id = ParseStore.NewObjectId(rows);
					}
					row = new JsonObject
					{
						["objectId"] = id,
						["createdAt"] = ParseDates.Format(now),
						["updatedAt"] = ParseDates.Format(now),
					};
					rows.Add(row);
				}
				else
				{
					row = rows[index];
					row["updatedAt"] = ParseDates.Format(now);
				}
				foreach (KeyValuePair<string, JsonNode> pair in snapshot)
				{
					row[pair.Key] = pair.Value == null ? null : pair.Value.DeepClone();
				}
				return true;
			});
			lock (m_sync)
			{
				m_objectId = id;
				m_updatedAt = now;
			}
		}

		/// <summary>An object holding a stored row (a ParseUser for _User rows).</summary>
		internal static ParseObject FromRow(string className, JsonObject row)
		{
			ParseObject obj = className == ParseUser.UserClass ? new ParseUser() : new ParseObject(className);
			bool present;
			obj.m_objectId = ParseStore.ReadString(row, "objectId");
			obj.m_updatedAt = ParseValues.ReadRowValue(row, "updatedAt", out present) as DateTime?;
			foreach (KeyValuePair<string, JsonNode> pair in row)
			{
				if (!IsSystemKey(pair.Key) && !obj.IsHiddenKey(pair.Key))
				{
					obj.m_fields[pair.Key] = ParseValues.FromNode(pair.Value);
				}
			}
			return obj;
		}

		static bool IsSystemKey(string key)
		{
			return key == "objectId" || key == "createdAt" || key == "updatedAt";
		}
	}
}
