// Stand-in for the Native Notification plug-in's scheduler: the device keeps the scheduled local
// notifications (id, title, text, seconds from scheduling) in a list and logs each one scheduled and
// each cancel, as its tray would show them; nothing is delivered by itself (the host's `notification`
// command taps one). Scheduling an id again replaces the earlier one; CancelAllScheduledNotifications
// empties the list.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NativeNotification
{
	public sealed class Scheduled
	{
		public readonly int id;
		public readonly string title;
		public readonly string text;
		public readonly int seconds;
		readonly DateTime m_fires;

		internal Scheduled(int id, string title, string text, int seconds)
		{
			this.id = id;
			this.title = title;
			this.text = text;
			this.seconds = seconds;
			m_fires = DateTime.Now.AddSeconds(seconds);
		}

		public override string ToString()
		{
			return id + " at " + m_fires.ToString("yyyy-MM-dd HH:mm:ss") + " (+" + seconds + " s): " + title + ": " + text;
		}
	}

	// The stand-in's record: the notifications scheduled and not cancelled, in scheduling order.
	public static readonly List<Scheduled> ScheduledNotifications = new List<Scheduled>();

	internal static void ResetStandIn()
	{
		ScheduledNotifications.Clear();
	}

	public static void CreateNotification(int id, string smallIcon, string largeIcon, string title, string text, string ticker,
		bool autoCancel, Color lightColor, bool sound, string soundName, bool vibrate, int seconds)
	{
		ScheduledNotifications.RemoveAll(n => n.id == id);
		Scheduled scheduled = new Scheduled(id, title, text, seconds);
		ScheduledNotifications.Add(scheduled);
		Debug.Log("Notification scheduled: " + scheduled);
	}

	public static void CancelAllScheduledNotifications()
	{
		Debug.Log("Notifications cancelled: " + ScheduledNotifications.Count);
		ScheduledNotifications.Clear();
	}
}
