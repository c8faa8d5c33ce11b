// Stand-in for UnityEngine's Application, RuntimePlatform, SystemLanguage, SystemInfo, DeviceType, Screen,
// SleepTimeout, Time, Debug and PlayerPrefs: facts of a desktop Linux player, taken from the host's settings in
// UnityHost; Time from UnityHost's frame clock; Debug writes to UnityHost.LogWriter; PlayerPrefs in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		WindowsPlayer,
		OSXWebPlayer,
		WindowsWebPlayer,
		WindowsEditor,
		IPhonePlayer,
		Android,
		LinuxPlayer,
		WebGLPlayer,
		WP8Player,
		BB10Player,
	}

	public enum SystemLanguage
	{
		English,
		Russian,
		Unknown,
	}

	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop,
	}

	public static class Application
	{
		// The host's folder (UnityHost.PersistentDataPath), created on demand.
		public static string persistentDataPath
		{
			get
			{
				string path = UnityHost.PersistentDataPath;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static RuntimePlatform platform { get { return UnityHost.Platform; } }
		public static SystemLanguage systemLanguage { get { return UnityHost.SystemLanguage; } }
		public static string version { get { return "1.00"; } }

		// Asks the host to stop: OnApplicationQuit is sent at the end of the frame and UnityHost.QuitRequested is set.
		public static void Quit()
		{
			UnityHost.QuitRequested = true;
		}
	}

	public static class SystemInfo
	{
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string deviceModel { get { return "PC"; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string deviceUniqueIdentifier { get { return UnityHost.DeviceUniqueIdentifier; } }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int sleepTimeout { get; set; } = -2;
		public static int width { get { return UnityHost.ScreenWidth; } }
		public static int height { get { return UnityHost.ScreenHeight; } }
	}

	public static class Time
	{
		// Seconds since the start at the beginning of this frame.
		public static float time { get { return UnityHost.s_time; } }
		// When above 0, each frame advances the time by 1/captureFramerate seconds, whatever the real time.
		public static int captureFramerate { get { return UnityHost.s_captureFramerate; } set { UnityHost.s_captureFramerate = value; } }
		public static float deltaTime { get { return UnityHost.s_deltaTime; } }
		public static int frameCount { get { return UnityHost.s_frameCount; } }
	}

	public static class Debug
	{
		private static readonly object s_lock = new object();

		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message)
		{
			Write(null, message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
		}

		public static void LogException(Exception exception)
		{
			Write("Exception: ", exception);
		}

		// the log is a stream here: nothing to clear
		public static void ClearDeveloperConsole()
		{
		}

		private static void Write(string prefix, object message)
		{
			TextWriter writer = UnityHost.LogWriter;
			if (writer == null)
				return;
			lock (s_lock)
				writer.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}
	}

	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

		public static string GetString(string key, string defaultValue = "")
		{
			lock (s_values)
				return s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			lock (s_values)
				s_values[key] = value ?? "";
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			lock (s_values)
				return s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		internal static void Clear()
		{
			lock (s_values)
				s_values.Clear();
		}
	}
}
