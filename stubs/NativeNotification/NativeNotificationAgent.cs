// Stand-in for the Native Notification plug-in's agent: keeps the game's listener object alive across
// scene loads and carries the notification-clicked event (never raised: nobody taps a notification).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NativeNotificationAgent
{
	// Events the stand-in never raises are still cleared by ResetStandIn (hence CS0414).
#pragma warning disable CS0414
	public static event Action<Dictionary<string, string>> OnNotificationClicked;
#pragma warning restore CS0414

	static GameObject s_kept;

	internal static void ResetStandIn()
	{
		OnNotificationClicked = null;
		s_kept = null;
	}

	/// <summary>Keeps the first object (and alsoRetain) across scene loads and sets instanceFound; a later
	/// one is destroyed while the kept one lives. A flag left set when the kept object is gone (after a
	/// stand-in reset) is not trusted.</summary>
	public static void RetainGameObject(ref bool instanceFound, GameObject go, GameObject[] alsoRetain)
	{
		if (instanceFound && s_kept != null && s_kept != go)
		{
			UnityEngine.Object.Destroy(go);
			return;
		}
		instanceFound = true;
		s_kept = go;
		UnityEngine.Object.DontDestroyOnLoad(go);
		if (alsoRetain != null)
		{
			foreach (GameObject other in alsoRetain)
			{
				UnityEngine.Object.DontDestroyOnLoad(other);
			}
		}
	}
}
