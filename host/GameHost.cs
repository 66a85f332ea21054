// The host: Unity's part for the game. It builds the scenes as code (Scenes.cs), loads the first one,
// runs frames at a fixed rate and turns typed commands into input, pause and GUI events.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

namespace Host
{
	public class GameHost
	{
		public const float FrameTime = 1.0f / 30.0f;

		/// <summary>One thing on screen: a text, a picture, or an object that can be tapped.</summary>
		public class Item
		{
			public int Number;
			public GameObject Object;
			public string Text;
			public bool Tappable;
			public string Materials = string.Empty;
			public string Pictures = string.Empty;
			public Vector3 ScreenPos;

			public override string ToString()
			{
				if (!Tappable)
				{
					return Text == null ? string.Format("{0,3} pic    {1} picture {2}", Number, Object.name, Pictures)
						: string.Format("{0,3} text   \"{1}\"{2}", Number, Text.Replace("\n", "\\n"), Materials.Length > 0 ? " material " + Materials : string.Empty);
				}
				string detail = string.Empty;
				if (Materials.Length > 0)
				{
					detail += " material " + Materials;
				}
				if (Pictures.Length > 0)
				{
					detail += " picture " + Pictures;
				}
				return string.Format("{0,3} tap    {1}{2}", Number, Object.name, detail);
			}
		}

		List<Item> m_shown = new List<Item>();

		/// <summary>Starts the game afresh: an empty world, the scenes registered, the first scene loaded.
		/// Random is seeded with randomSeed: the program gives the clock, tests a fixed seed.</summary>
		public GameHost(string firstScene = "Splash", int randomSeed = 1)
		{
			Engine.Reset(randomSeed);
			Scenes.Register();
			Engine.LoadFirstScene(firstScene);
		}

		public bool Quit
		{
			get { return Engine.QuitRequested; }
		}

		/// <summary>One frame; a millisecond of real time passes too, for the work done in the background.</summary>
		public void Frame()
		{
			Engine.RunFrame(FrameTime);
			System.Threading.Thread.Sleep(1);
		}

		public void Wait(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames && !Quit; i++)
			{
				Frame();
			}
		}

		/// <summary>What is on screen now, top to bottom: texts, pictures and tappable objects, numbered.</summary>
		public List<Item> Show()
		{
			List<Item> items = new List<Item>();
			Camera cam = Camera.main;
			if (cam != null)
			{
				List<BoxCollider> panels = new List<BoxCollider>();
				foreach (GameObject go in Engine.Objects)
				{
					BoxCollider box = go.GetComponent<BoxCollider>();
					if (go.activeInHierarchy && box != null && box.enabled && go.GetComponent<tButton>() == null)
					{
						panels.Add(box);
					}
				}
				foreach (GameObject go in Engine.Objects)
				{
					if (!go.activeInHierarchy)
					{
						continue;
					}
					Vector3 screen = cam.WorldToScreenPoint(go.transform.position);
					if (screen.x < 0 || screen.x > UnityEngine.Screen.width || screen.y < 0 || screen.y > UnityEngine.Screen.height)
					{
						continue;
					}
					if (Covered(panels, go))
					{
						continue;
					}
					TextMesh text = go.GetComponent<TextMesh>();
					Renderer r = go.GetComponent<Renderer>();
					if (text != null && !string.IsNullOrEmpty(text.text) && (r == null || r.enabled))
					{
						// A text drawn in another font than the plain one (the player's own leaderboard card) says so.
						string font = r != null && r.sharedMaterial != null ? Name(r.sharedMaterial) : "Font";
						items.Add(new Item { Object = go, Text = text.text, ScreenPos = screen, Materials = font == "Font" ? string.Empty : font });
					}
					BoxCollider box = go.GetComponent<BoxCollider>();
					if (box != null && box.enabled && go.GetComponent<tButton>() != null)
					{
						Item item = new Item { Object = go, Tappable = true, ScreenPos = screen };
						Describe(go, item, true);
						items.Add(item);
					}
					else if (text == null && r != null && r.enabled && r.sharedMaterial != null && !InButton(go))
					{
						// A picture drawn outside the buttons (a player's picture).
						string picture = Picture(r.sharedMaterial);
						if (picture != null)
						{
							items.Add(new Item { Object = go, Pictures = picture, ScreenPos = screen });
						}
					}
				}
			}
			items.Sort((a, b) =>
			{
				int rowA = (int)Math.Round(a.ScreenPos.y / 8.0f);
				int rowB = (int)Math.Round(b.ScreenPos.y / 8.0f);
				return rowA != rowB ? rowB.CompareTo(rowA) : a.ScreenPos.x.CompareTo(b.ScreenPos.x);
			});
			for (int i = 0; i < items.Count; i++)
			{
				items[i].Number = i + 1;
			}
			m_shown = items;
			return items;
		}

