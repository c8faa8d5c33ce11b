// The stand-in's own host side (not a Unity API). A host (the example, the tests) builds its GameObjects and calls
// UnityHost.Step() in a loop on one thread (its "main thread"); one call is one frame:
//   1. Time.time/deltaTime/frameCount advance from a real clock (Stopwatch), or by 1/Time.captureFramerate when that is set;
//   2. scenes asked for by SceneManager.LoadScene since the last frame are loaded (the action the host registered);
//   3. the actions queued by Post (from any thread; e.g. the BestHTTP stand-in's responses) run;
//   4. Start of the behaviours that are active and enabled and not started yet;
//   5. Update of the active and enabled behaviours in active hierarchies;
//   6. the Invokes that are due, then the coroutines that are due;
//   7. the objects given to Object.Destroy are destroyed (OnDisable, OnDestroy);
//   8. after Application.Quit, OnApplicationQuit is sent once (QuitRequested tells the host to stop).
// Messages are sent to the most-derived method of that name declared by the behaviour's class or its bases (any
// access). An exception thrown by a message, a coroutine or a posted action is written to the log and the frame goes
// on, as in Unity (RethrowExceptions = true lets it out of Step instead, for tests).
// Reset() tears everything down (OnDisable/OnDestroy of the live behaviours) and clears objects, coroutines,
// Invokes, posted actions, registered resources and scenes, PlayerPrefs and the clock; the settings stay.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static partial class UnityHost
	{
		// SETTINGS (kept by Reset)

		public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "bura");
		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;
		public static string DeviceUniqueIdentifier { get; set; } = MachineId();
		public static int ScreenWidth { get; set; } = 1280;
		public static int ScreenHeight { get; set; } = 720;
		public static TextWriter LogWriter { get; set; } = Console.Out;   // null: no log
		public static bool RethrowExceptions { get; set; }

		public static bool QuitRequested { get; internal set; }

		// STATE

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		private static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		private static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		private static readonly List<string> s_sceneLoads = new List<string>();
		private static readonly ConcurrentQueue<KeyValuePair<int, Action>> s_posts = new ConcurrentQueue<KeyValuePair<int, Action>>();
		private static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		internal static readonly HashSet<string> s_loadedScenes = new HashSet<string>();
		private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		private static readonly string[] s_textExtensions = { ".xml", ".txt", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		internal static readonly System.Diagnostics.Stopwatch s_clock = System.Diagnostics.Stopwatch.StartNew();
		internal static float s_time;
		internal static float s_deltaTime;
		internal static float s_realTime;
		internal static int s_captureFramerate;
		internal static int s_frameCount;
		private static volatile int s_generation;
		private static bool s_quitSent;

		private sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
			public int frame;
			public bool done;
		}

		// FRAME

		public static void Step()
		{
			float now = (float)s_clock.Elapsed.TotalSeconds;
			s_deltaTime = s_captureFramerate > 0 ? 1f / s_captureFramerate : now - s_realTime;
			s_realTime = now;
			s_time += s_deltaTime;
			s_frameCount++;

			if (s_sceneLoads.Count > 0)
			{
				string[] scenes = s_sceneLoads.ToArray();
				s_sceneLoads.Clear();
				foreach (string scene in scenes)
				{
					Action load;
					if (s_scenes.TryGetValue(scene, out load))
					{
						s_loadedScenes.Add(scene);
						Run(load);
					}
				}
			}

			int count = s_posts.Count;
			KeyValuePair<int, Action> post;
			while (count-- > 0 && s_posts.TryDequeue(out post))
			{
				if (post.Key == s_generation)
					Run(post.Value);
			}

			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (b.m_awoken && !b.m_started && IsLive(b) && b.isActiveAndEnabledInternal)
				{
					b.m_started = true;
					if (Send(b, "Start") is IEnumerator routine)
						b.StartCoroutine(routine);
				}
			}

			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (b.m_started && IsLive(b) && b.isActiveAndEnabledInternal)
					Send(b, "Update");
			}

			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (e.done)
					continue;
				if (!IsLive(e.owner))
				{
					e.done = true;
					continue;
				}
				if (s_frameCount > e.frame && s_time >= e.due)
				{
					e.done = true;
					MethodInfo m = FindMethod(e.owner.GetType(), e.method, null);
					if (m == null)
						Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
					else
						Call(m, e.owner, null);
				}
			}
			s_invokes.RemoveAll(e => e.done);

			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done)
					continue;
				if (!IsLive(c.m_owner) || !c.m_owner.m_gameObject.activeInHierarchy)
				{
					c.m_done = true;
					continue;
				}
				if (c.ready)
					c.Advance();
			}
			s_coroutines.RemoveAll(c => c.m_done);

			for (int guard = 0; guard < 100; guard++)
			{
				List<Object> due = new List<Object>();
				for (int i = s_destroys.Count - 1; i >= 0; i--)
				{
					if (s_destroys[i].Value <= s_time)
					{
						due.Insert(0, s_destroys[i].Key);
						s_destroys.RemoveAt(i);
					}
				}
				if (due.Count == 0)
					break;
				foreach (Object o in due)
					DestroyNow(o);
			}

			if (QuitRequested && !s_quitSent)
			{
				s_quitSent = true;
				SendApplicationQuit();
			}
		}

		// Queues an action to run on the frame loop (thread-safe).
		public static void Post(Action action)
		{
			Post(action, s_generation);
		}

		internal static void Post(Action action, int generation)
		{
			if (action != null)
				s_posts.Enqueue(new KeyValuePair<int, Action>(generation, action));
		}

		internal static int Generation
		{
			get { return s_generation; }
		}

		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.m_awoken || !IsLive(b))
					continue;
				MethodInfo m = FindMethod(b.GetType(), "OnApplicationPause", typeof(bool));
				if (m != null)
					Call(m, b, new object[] { paused });
			}
		}

		public static void SendApplicationQuit()
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (b.m_awoken && IsLive(b))
					Send(b, "OnApplicationQuit");
		}

		public static void RegisterResource(string path, Object obj)
		{
			if (obj is GameObject go)
			{
				// A registered GameObject is an asset (a prefab): not in the scene, no messages; Instantiate copies it.
				if ((object)go.m_transform.m_parent != null)
				{
					go.m_transform.m_parent.m_children.Remove(go.m_transform);
					go.m_transform.m_parent = null;
				}
				foreach (GameObject g in GameObject.Subtree(go, true))
				{
					g.m_isAsset = true;
					foreach (Component c in g.m_components)
						if (c is MonoBehaviour b)
							s_behaviours.Remove(b);
				}
			}
			lock (s_resources)
				s_resources[path] = obj;
		}

		public static void RegisterScene(string name, Action load)
		{
			s_scenes[name] = load;
		}

		public static void Reset()
		{
			try
			{
				foreach (GameObject go in s_objects.ToArray())
				{
					if (!go.m_destroyed && !go.m_isAsset && (object)go.m_transform.m_parent == null)
						DestroyNow(go);
				}
			}
			finally
			{
				foreach (GameObject go in s_objects)
				{
					go.m_destroyed = true;
					foreach (Component c in go.m_components)
						c.m_destroyed = true;
				}
				s_objects.Clear();
				s_behaviours.Clear();
				s_coroutines.Clear();
				s_invokes.Clear();
				s_destroys.Clear();
				s_sceneLoads.Clear();
				while (s_posts.TryDequeue(out _))
				{
				}
				lock (s_resources)
					s_resources.Clear();
				s_scenes.Clear();
				s_loadedScenes.Clear();
				PlayerPrefs.Clear();
				s_generation++;
				s_clock.Restart();
				s_time = 0f;
				s_deltaTime = 0f;
				s_realTime = 0f;
				s_captureFramerate = 0;
				s_frameCount = 0;
				QuitRequested = false;
				s_quitSent = false;
			}
		}

		// OBJECTS

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && !go.m_isAsset)
					yield return go;
		}

		internal static bool IsLive(MonoBehaviour b)
		{
			return !b.m_destroyed && (object)b.m_gameObject != null && !b.m_gameObject.m_isAsset;
		}

		// Brings the behaviour's messages in line with its state: Awake once its GameObject is active in the
		// hierarchy, then OnEnable / OnDisable as it becomes active-and-enabled or not.
		internal static void Refresh(MonoBehaviour b)
		{
			if (!IsLive(b))
				return;
			if (!b.m_awoken && b.m_gameObject.activeInHierarchy)
			{
				b.m_awoken = true;
				Send(b, "Awake");
			}
			bool want = b.m_awoken && b.isActiveAndEnabledInternal;
			if (want && !b.m_onEnabled)
			{
				b.m_onEnabled = true;
				Send(b, "OnEnable");
			}
			else if (!want && b.m_onEnabled)
			{
				b.m_onEnabled = false;
				Send(b, "OnDisable");
			}
			if (!b.m_destroyed && !b.m_gameObject.activeInHierarchy)
				StopCoroutines(b);
		}

		internal static void RefreshTree(GameObject root)
		{
			foreach (GameObject go in GameObject.Subtree(root, true))
				foreach (Component c in go.m_components.ToArray())
					if (c is MonoBehaviour b)
						Refresh(b);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			s_destroys.Add(new KeyValuePair<Object, float>(obj, t > 0f ? s_time + t : s_time));
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_destroyed || obj.m_destroying)
				return;
			obj.m_destroying = true;
			if (obj is GameObject go)
			{
				List<GameObject> tree = GameObject.Subtree(go, true);
				foreach (GameObject g in tree)
				{
					g.m_destroying = true;
					foreach (Component c in g.m_components)
						c.m_destroying = true;
				}
				foreach (GameObject g in tree)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour b && b.m_onEnabled && IsLive(b))
						{
							b.m_onEnabled = false;
							Send(b, "OnDisable");
						}
				foreach (GameObject g in tree)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour b && b.m_awoken && IsLive(b))
							Send(b, "OnDestroy");
				Transform parent = go.m_transform.m_parent;
				if ((object)parent != null)
					parent.m_children.Remove(go.m_transform);
				foreach (GameObject g in tree)
				{
					g.m_destroyed = true;
					foreach (Component c in g.m_components)
					{
						c.m_destroyed = true;
						if (c is MonoBehaviour b)
							s_behaviours.Remove(b);
					}
					s_objects.Remove(g);
				}
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the Transform component of a GameObject is not permitted; destroy the GameObject.");
			}
			else if (obj is Component comp)
			{
				if (comp is MonoBehaviour b && IsLive(b))
				{
					if (b.m_onEnabled)
					{
						b.m_onEnabled = false;
						Send(b, "OnDisable");
					}
					if (b.m_awoken)
						Send(b, "OnDestroy");
					s_behaviours.Remove(b);
				}
				comp.m_destroyed = true;
				if ((object)comp.m_gameObject != null)
					comp.m_gameObject.m_components.Remove(comp);
			}
			else
			{
				obj.m_destroyed = true;
			}
		}

		// COROUTINES AND INVOKES

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine(owner, routine);
			s_coroutines.Add(c);
			c.Advance();
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_coroutines)
				if (ReferenceEquals(c.m_owner, owner))
					c.m_done = true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			s_invokes.Add(new InvokeEntry { owner = owner, method = method, due = s_time + time, frame = s_frameCount });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_invokes)
				if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method))
					e.done = true;
		}

		// RESOURCES AND SCENES

		internal static Object LoadResource(string path)
		{
			if (path == null)
				return null;
			lock (s_resources)
			{
				Object found;
				if (s_resources.TryGetValue(path, out found))
					return found;
				string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
				foreach (string ext in s_textExtensions)
				{
					string file = Path.Combine(dir, path + ext);
					if (File.Exists(file))
					{
						TextAsset asset = new TextAsset(File.ReadAllBytes(file));
						asset.m_name = Path.GetFileName(path);
						s_resources[path] = asset;
						return asset;
					}
				}
			}
			return null;
		}

		internal static void QueueScene(string name)
		{
			s_sceneLoads.Add(name);
		}

		// MESSAGES

		internal static object Send(MonoBehaviour b, string message)
		{
			MethodInfo m = FindMethod(b.GetType(), message, null);
			return m == null ? null : Call(m, b, null);
		}

		// The most-derived instance method of that name (no parameters, or one of type param), any access,
		// declared by type or one of its bases below MonoBehaviour.
		internal static MethodInfo FindMethod(Type type, string name, Type param)
		{
			string key = type.AssemblyQualifiedName + "|" + name + "|" + param;
			lock (s_methods)
			{
				MethodInfo found;
				if (s_methods.TryGetValue(key, out found))
					return found;
				Type[] types = param == null ? Type.EmptyTypes : new Type[] { param };
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					found = t.GetMethod(name, flags, null, types, null);
					if (found != null)
						break;
				}
				s_methods[key] = found;
				return found;
			}
		}

		internal static object Call(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				ReportException(e.InnerException ?? e);
				return null;
			}
		}

		private static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				ReportException(e);
			}
		}

		internal static void ReportException(Exception e)
		{
			Debug.LogException(e);
			if (RethrowExceptions)
				ExceptionDispatchInfo.Capture(e).Throw();
		}

		private static string MachineId()
		{
			string seed = null;
			try
			{
				if (File.Exists("/etc/machine-id"))
					seed = File.ReadAllText("/etc/machine-id").Trim();
			}
			catch (Exception)
			{
			}
			if (string.IsNullOrEmpty(seed))
				seed = Environment.MachineName + "/" + Environment.UserName;
			return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
		}
	}
}
