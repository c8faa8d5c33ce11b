// Stand-in for UnityEngine's Object, GameObject, Component and Transform: a real in-memory hierarchy (names,
// parent/children, active flags, components), Destroy (at the end of the frame, as Unity does) and Instantiate
// (a copy of the GameObject hierarchy; each component is a shallow MemberwiseClone whose references to objects of
// the copied hierarchy are pointed at their copies; a UnityEvent starts empty, as listeners added at run time are not
// copied). A destroyed Object compares equal to null and converts to false.
// The frame loop and the message calls live in UnityHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal string m_name;
		internal bool m_destroyed;
		internal bool m_destroying;   // being torn down by DestroyNow

		public string name
		{
			get { return NameGet(); }
			set { NameSet(value); }
		}

		internal virtual string NameGet()
		{
			return m_name;
		}

		internal virtual void NameSet(string value)
		{
			m_name = value;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null || obj.m_destroyed)
				return;
			UnityHost.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if ((object)obj == null || obj.m_destroyed)
				return;
			UnityHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// Scenes are never unloaded by the stand-in, so there is nothing to keep.
		}

		public static Object Instantiate(Object original)
		{
			return Instantiate(original, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			if ((object)original == null || original.m_destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go)
				return CloneGameObject(go, parent, null);
			if (original is Component c)
			{
				Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
				CloneGameObject(c.m_gameObject, parent, map);
				return map[c];
			}
			Object copy = (Object)original.MemberwiseClone();
			copy.m_destroyed = false;
			copy.m_name = original.name + "(Clone)";
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		/// <summary>
		/// Only components on active GameObjects are searched, so
		/// FindObjectOfType&lt;GameObject&gt;() gives null in this stub, unlike Unity, which also
		/// returns GameObjects.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in UnityHost.SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_components)
					if (c is T t)
						return t;
			}
			return null;
		}

		/// <summary>
		/// FindObjectsOfType&lt;GameObject&gt;() gives an empty array in this stub, unlike Unity,
		/// which returns the active GameObjects.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (GameObject go in UnityHost.SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_components)
					if (c is T t)
						list.Add(t);
			}
			return list.ToArray();
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.m_destroyed;
			bool yNull = (object)y == null || y.m_destroyed;
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object obj)
		{
			return (object)obj != null && !obj.m_destroyed;
		}

		/// <summary>
		/// Compares by reference only, so a destroyed Object is not Equals(null) in this stub,
		/// unlike Unity, whose Equals compares the way == does and treats a destroyed Object as
		/// equal to null.
		/// </summary>
		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// Copies the hierarchy under original; map (optional) receives original -> copy for every object copied.
		private static GameObject CloneGameObject(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			if (map == null)
				map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> created = new List<GameObject>();
			GameObject root = CloneTree(original, map, created);
			root.m_name = original.name + "(Clone)";
			foreach (GameObject go in created)
				foreach (Component c in go.m_components)
					if (!(c is Transform))
						RemapFields(c, map);
			if ((object)parent != null)
			{
				root.m_transform.m_parent = parent;
				parent.m_children.Add(root.m_transform);
			}
			foreach (GameObject go in created)
				foreach (Component c in go.m_components)
					if (c is MonoBehaviour b)
						UnityHost.s_behaviours.Add(b);
			UnityHost.RefreshTree(root);
			return root;
		}

		private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> created)
		{
			GameObject go = new GameObject(src.m_name);
			created.Add(go);
			go.m_activeSelf = src.m_activeSelf;
			go.m_tag = src.m_tag;
			map[src] = go;
			map[src.m_transform] = go.m_transform;
			go.m_transform.m_localPosition = src.m_transform.m_localPosition;
			go.m_transform.m_localRotation = src.m_transform.m_localRotation;
			go.m_transform.m_localScale = src.m_transform.m_localScale;
			foreach (Component c in src.m_components)
			{
				if (c is Transform)
					continue;
				Component copy = (Component)c.MemberwiseClone();
				copy.m_gameObject = go;
				copy.m_destroyed = false;
				copy.m_destroying = false;
				if (copy is MonoBehaviour b)
				{
					b.m_awoken = false;
					b.m_started = false;
					b.m_onEnabled = false;
				}
				go.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.m_transform.m_children)
			{
				GameObject cc = CloneTree(child.m_gameObject, map, created);
				cc.m_transform.m_parent = go.m_transform;
				go.m_transform.m_children.Add(cc.m_transform);
			}
			return go;
		}

		private static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(flags))
				{
					object v = f.GetValue(c);
					if (v == null)
						continue;
					if (v is Object o)
					{
						if (map.TryGetValue(o, out Object n))
							f.SetValue(c, n);
					}
					else if (v is Events.UnityEvent)
						f.SetValue(c, Activator.CreateInstance(v.GetType()));
					else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
					{
						Array copy = (Array)a.Clone();
						for (int i = 0; i < copy.Length; i++)
							if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object n))
								copy.SetValue(n, i);
						f.SetValue(c, copy);
					}
					else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)
						&& typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
					{
						IList copy = (IList)Activator.CreateInstance(v.GetType(), v);
						for (int i = 0; i < copy.Count; i++)
							if (copy[i] is Object e && map.TryGetValue(e, out Object n))
								copy[i] = n;
						f.SetValue(c, copy);
					}
				}
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal string m_tag = "Untagged";
		internal readonly Transform m_transform;
		internal readonly List<Component> m_components = new List<Component>();

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			UnityHost.s_objects.Add(this);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return m_tag; }
			// Any string is accepted as a tag in this stub, unlike Unity, which throws for a tag
			// that is not defined.
			set { m_tag = value; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; (object)t != null; t = t.m_parent)
					if (!t.m_gameObject.m_activeSelf)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
				return;
			m_activeSelf = value;
			UnityHost.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
				throw new ArgumentException("AddComponent: " + componentType + " is not a component type");
			if (componentType == typeof(Transform))
				return m_transform;
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour b && !m_isAsset)
			{
				UnityHost.s_behaviours.Add(b);
				UnityHost.Refresh(b);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
				if (c is T t)
					return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		// The first component whose class has the name.
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
				if (c.GetType().Name == type)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
				if (c is T t)
					list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			foreach (GameObject go in Subtree(this, includeInactive))
				foreach (Component c in go.m_components)
					if (c is T t)
						return t;
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			foreach (GameObject go in Subtree(this, includeInactive))
				foreach (Component c in go.m_components)
					if (c is T t)
						list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			for (Transform p = m_transform; (object)p != null; p = p.m_parent)
			{
				GameObject go = p.m_gameObject;
				if (!includeInactive && !go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_components)
					if (c is T t)
						return t;
			}
			return default(T);
		}

		// Finds an active GameObject by name, or by path "a/b/c" ("/a/b": a is a root object).
		public static GameObject Find(string name)
		{
			if (name == null)
				return null;
			bool rooted = name.StartsWith("/");
			string path = rooted ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? null : path.Substring(slash + 1);
			foreach (GameObject go in UnityHost.SceneObjects())
			{
				if (go.m_name != first || (rooted && (object)go.m_transform.m_parent != null))
					continue;
				if (rest == null)
				{
					if (go.activeInHierarchy)
						return go;
					continue;
				}
				Transform t = go.m_transform.Find(rest);
				if ((object)t != null && t.m_gameObject.activeInHierarchy)
					return t.m_gameObject;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in UnityHost.SceneObjects())
				if (go.m_tag == tag && go.activeInHierarchy)
					return go;
			return null;
		}

				// Preorder list of go and its descendants (only those active in the hierarchy unless includeInactive).
		internal static List<GameObject> Subtree(GameObject go, bool includeInactive)
		{
			List<GameObject> list = new List<GameObject>();
			if (includeInactive || go.activeInHierarchy)
				AddSubtree(go, includeInactive, list);
			return list;
		}

		private static void AddSubtree(GameObject go, bool includeInactive, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.m_transform.m_children.ToArray())
				if (includeInactive || child.m_gameObject.m_activeSelf)
					AddSubtree(child.m_gameObject, includeInactive, list);
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public Component()
		{
		}

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return (object)m_gameObject == null ? null : m_gameObject.m_transform; }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		internal override string NameGet()
		{
			return (object)m_gameObject == null ? m_name : m_gameObject.m_name;
		}

		internal override void NameSet(string value)
		{
			if ((object)m_gameObject == null)
				m_name = value;
			else
				m_gameObject.m_name = value;
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_gameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return m_gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			return m_gameObject.GetComponentInParent<T>(includeInactive);
		}
	}

	// Positions compose by translation only (a parent's rotation and scale do not move its children);
	// rotations compose by quaternion product; scales are plain stored values.
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, m_parent))
				return;
			for (Transform p = parent; (object)p != null; p = p.m_parent)
			{
				if (ReferenceEquals(p, this))
				{
					Debug.LogError("SetParent: a transform cannot be its own ancestor (" + name + ")");
					return;
				}
			}
			Vector3 position = this.position;
			Quaternion rotation = this.rotation;
			if ((object)m_parent != null)
				m_parent.m_children.Remove(this);
			m_parent = parent;
			if ((object)parent != null)
				parent.m_children.Add(this);
			if (worldPositionStays)
			{
				this.position = position;
				this.rotation = rotation;
			}
			UnityHost.RefreshTree(m_gameObject);
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_children.Count)
				throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
			return m_children[index];
		}

		// Finds a child by name, or a descendant by a path "a/b" of names; inactive ones too.
		public Transform Find(string n)
		{
			if (n == null)
				return null;
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (Transform child in current.m_children)
				{
					if (child.m_gameObject.m_name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null)
					return null;
				current = next;
			}
			return current;
		}

		public Transform FindChild(string n)
		{
			return Find(n);
		}

		// True for parent itself and for any transform below it.
		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; (object)t != null; t = t.m_parent)
				if (ReferenceEquals(t, parent))
					return true;
			return false;
		}

		// Moves this transform to the end of its parent's children.
		public void SetAsLastSibling()
		{
			if ((object)m_parent == null)
				return;
			m_parent.m_children.Remove(this);
			m_parent.m_children.Add(this);
		}

		// Moves this transform to the start of its parent's children.
		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		// Moves this transform to the place index among its parent's children.
		public void SetSiblingIndex(int index)
		{
			if ((object)m_parent == null)
				return;
			m_parent.m_children.Remove(this);
			m_parent.m_children.Insert(Math.Clamp(index, 0, m_parent.m_children.Count), this);
		}

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Vector3 position
		{
			// A parent's rotation and scale are ignored here, unlike Unity, where they also turn
			// and scale the child's offset. For example, a child at local (1,0,0) under a parent
			// at (5,0,0) that is turned 90 degrees about y is at (6,0,0) in this stub but at
			// (5,0,-1) in Unity.
			get { return (object)m_parent == null ? m_localPosition : m_parent.position + m_localPosition; }
			set { m_localPosition = (object)m_parent == null ? value : value - m_parent.position; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		// Degrees; set in Unity's order (z, then x, then y).
		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set
			{
				m_localRotation = Quaternion.AngleAxis(value.y, new Vector3(0f, 1f, 0f))
					* Quaternion.AngleAxis(value.x, new Vector3(1f, 0f, 0f)) * Quaternion.AngleAxis(value.z, Vector3.forward);
			}
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		// Positions compose by translation only, so world to local is a move by -position.
		public Matrix4x4 worldToLocalMatrix
		{
			get { return Matrix4x4.Translate(-position); }
		}

		// The x axis of the transform in world space.
		public Vector3 right
		{
			get
			{
				Quaternion q = rotation;
				return new Vector3(1f - 2f * (q.y * q.y + q.z * q.z), 2f * (q.x * q.y + q.w * q.z), 2f * (q.x * q.z - q.w * q.y));
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}
	}
}
