// Stand-in for Unity's application, device, input, time, log, resource and immediate-mode GUI
// services: the device values come from StandIn.Settings, input and GUI clicks from the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11
	}

	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Norwegian = 27,
		Spanish = 34,
		Swedish = 35,
		Unknown = 42
	}

	public static class Application
	{
		/// <summary>The game is built for Android.</summary>
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static string persistentDataPath
		{
			get
			{
				string path = StandIn.Settings.PersistentDataPath;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage lang;
				return Enum.TryParse(StandIn.Settings.DeviceLanguage, true, out lang) ? lang : SystemLanguage.Unknown;
			}
		}

		/// <summary>Loads the scene at the end of the frame, first destroying what is not kept across loads.</summary>
		public static void LoadLevel(string name)
		{
			Engine.RequestLoad(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.RequestLoad(name, true);
		}

		public static void Quit()
		{
			Engine.QuitRequested = true;
		}
	}

	/// <summary>A portrait phone screen.</summary>
	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
		public static float dpi { get { return 326.0f; } }
		public static int sleepTimeout { get; set; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return StandIn.Settings.DeviceId; }
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		N = 110
	}

	public struct Touch
	{
		public Vector2 position;
	}

	/// <summary>The pointer (mouse button 0 or one touch) and keys, as the host sets them.</summary>
	public static class Input
	{
		static bool s_pointerDown;
		static Vector3 s_pointer;
		static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_keysHeld = new HashSet<KeyCode>();

		public static bool GetMouseButton(int button)
		{
			return button == 0 && s_pointerDown;
		}

		public static Vector3 mousePosition
		{
			get { return s_pointer; }
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_keysDown.Contains(key);
		}

		public static bool GetKey(KeyCode key)
		{
			return s_keysHeld.Contains(key);
		}

		public static int touchCount
		{
			get { return s_pointerDown ? 1 : 0; }
		}

		public static Touch[] touches
		{
			get
			{
				if (!s_pointerDown)
				{
					return new Touch[0];
				}
				Touch t = new Touch();
				t.position = s_pointer;
				return new Touch[] { t };
			}
		}

		/// <summary>Host: the pointer's position and whether it is pressed, from the next frame on.</summary>
		public static void SetPointer(bool down, Vector3 position)
		{
			s_pointerDown = down;
			s_pointer = position;
		}

		/// <summary>Host: a key goes down in the next frame and up after it.</summary>
		public static void PressKey(KeyCode key)
		{
			s_keysDown.Add(key);
			s_keysHeld.Add(key);
		}

		/// <summary>Host: a key is held down (or let go) from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool held)
		{
			if (held)
			{
				s_keysHeld.Add(key);
			}
			else
			{
				s_keysHeld.Remove(key);
			}
		}

		internal static void EndFrame()
		{
			foreach (KeyCode key in s_keysDown)
			{
				s_keysHeld.Remove(key);
			}
			s_keysDown.Clear();
		}

		internal static void Reset()
		{
			s_pointerDown = false;
			s_pointer = Vector3.zero;
			s_keysDown.Clear();
			s_keysHeld.Clear();
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild
		{
			get { return true; }
		}

		public static void Log(object message)
		{
			Engine.WriteLog(message == null ? "Null" : message.ToString());
		}

		public static void LogError(object message)
		{
			Engine.WriteLog("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Engine.WriteLog("Exception: " + exception);
		}
	}

	/// <summary>Loads what src/Resources holds, as copied beside the build: a .png or .jpg gives a
	/// Texture2D, anything else a TextAsset.</summary>
	public static class Resources
	{
		public static Object Load(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string[] files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(full))
				{
					continue;
				}
				byte[] bytes = File.ReadAllBytes(file);
				Object asset;
				string ext = Path.GetExtension(file).ToLowerInvariant();
				if (ext == ".png" || ext == ".jpg")
				{
					Texture2D tex = new Texture2D(2, 2);
					tex.LoadImage(bytes);
					asset = tex;
				}
				else
				{
					asset = new TextAsset(bytes);
				}
				asset.name = Path.GetFileNameWithoutExtension(file);
				return asset;
			}
			return null;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}
	}

	/// <summary>Immediate-mode buttons: each call records its label, and answers true in the OnGUI pass
	/// after the host clicked that label.</summary>
	public static class GUI
	{
		public static bool Button(Rect position, string text)
		{
			Engine.GuiDrawn(text);
			return Engine.GuiClicked(text);
		}
	}
}
