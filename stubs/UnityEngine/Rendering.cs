// Stand-in for Unity's rendering, text, camera, animation and sound components: they keep the state the
// game sets (materials, colours, textures, texts, triggers, playing sounds) and draw or play nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

		public Texture mainTexture;

		/// <summary>A material named as the host gives it.</summary>
		public Material(string name)
		{
			this.name = name;
		}

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			foreach (KeyValuePair<string, Color> pair in source.m_colors)
			{
				m_colors[pair.Key] = pair.Value;
			}
		}

		public void SetColor(string propertyName, Color color)
		{
			m_colors[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			return m_colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;

		Material m_sharedMaterial;
		[NonSerialized] Material m_material;

		public Material sharedMaterial
		{
			get { return m_sharedMaterial; }
			set
			{
				m_sharedMaterial = value;
				m_material = null;
			}
		}

		/// <summary>This renderer's own copy of its material, made on first use, as in Unity.</summary>
		public Material material
		{
			get
			{
				if (m_material == null)
				{
					Material source = m_sharedMaterial ?? new Material("Default-Material");
					m_material = new Material(source);
					m_material.name = source.name + " (Instance)";
					m_sharedMaterial = m_material;
				}
				return m_material;
			}
			set { sharedMaterial = value; }
		}

		/// <summary>World bounds: a text's extent from its characters, anything else a unit quad.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				TextMesh text = GetComponent<TextMesh>();
				Vector3 size = Vector3.one;
				if (text != null)
				{
					size = text.LocalSize();
				}
				return new Bounds(transform.position, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0.0f));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Texture : Object
	{
		protected int m_width;
		protected int m_height;

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	public enum TextureFormat
	{
		RGBA32 = 4
	}

	/// <summary>Keeps the image bytes it is given and reads the size from a PNG or JPEG header.</summary>
	public class Texture2D : Texture
	{
		byte[] m_data = new byte[0];

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (data == null || !ReadSize(data, out w, out h))
			{
				return false;
			}
			m_data = data;
			m_width = w;
			m_height = h;
			return true;
		}

		/// <summary>The image bytes last loaded.</summary>
		public byte[] GetRawTextureData()
		{
			return m_data;
		}

		internal static bool ReadSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF)
				{
					int marker = d[i + 1];
					int length = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (d[i + 5] << 8) | d[i + 6];
						width = (d[i + 7] << 8) | d[i + 8];
						return true;
					}
					i += 2 + length;
				}
			}
			return false;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		public TextAsset(string text)
		{
			m_bytes = System.Text.Encoding.UTF8.GetBytes(text);
		}

		internal TextAsset(byte[] bytes)
		{
			m_bytes = bytes;
		}

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(m_bytes); }
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public enum TextAlignment
	{
		Left,
		Center,
		Right
	}

	/// <summary>A text; each character is half a characterSize wide and each line one characterSize
	/// times lineSpacing high, before the transform's scale.</summary>
	public class TextMesh : Component
	{
		public string text = string.Empty;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public float lineSpacing = 1.0f;
		public float characterSize = 1.0f;
		public Color color = Color.white;

		internal Vector3 LocalSize()
		{
			string[] lines = (text ?? string.Empty).Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				longest = Math.Max(longest, line.Length);
			}
			return new Vector3(longest * 0.5f * characterSize, lines.Length * characterSize * lineSpacing, 0.0f);
		}
	}

	/// <summary>An orthographic camera looking along +z; screen (0,0) is its bottom left.</summary>
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5.0f;
		public int cullingMask = -1;

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
				{
					if (cam.enabled)
					{
						if (cam.gameObject.tag == "MainCamera")
						{
							return cam;
						}
						if (first == null)
						{
							first = cam;
						}
					}
				}
				return first;
			}
		}

		float HalfWidth
		{
			get { return orthographicSize * Screen.width / Screen.height; }
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			Vector3 p = transform.position;
			float x = p.x + (screen.x / Screen.width * 2.0f - 1.0f) * HalfWidth;
			float y = p.y + (screen.y / Screen.height * 2.0f - 1.0f) * orthographicSize;
			return new Vector3(x, y, p.z + screen.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 p = transform.position;
			float x = ((world.x - p.x) / HalfWidth + 1.0f) * 0.5f * Screen.width;
			float y = ((world.y - p.y) / orthographicSize + 1.0f) * 0.5f * Screen.height;
			return new Vector3(x, y, world.z - p.z);
		}

		public Ray ScreenPointToRay(Vector3 screen)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0.0f));
			return new Ray(origin, Vector3.forward);
		}
	}

	/// <summary>
	/// Records the state played and the triggers set; runs no animation. A state the scene gives a
	/// place (Place) moves the object there at once, where the state would leave it once played.
	/// </summary>
	public class Animator : Behaviour
	{
		[NonSerialized] string m_state;
		[NonSerialized] readonly List<string> m_triggers = new List<string>();
		[NonSerialized] readonly Dictionary<string, Vector3> m_places = new Dictionary<string, Vector3>();

		/// <summary>Host: the local position in which the state leaves the object.</summary>
		public void Place(string stateName, Vector3 localPosition)
		{
			m_places[stateName] = localPosition;
		}

		public void Play(string stateName)
		{
			m_state = stateName;
			Vector3 place;
			if (m_places.TryGetValue(stateName, out place))
			{
				transform.localPosition = place;
			}
		}

		public void SetTrigger(string name)
		{
			if (!m_triggers.Contains(name))
			{
				m_triggers.Add(name);
			}
			Play(name);
		}

		public void ResetTrigger(string name)
		{
			m_triggers.Remove(name);
		}

		/// <summary>The state last played or triggered.</summary>
		public string State
		{
			get { return m_state; }
		}
	}

	public class AudioClip : Object
	{
		float m_length;

		public float length
		{
			get { return m_length; }
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_length = (float)lengthSamples / frequency;
			return clip;
		}
	}

	/// <summary>Plays nothing: a sound counts as playing for its clip's length, or until stopped if it loops.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1.0f;
		public float pitch = 1.0f;
		public bool loop;

		[NonSerialized] bool m_playing;
		[NonSerialized] float m_startTime;

		public bool isPlaying
		{
			get
			{
				return m_playing && clip != null && (loop || Time.time - m_startTime < clip.length);
			}
		}

		public void Play()
		{
			m_playing = clip != null;
			m_startTime = Time.time;
		}

		public void Stop()
		{
			m_playing = false;
		}

		public void Pause()
		{
			m_playing = false;
		}
	}
}
