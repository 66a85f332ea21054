// Stands in for the Parse SDK's ParseQuery; the Parse stand-in keeps its data in a local folder
// (StandIn.Settings.ParseDataPath). A query reads its class's file and filters, sorts and limits the
// stored rows. Each builder returns a new query; the one it was called on is unchanged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		enum Test
		{
			EqualTo,
			Exists,
			GreaterThan,
		}

		sealed class Condition
		{
			internal string Key;
			internal Test Test;
			internal object Value;
		}

		readonly string m_className;
		readonly List<Condition> m_conditions;
		readonly string m_orderKey;
		readonly int m_limit;
		readonly Func<T, T> m_selector;

		internal ParseQuery(string className)
		{
			ParseStore.CheckClassName(className);
			m_className = className;
			m_conditions = new List<Condition>();
			m_limit = -1;
		}

		ParseQuery(ParseQuery<T> from, Condition condition, string orderKey, int limit, Func<T, T> selector)
		{
			m_className = from.m_className;
			m_conditions = new List<Condition>(from.m_conditions);
			if (condition != null)
			{
				m_conditions.Add(condition);
			}
			m_orderKey = orderKey;
			m_limit = limit;
			m_selector = selector;
		}

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			return With(new Condition { Key = key, Test = Test.EqualTo, Value = ParseValues.Normalize(value) });
		}

		public ParseQuery<T> WhereExists(string key)
		{
			return With(new Condition { Key = key, Test = Test.Exists });
		}

		/// <summary>Numbers compare as numbers and dates as dates (also on createdAt and updatedAt).</summary>
		public ParseQuery<T> WhereGreaterThan(string key, object value)
		{
			return With(new Condition { Key = key, Test = Test.GreaterThan, Value = ParseValues.Normalize(value) });
		}

		/// <summary>Ascending by key, replacing any earlier order; rows without the key come first.</summary>
		public ParseQuery<T> OrderBy(string key)
		{
			return new ParseQuery<T>(this, null, key, m_limit, m_selector);
		}

		public ParseQuery<T> Limit(int count)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count");
			}
			return new ParseQuery<T>(this, null, m_orderKey, count, m_selector);
		}

		/// <summary>The select clause of a query expression; the selection is applied to each result.</summary>
		public ParseQuery<T> Select(Func<T, T> selector)
		{
			if (selector == null)
			{
				throw new ArgumentNullException("selector");
			}
			Func<T, T> earlier = m_selector;
			Func<T, T> combined = earlier == null ? selector : item => selector(earlier(item));
			return new ParseQuery<T>(this, null, m_orderKey, m_limit, combined);
		}

		public Task<IEnumerable<T>> FindAsync()
		{
			return Task.Run<IEnumerable<T>>(() =>
			{
				List<JsonObject> rows = ParseStore.Read(m_className).Where(Matches).ToList();
				if (m_orderKey != null)
				{
					bool present;
					rows = rows.OrderBy(row => ParseValues.ReadRowValue(row, m_orderKey, out present), Comparer<object>.Create(ParseValues.CompareForOrder)).ToList();
				}
				if (m_limit >= 0 && rows.Count > m_limit)
				{
					rows.RemoveRange(m_limit, rows.Count - m_limit);
				}
				List<T> results = new List<T>();
				foreach (JsonObject row in rows)
				{
					T item = (T)ParseObject.FromRow(m_className, row);
					results.Add(m_selector == null ? item : m_selector(item));
				}
				return results;
			});
		}

		ParseQuery<T> With(Condition condition)
		{
			if (string.IsNullOrEmpty(condition.Key))
			{
				throw new ArgumentException("A key is required");
			}
			return new ParseQuery<T>(this, condition, m_orderKey, m_limit, m_selector);
		}

		bool Matches(JsonObject row)
		{
			foreach (Condition condition in m_conditions)
			{
				bool present;
				object stored = ParseValues.ReadRowValue(row, condition.Key, out present);
				switch (condition.Test)
				{
					case Test.Exists:
						if (!present)
						{
							return false;
						}
						break;
					case Test.EqualTo:
						if (!ParseValues.AreEqual(stored, condition.Value))
						{
							return false;
						}
						break;
					case Test.GreaterThan:
						int result;
						if (!present || !ParseValues.TryCompare(stored, condition.Value, out result) || result <= 0)
						{
							return false;
						}
						break;
				}
			}
			return true;
		}
	}
}
