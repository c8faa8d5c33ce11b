// Stand-in for the local-notification plug-in (LocalNotification). There is no device to show a notification here:
// one sent is written to the log and kept under its id until it is cancelled or replaced. Pending(id) is the
// stand-in's own, for hosts: the delay in seconds, title and message kept under the id, or null.
using System.Collections.Generic;
using UnityEngine;

public class LocalNotification
{
	public enum NotificationExecuteMode
	{
		Inexact,
		Exact,
		ExactAndAllowWhileIdle,
	}

	private static readonly Dictionary<int, (long delay, string title, string message)> s_pending =
		new Dictionary<int, (long delay, string title, string message)>();

	public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound,
		bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
	{
		s_pending[id] = (delay, title, message);
		Debug.Log("notification " + id + " in " + delay + " s: " + title + ": " + message);
	}

	public static void CancelNotification(int id)
	{
		s_pending.Remove(id);
	}

	public static (long delay, string title, string message)? Pending(int id)
	{
		(long delay, string title, string message) n;
		return s_pending.TryGetValue(id, out n) ? n : null;
	}
}
