// Stand-in for the SimpleJSON plug-in: a small, lenient JSON reader and node tree, written from the
// game's callers. It also reads the not-quite-JSON the game writes itself (see JSON.Parse).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	/// <summary>A parsed value: an object, an array or a plain value (string, number, true/false/null as text).</summary>
	public abstract class JSONNode
	{
		/// <summary>The entry under a key; null when missing or when this node is not an object.</summary>
		public virtual JSONNode this[string key]
		{
			get { return null; }
		}

		/// <summary>The entry at a position (objects count their entries in order); null when out of range.</summary>
		public virtual JSONNode this[int index]
		{
			get { return null; }
		}

		/// <summary>The number of entries of an object or array; 0 for a plain value.</summary>
		public virtual int Count
		{
			get { return 0; }
		}

		/// <summary>The text of a plain value; null for an object or array.</summary>
		public virtual string Value
		{
			get { return null; }
		}

		/// <summary>The value read as a whole number; 0 when it isn't one.</summary>
		public int AsInt
		{
			get
			{
				string text = Value;
				if (text == null)
				{
					return 0;
				}
				int i;
				if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
				{
					return i;
				}
				double d;
				if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d >= int.MinValue && d <= int.MaxValue)
				{
					return (int)d;
				}
				return 0;
			}
		}

		internal virtual void Add(string key, JSONNode item)
		{
		}

		/// <summary>The node's Value; null for a null node.</summary>
		public static implicit operator string(JSONNode node)
		{
			return node == null ? null : node.Value;
		}

		public override string ToString()
		{
			return Value ?? string.Empty;
		}
	}

	/// <summary>A plain value, kept as its text.</summary>
	public class JSONData : JSONNode
	{
		string m_value;

		public JSONData(string value)
		{
			m_value = value;
		}

		public override string Value
		{
			get { return m_value; }
		}
	}

	/// <summary>A list of nodes.</summary>
	public class JSONArray : JSONNode
	{
		List<JSONNode> m_items = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return (index >= 0 && index < m_items.Count) ? m_items[index] : null; }
		}

		public override int Count
		{
			get { return m_items.Count; }
		}

		// A key in front of an array item is ignored.
		internal override void Add(string key, JSONNode item)
		{
			m_items.Add(item);
		}
	}

	/// <summary>Keyed nodes, kept in the order they were read; a repeated key replaces the earlier entry.</summary>
	public class JSONObject : JSONNode
	{
		List<string> m_keys = new List<string>();
		Dictionary<string, JSONNode> m_items = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				if (key != null && m_items.TryGetValue(key, out node))
				{
					return node;
				}
				return null;
			}
		}

		public override JSONNode this[int index]
		{
			get { return (index >= 0 && index < m_keys.Count) ? m_items[m_keys[index]] : null; }
		}

		public override int Count
		{
			get { return m_keys.Count; }
		}

		// An entry without a key is kept under the empty key.
		internal override void Add(string key, JSONNode item)
		{
			if (key == null)
			{
				key = string.Empty;
			}
			if (!m_items.ContainsKey(key))
			{
				m_keys.Add(key);
			}
			m_items[key] = item;
		}
	}

	public static class JSON
	{
		/// <summary>
		/// Reads text into a node tree. It is lenient: a closing } or ] closes whatever is open, the
		/// end of the text closes everything still open, and "key": entries inside an array are
		/// items of it. The outermost container is returned; a lone value is returned as itself, and
		/// empty text gives null.
		/// </summary>
		public static JSONNode Parse(string text)
		{
			if (text == null)
			{
				return null;
			}

			Stack<JSONNode> open = new Stack<JSONNode>();
			JSONNode root = null;
			string key = null;
			StringBuilder token = new StringBuilder();
			bool haveToken = false;
			int i = 0;

			while (i < text.Length)
			{
				char c = text[i];
				switch (c)
				{
					case '{':
					case '[':
					{
						JSONNode container = (c == '{') ? (JSONNode)new JSONObject() : new JSONArray();
						if (open.Count > 0)
						{
							open.Peek().Add(key, container);
						}
						else if (root == null)
						{
							root = container;
						}
						else
						{
							// A second top-level container ends the input.
							return root;
						}
						open.Push(container);
						key = null;
						token.Clear();
						haveToken = false;
						i++;
						break;
					}
					case '}':
					case ']':
						AddToken(open, ref key, token, ref haveToken, ref root);
						key = null;
						if (open.Count > 0)
						{
							open.Pop();
							if (open.Count == 0)
							{
								return root;
							}
						}
						i++;
						break;
					case ',':
						AddToken(open, ref key, token, ref haveToken, ref root);
						key = null;
						i++;
						break;
					case ':':
						key = token.ToString();
						token.Clear();
						haveToken = false;
						i++;
						break;
					case '"':
						i = ReadString(text, i + 1, token);
						haveToken = true;
						break;
					default:
						if (!char.IsWhiteSpace(c))
						{
							token.Append(c);
							haveToken = true;
						}
						i++;
						break;
				}
			}

			AddToken(open, ref key, token, ref haveToken, ref root);
			return root;
		}

		// Turns the text read so far into a value of the open container (or the lone top-level value).
		static void AddToken(Stack<JSONNode> open, ref string key, StringBuilder token, ref bool haveToken, ref JSONNode root)
		{
			if (!haveToken)
			{
				return;
			}
			JSONData value = new JSONData(token.ToString());
			if (open.Count > 0)
			{
				open.Peek().Add(key, value);
			}
			else if (root == null)
			{
				root = value;
			}
			token.Clear();
			haveToken = false;
			key = null;
		}

		// Reads a quoted string starting just after its opening quote into token; returns the index
		// after the closing quote (or the end of the text when it is never closed).
		static int ReadString(string text, int i, StringBuilder token)
		{
			while (i < text.Length)
			{
				char c = text[i++];
				if (c == '"')
				{
					return i;
				}
				if (c != '\\' || i >= text.Length)
				{
					token.Append(c);
					continue;
				}
				char e = text[i++];
				switch (e)
				{
					case 'n': token.Append('\n'); break;
					case 't': token.Append('\t'); break;
					case 'r': token.Append('\r'); break;
					case 'b': token.Append('\b'); break;
					case 'f': token.Append('\f'); break;
					case 'u':
					{
						int code;
						if (i + 4 <= text.Length && int.TryParse(text.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
						{
							token.Append((char)code);
							i += 4;
						}
						else
						{
							token.Append('u');
						}
						break;
					}
					default:
						// \" \\ \/ and anything else stand for the character itself.
						token.Append(e);
						break;
				}
			}
			return i;
		}
	}
}
