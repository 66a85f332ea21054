// Stand-in for the Unity engine's player loop, run by the host (host/): scenes registered as code and
// loaded by name at the end of a frame, frames with a fixed delta, MonoBehaviour messages found by
// reflection, Instantiate, Destroy, coroutines, and the input, GUI and pause events the host feeds in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly List<GameObject> s_built = new List<GameObject>();
		static readonly List<Object> s_destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<string, bool>> s_loads = new List<KeyValuePair<string, bool>>();
		static readonly List<Coroutine> s_routines = new List<Coroutine>();
		static readonly List<Action> s_later = new List<Action>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		static readonly List<string> s_guiDrawn = new List<string>();
		static readonly List<string> s_log = new List<string>();
		static readonly object s_lock = new object();

		static bool s_building;
		static bool s_prefabMode;
		static string s_guiClick;
		static string s_loadedLevel;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Where the game's log goes besides the Log list (Console by default; null for none).</summary>
		public static System.IO.TextWriter LogWriter = Console.Out;

		/// <summary>The scene last loaded by name.</summary>
		public static string LoadedLevel
		{
			get { return s_loadedLevel; }
		}

		public static IList<string> Log
		{
			get { lock (s_lock) { return s_log.ToArray(); } }
		}

		/// <summary>The labels the last OnGUI pass drew as buttons.</summary>
		public static IList<string> GuiButtons
		{
			get { return s_guiDrawn.ToArray(); }
		}

		/// <summary>The live objects in creation order.</summary>
		public static IList<GameObject> Objects
		{
			get { return s_objects.ToArray(); }
		}

		#region HOST
		public static void RegisterScene(string name, Action build)
		{
			s_scenes[name] = build;
		}

		/// <summary>Builds a prefab: the objects the builder makes stay out of the world until instantiated.</summary>
		public static T Prefab<T>(Func<T> build)
		{
			bool was = s_prefabMode;
			s_prefabMode = true;
			try
			{
				return build();
			}
			finally
			{
				s_prefabMode = was;
			}
		}

		/// <summary>Loads a scene at once, as the player does with the first scene.</summary>
		public static void LoadFirstScene(string name)
		{
			s_loads.Add(new KeyValuePair<string, bool>(name, false));
			ProcessLoads();
		}

		/// <summary>Runs one frame: Start and Update, coroutines, OnGUI, then the end-of-frame work.</summary>
		public static void RunFrame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;

			Action[] later;
			lock (s_lock)
			{
				later = s_later.ToArray();
				s_later.Clear();
			}
			foreach (Action a in later)
			{
				Guard(a);
			}

			// This stub sends only Start, Update, coroutine steps and OnGUI each frame; it never
			// sends FixedUpdate or LateUpdate. Unity calls LateUpdate after every Update pass and
			// FixedUpdate on its fixed timestep.
			List<MonoBehaviour> live = LiveBehaviours();
			foreach (MonoBehaviour mb in live)
			{
				if (mb.m_live && !mb.m_destroyed && !mb.m_started)
				{
					mb.m_started = true;
					Call(mb, "Start", null);
				}
			}
			foreach (MonoBehaviour mb in live)
			{
				if (mb.m_live && !mb.m_destroyed && mb.m_started)
				{
					Call(mb, "Update", null);
				}
			}

			StepRoutines();

			s_guiDrawn.Clear();
			// OnGUI runs once per frame in this stub, and at most one click is delivered per
			// frame. Unity calls OnGUI several times a frame, once for each GUI event such as
			// layout, repaint and input.
			foreach (MonoBehaviour mb in live)
			{
				if (mb.m_live && !mb.m_destroyed)
				{
					Call(mb, "OnGUI", null);
				}
			}
			s_guiClick = null;

			FlushDestroys();
			ProcessLoads();
			Input.EndFrame();
		}

		/// <summary>The host's pause and resume: OnApplicationPause to every live behaviour.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.m_live)
				{
					Call(mb, "OnApplicationPause", paused);
				}
			}
		}

		/// <summary>The next OnGUI pass reports a click on the button with this label.</summary>
		public static void ClickGui(string label)
		{
			s_guiClick = label;
		}

		/// <summary>Empties the world and every stand-in's state, as a new start of the app.</summary>
		public static void Reset(int randomSeed)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				MarkDestroyed(go);
			}
			s_objects.Clear();
			s_scenes.Clear();
			s_built.Clear();
			s_destroyQueue.Clear();
			s_loads.Clear();
			s_routines.Clear();
			lock (s_lock)
			{
				s_later.Clear();
				s_log.Clear();
			}
			s_guiDrawn.Clear();
			s_guiClick = null;
			s_loadedLevel = null;
			s_building = false;
			s_prefabMode = false;
			QuitRequested = false;
			Time.time = 0.0f;
			Time.deltaTime = 0.0f;
			Random.s_random = new System.Random(randomSeed);
			Input.Reset();
			Social.Active = null;
			StandIn.Settings.ResetStandIns();
		}
		#endregion

		#region STAND-IN SERVICES
		/// <summary>Runs an action on the main thread at the start of the next frame (plug-in answers).</summary>
		internal static void Later(Action action)
		{
			lock (s_lock)
			{
				s_later.Add(action);
			}
		}

		internal static void WriteLog(string line)
		{
			lock (s_lock)
			{
				s_log.Add(line);
				if (LogWriter != null)
				{
					LogWriter.WriteLine(line);
				}
			}
		}

		internal static void GuiDrawn(string label)
		{
			s_guiDrawn.Add(label);
		}

		internal static bool GuiClicked(string label)
		{
			return s_guiClick != null && s_guiClick == label;
		}
		#endregion

		#region OBJECTS
		internal static void Register(GameObject go)
		{
			if (s_prefabMode)
			{
				return;
			}
			go.m_inWorld = true;
			s_objects.Add(go);
			if (s_building)
			{
				s_built.Add(go);
			}
		}

		internal static void AttachComponent(GameObject go, Component component)
		{
			component.m_gameObject = go;
			go.m_components.Add(component);
			MonoBehaviour mb = component as MonoBehaviour;
			if (mb != null && go.m_inWorld && !s_building && go.activeInHierarchy)
			{
				Wake(mb);
			}
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Call(mb, "Awake", null);
			}
			if (mb.m_enabled && !mb.m_live && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.m_live = true;
				Call(mb, "OnEnable", null);
			}
		}

		static void WakeComponents(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_destroyed && go.activeInHierarchy)
				{
					Wake(mb);
				}
			}
		}

		static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			WakeComponents(go);
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				Activate(child.gameObject);
			}
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_live)
				{
					mb.m_live = false;
					Call(mb, "OnDisable", null);
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				Deactivate(child.gameObject);
			}
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (!go.m_inWorld || s_building)
			{
				return;
			}
			bool now = go.activeInHierarchy;
			if (now && !wasActive)
			{
				Activate(go);
			}
			else if (!now && wasActive)
			{
				Deactivate(go);
			}
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			MonoBehaviour mb = behaviour as MonoBehaviour;
			if (mb == null || !mb.gameObject.m_inWorld || !mb.m_awoken)
			{
				return;
			}
			if (mb.m_enabled && !mb.m_live && mb.gameObject.activeInHierarchy)
			{
				mb.m_live = true;
				Call(mb, "OnEnable", null);
			}
			else if (!mb.m_enabled && mb.m_live)
			{
				mb.m_live = false;
				Call(mb, "OnDisable", null);
			}
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_objects.ToArray())
			{
				foreach (Component c in go.m_components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_live)
					{
						list.Add(mb);
					}
				}
			}
			return list;
		}

		internal static Object[] FindObjectsOfType(Type type)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject go in s_objects)
			{
				if (go.activeInHierarchy)
				{
					foreach (Component c in go.m_components)
					{
						if (type.IsInstanceOfType(c) && !c.m_destroyed)
						{
							found.Add(c);
						}
					}
				}
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
			{
				result.SetValue(found[i], i);
			}
			return (Object[])result;
		}
		#endregion

		#region DESTROY
		internal static void QueueDestroy(Object obj)
		{
			if ((object)obj != null && !obj.m_destroyed && !s_destroyQueue.Contains(obj))
			{
				s_destroyQueue.Add(obj);
			}
		}

		static void FlushDestroys()
		{
			while (s_destroyQueue.Count > 0)
			{
				Object obj = s_destroyQueue[0];
				s_destroyQueue.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy)
				{
					Deactivate(go);
				}
				Transform parent = go.transform.m_parent;
				if ((object)parent != null)
				{
					parent.m_children.Remove(go.transform);
				}
				DestroyTree(go);
			}
			else if (component is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (component != null)
			{
				MonoBehaviour mb = component as MonoBehaviour;
				if (mb != null)
				{
					if (mb.m_live)
					{
						mb.m_live = false;
						Call(mb, "OnDisable", null);
					}
					if (mb.m_awoken)
					{
						Call(mb, "OnDestroy", null);
					}
				}
				component.gameObject.m_components.Remove(component);
				component.m_destroyed = true;
			}
			else
			{
				obj.m_destroyed = true;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_awoken)
				{
					Call(mb, "OnDestroy", null);
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				DestroyTree(child.gameObject);
			}
			MarkDestroyed(go);
			s_objects.Remove(go);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.m_destroyed = true;
			foreach (Component c in go.m_components)
			{
				c.m_destroyed = true;
			}
		}
		#endregion

		#region SCENES
		internal static void RequestLoad(string name, bool additive)
		{
			s_loads.Add(new KeyValuePair<string, bool>(name, additive));
		}

		static void ProcessLoads()
		{
			while (s_loads.Count > 0)
			{
				KeyValuePair<string, bool> load = s_loads[0];
				s_loads.RemoveAt(0);
				Action build;
				if (!s_scenes.TryGetValue(load.Key, out build))
				{
					Debug.LogError("Scene '" + load.Key + "' couldn't be loaded: it is not registered.");
					continue;
				}
				if (!load.Value)
				{
					foreach (GameObject go in s_objects.ToArray())
					{
						if (!go.m_destroyed && (object)go.transform.m_parent == null && !go.m_dontDestroy)
						{
							DestroyNow(go);
						}
					}
					s_loadedLevel = load.Key;
				}
				Build(build);
			}
		}

		static void Build(Action build)
		{
			s_building = true;
			s_built.Clear();
			try
			{
				build();
			}
			finally
			{
				s_building = false;
			}
			GameObject[] built = s_built.ToArray();
			s_built.Clear();
			foreach (GameObject go in built)
			{
				if (!go.m_destroyed && go.activeInHierarchy)
				{
					WakeComponents(go);
				}
			}
		}
		#endregion

		#region INSTANTIATE
		internal static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject;
			if (source == null && original is Component)
			{
				source = ((Component)original).gameObject;
			}
			// This stub can copy only game objects and components. Unity's Instantiate also copies
			// other objects, such as a ScriptableObject.
			if (source == null)
			{
				throw new ArgumentException("Only game objects and components can be instantiated here.");
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool was = s_prefabMode;
			s_prefabMode = false;
			GameObject clone;
			try
			{
				clone = CloneTree(source, map);
			}
			finally
			{
				s_prefabMode = was;
			}
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component from = pair.Key as Component;
				if (from != null && !(from is Transform))
				{
					CopyFields(from, (Component)pair.Value, map);
				}
			}
			if (!s_building)
			{
				Activate(clone);
			}
			Object result;
			map.TryGetValue(original, out result);
			return result;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(source.name);
			clone.m_activeSelf = source.m_activeSelf;
			clone.layer = source.layer;
			clone.tag = source.tag;
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localRotation = source.transform.localRotation;
			clone.transform.localScale = source.transform.localScale;
			foreach (Component c in source.m_components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = clone;
				clone.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.m_children)
			{
				GameObject childClone = CloneTree(child.gameObject, map);
				childClone.transform.m_parent = clone.transform;
				clone.transform.m_children.Add(childClone.transform);
			}
			return clone;
		}

		/// <summary>Copies what Unity serializes: for the engine's own components every field, for the
		/// game's scripts public and [SerializeField] fields; references inside the copied hierarchy are
		/// pointed at their copies.</summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			Behaviour b = from as Behaviour;
			if (b != null)
			{
				((Behaviour)to).m_enabled = b.m_enabled;
			}
			bool engineType = from.GetType().Assembly == typeof(Engine).Assembly;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly)
					{
						continue;
					}
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
					{
						continue;
					}
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object obj = value as Object;
			if ((object)obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					if (copy.GetValue(i) is Object)
					{
						copy.SetValue(Remap(copy.GetValue(i), map), i);
					}
				}
				return copy;
			}
			// Values that are neither engine objects nor arrays, such as a List or a serializable
			// class, are shared between original and clone here, and arrays are copied only one
			// level deep. Unity's Instantiate serializes these fields, so the clone gets its own
			// copies.
			return value;
		}
		#endregion

		#region MESSAGES
		internal static bool Send(GameObject go, string methodName, object value)
		{
			bool handled = false;
			if (!go.activeInHierarchy)
			{
				return false;
			}
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_awoken && !mb.m_destroyed && Find(mb.GetType(), methodName) != null)
				{
					Call(mb, methodName, value);
					handled = true;
				}
			}
			return handled;
		}

		static MethodInfo Find(Type type, string methodName)
		{
			string key = type.FullName + ":" + methodName;
			MethodInfo method;
			if (s_methods.TryGetValue(key, out method))
			{
				return method;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == methodName && m.GetParameters().Length <= 1)
					{
						method = m;
						break;
					}
				}
				if (method != null)
				{
					break;
				}
			}
			s_methods[key] = method;
			return method;
		}

		static void Call(MonoBehaviour mb, string methodName, object value)
		{
			MethodInfo method = Find(mb.GetType(), methodName);
			if (method == null)
			{
				return;
			}
			object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
			try
			{
				object result = method.Invoke(mb, args);
				IEnumerator routine = result as IEnumerator;
				// Here only an IEnumerator returned by Start is run as a coroutine. Unity also
				// runs messages such as OnCollisionEnter as coroutines when they return one.
				if (routine != null && methodName == "Start")
				{
					StartCoroutine(mb, routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
		#endregion

		#region COROUTINES
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.m_owner = owner;
			co.m_stack.Push(routine);
			Step(co);
			if (!co.m_done)
			{
				s_routines.Add(co);
			}
			return co;
		}

		static void StepRoutines()
		{
			foreach (Coroutine co in s_routines.ToArray())
			{
				// This stub ends a coroutine when its behaviour is disabled. In Unity, disabling a
				// MonoBehaviour leaves its coroutines running; only deactivating its game object
				// or destroying the behaviour stops them.
				if (!co.m_owner.m_live)
				{
					co.m_done = true;
				}
				if (!co.m_done)
				{
					Step(co);
				}
				if (co.m_done)
				{
					s_routines.Remove(co);
				}
			}
		}

		static void Step(Coroutine co)
		{
			while (co.m_stack.Count > 0)
			{
				IEnumerator top = co.m_stack.Peek();
				object waiting = top.Current;
				WWW www = waiting as WWW;
				Coroutine inner = waiting as Coroutine;
				if ((www != null && !www.isDone) || (inner != null && !inner.m_done))
				{
					return;
				}
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
						Debug.LogException(e);
					co.m_done = true;
					return;
				}
				if (!more)
				{
					co.m_stack.Pop();
					continue;
				}
				IEnumerator nested = top.Current as IEnumerator;
				if (nested != null)
				{
					co.m_stack.Push(nested);
					continue;
				}
				if (top.Current is WWW || top.Current is Coroutine)
				{
					continue;
				}
				return;
			}
			co.m_done = true;
		}
		#endregion
	}
}
