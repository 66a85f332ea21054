// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Transform,
// MonoBehaviour): only what the game calls. Messages, scenes and frames are run by Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextID;

		[NonSerialized] internal int m_instanceID = ++s_nextID;
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] string m_name = string.Empty;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.m_destroyed;
		}

		// Unity's comparison: a destroyed object equals null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return IsNull(this);
			}
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return m_instanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			Engine.QueueDestroy(obj);
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Instantiate(original);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// Marks the root of a child's hierarchy to be kept, whereas Unity acts only on root
			// objects.
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject.m_dontDestroy = true;
			}
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.FindObjectsOfType(type);
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_components = new List<Component>();
		[NonSerialized] internal bool m_activeSelf = true;
		[NonSerialized] internal bool m_inWorld;
		[NonSerialized] internal bool m_dontDestroy;
		[NonSerialized] readonly Transform m_transform;

		public int layer;
		/// <summary>
		/// A plain field that accepts any string, unlike Unity, which throws when the tag is not
		/// defined.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			m_transform = new Transform();
			Engine.Register(this);
			Engine.AttachComponent(this, m_transform);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || !m_activeSelf)
				{
					return false;
				}
				Transform parent = m_transform.m_parent;
				return (object)parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			m_activeSelf = value;
			Engine.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component component = (Component)Activator.CreateInstance(componentType, true);
			Engine.AttachComponent(this, component);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
			{
				if (c is T && !c.m_destroyed)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool handled = false;
			for (Transform t = m_transform; (object)t != null; t = t.m_parent)
			{
				handled |= Engine.Send(t.gameObject, methodName, value);
			}
			if (!handled && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject.transform; }
		}

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_gameObject.SendMessage(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_gameObject.SendMessageUpwards(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled != value)
				{
					m_enabled = value;
					Engine.EnabledChanged(this);
				}
			}
		}

	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_started;
		[NonSerialized] internal bool m_live;

		/// <summary>Runs the routine at once up to its first yield, then once a frame after Update.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}
	}

	public sealed class Coroutine
	{
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal MonoBehaviour m_owner;
		internal bool m_done;
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();

		Vector3 m_localPosition;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		/// <summary>World scale from the parents' scales.</summary>
		public Vector3 lossyScale
		{
			get
			{
				return (object)m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
			}
		}

		/// <summary>World position from the parents' positions and scales (rotation is not applied).</summary>
		public Vector3 position
		{
			get { return (object)m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
		}

		/// <summary>
		/// Applies no rotation, unlike Unity, where the scaled point is also rotated by the
		/// transform's rotation.
		/// </summary>
		public Vector3 TransformPoint(Vector3 local)
		{
			return position + Vector3.Scale(lossyScale, local);
		}

		public Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 scale = lossyScale;
			Vector3 d = world - position;
			return new Vector3(Divide(d.x, scale.x), Divide(d.y, scale.y), Divide(d.z, scale.z));
		}

		static float Divide(float a, float b)
		{
			return b == 0.0f ? 0.0f : a / b;
		}

		/// <summary>Setting the parent keeps the world position and scale, as in Unity.</summary>
		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value); }
		}

		public void SetParent(Transform newParent)
		{
			if (ReferenceEquals(newParent, m_parent))
			{
				return;
			}
			Vector3 worldPos = position;
			Vector3 worldScale = lossyScale;
			bool was = gameObject.activeInHierarchy;
			if ((object)m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = newParent;
			if ((object)newParent != null)
			{
				newParent.m_children.Add(this);
				Vector3 ps = newParent.lossyScale;
				m_localScale = new Vector3(Divide(worldScale.x, ps.x), Divide(worldScale.y, ps.y), Divide(worldScale.z, ps.z));
			}
			else
			{
				m_localScale = worldScale;
			}
			// Only position and scale are kept and localRotation is left as it was, whereas Unity
			// also keeps the world rotation.
			position = worldPos;
			Engine.ActiveChanged(gameObject, was);
		}

		public Transform root
		{
			get { return (object)m_parent == null ? this : m_parent.root; }
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Transform GetChild(int index)
		{
			return m_children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
