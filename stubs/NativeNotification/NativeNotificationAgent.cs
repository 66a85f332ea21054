// Stand-in for the Native Notification plug-in's agent: keeps the game's listener object alive across
// scene loads and raises the notification-clicked event when the device's user taps one (Tap).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NativeNotificationAgent
{
	public static event Action<Dictionary<string, string>> OnNotificationClicked;

	/// <summary>The device's user taps a scheduled notification: its fields arrive on a later frame.</summary>
	public static void Tap(NativeNotification.Scheduled notification)
	{
		Engine.Later(() =>
		{
			if (OnNotificationClicked != null)
			{
				Dictionary<string, string> fields = new Dictionary<string, string>();
				fields["id"] = notification.id.ToString();
				fields["title"] = notification.title;
				fields["text"] = notification.text;
				OnNotificationClicked(fields);
			}
		});
	}

	static GameObject s_kept;

	internal static void ResetStandIn()
	{
		OnNotificationClicked = null;
		s_kept = null;
	}

	/// <summary>Keeps the first listener object across scene loads; a later one is destroyed.</summary>
	public static void RetainGameObject(ref bool instanceFound, GameObject go, GameObject[] alsoRetain)
	{
		StandIn.PluginObject.Retain(ref s_kept, ref instanceFound, go, alsoRetain);
	}
}