		static bool InButton(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				if (t.GetComponent<tButton>() != null)
				{
					return true;
				}
			}
			return false;
		}

		// Whether a dialog's panel (a collider that is not a button) lies nearer over the object.
		static bool Covered(List<BoxCollider> panels, GameObject go)
		{
			Vector3 p = go.transform.position;
			foreach (BoxCollider panel in panels)
			{
				Vector3 scale = panel.transform.lossyScale;
				Vector3 centre = panel.transform.position + Vector3.Scale(panel.center, scale);
				Vector3 half = Vector3.Scale(panel.size, scale) * 0.5f;
				if (panel.transform != go.transform.parent && centre.z < p.z - 0.3f &&
					Math.Abs(p.x - centre.x) <= Math.Abs(half.x) && Math.Abs(p.y - centre.y) <= Math.Abs(half.y))
				{
					return true;
				}
			}
			return false;
		}

		// The materials and pictures drawn by an object and its children that are not buttons themselves.
		static void Describe(GameObject go, Item item, bool root)
		{
			if (!go.activeInHierarchy || (!root && go.GetComponent<tButton>() != null))
			{
				return;
			}
			Renderer r = go.GetComponent<Renderer>();
			if (r != null && r.enabled && r.sharedMaterial != null && go.GetComponent<TextMesh>() == null)
			{
				Material m = r.sharedMaterial;
				item.Materials += (item.Materials.Length > 0 ? "," : string.Empty) + Name(m);
				string picture = Picture(m);
				if (picture != null)
				{
					item.Pictures += (item.Pictures.Length > 0 ? "," : string.Empty) + picture;
				}
			}
			for (int i = 0; i < go.transform.childCount; i++)
			{
				Describe(go.transform.GetChild(i).gameObject, item, false);
			}
		}

		static string Name(Material m)
		{
			return m.name.Replace(" (Instance)", string.Empty);
		}

		/// <summary>The hash of the image a material draws; null for none.</summary>
		static string Picture(Material m)
		{
			Texture2D tex = m.mainTexture as Texture2D;
			byte[] data = tex != null ? tex.GetRawTextureData() : null;
			return data != null && data.Length > 0 ? Hash(data) : null;
		}

		public static string Hash(byte[] data)
		{
			return Convert.ToHexString(SHA1.HashData(data)).Substring(0, 6).ToLowerInvariant();
		}

		Item Find(int number)
		{
			if (number < 1 || number > m_shown.Count || !m_shown[number - 1].Tappable)
			{
				throw new ArgumentException("No tappable object " + number + " in the last 'show'.");
			}
			return m_shown[number - 1];
		}

		/// <summary>A tap: the pointer goes down on the object for two frames, then up.</summary>
		public void Tap(int number)
		{
			Tap(Find(number).Object);
		}

		public void Tap(GameObject target)
		{
			Press(target, 2);
		}

		/// <summary>A long press: the pointer is held on the object for 1.2 seconds.</summary>
		public void Hold(int number)
		{
			Hold(Find(number).Object);
		}

		public void Hold(GameObject target)
		{
			Press(target, (int)(1.2f / FrameTime));
		}

		void Press(GameObject target, int frames)
		{
			Vector3 pos = PressPoint(target);
			for (int i = 0; i < frames; i++)
			{
				Input.SetPointer(true, pos);
				Frame();
			}
			Input.SetPointer(false, pos);
			Frame();
		}

		// Where the finger goes down on an object: its centre where the camera's ray meets the object's own
		// collider first, else the middle of a quarter of the collider, else a point near a corner, that
		// shows (a tile a layer up may reach over the centre of a free tile); covered all over, its centre.
		static Vector3 PressPoint(GameObject target)
		{
			Camera cam = Camera.main;
			Vector3 centre = cam.WorldToScreenPoint(target.transform.position);
			centre.z = 0;
			BoxCollider box = target.GetComponent<BoxCollider>();
			if (box == null)
			{
				return centre;
			}
			Vector3 half = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
			List<Vector3> points = new List<Vector3> { centre };
			foreach (float reach in new[] { 0.5f, 0.9f })
			{
				foreach (Vector2 corner in new[] { new Vector2(-1, 1), new Vector2(1, 1), new Vector2(-1, -1), new Vector2(1, -1) })
				{
					Vector3 point = cam.WorldToScreenPoint(target.transform.position + new Vector3(corner.x * half.x, corner.y * half.y, 0) * reach);
					point.z = 0;
					points.Add(point);
				}
			}
			foreach (Vector3 pos in points)
			{
				RaycastHit hit;
				if (Physics.Raycast(cam.ScreenPointToRay(pos), out hit, 1500.0f, cam.cullingMask) && hit.collider == box)
				{
					return pos;
				}
			}
			return centre;
		}

		// The commands that are not taps let a third of a second pass, for their effect to show.
		const float CommandTime = 0.33f;

		public void Back()
		{
			Input.PressKey(KeyCode.Escape);
			Wait(CommandTime);
		}

		public void Pause()
		{
			Engine.ApplicationPause(true);
			Wait(CommandTime);
		}

		public void Resume()
		{
			Engine.ApplicationPause(false);
			Wait(CommandTime);
		}

		/// <summary>The device's user taps the scheduled notification with this id.</summary>
		public void Notification(int id)
		{
			NativeNotification.Scheduled scheduled = NativeNotification.ScheduledNotifications.Find(n => n.id == id);
			if (scheduled == null)
			{
				throw new ArgumentException("No notification " + id + " is scheduled.");
			}
			NativeNotificationAgent.Tap(scheduled);
			Wait(CommandTime);
		}

		/// <summary>Clicks an immediate-mode GUI button by its label.</summary>
		public void Gui(string label)
		{
			Engine.ClickGui(label);
			Wait(CommandTime);
		}
	}
}
