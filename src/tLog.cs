using UnityEngine;

/// <summary>
/// Game log, written through Debug.Log with the message type in front.
/// </summary>
public class tLog
{
	public enum eType
	{
		Default,
		Info,
		Error,
		ERROR,
		Status,
		Hud,
		Flurry,
		Parse,
		IAP,
		Adverts,
		Mine,
		Leaderboard,
		InviteReward,
	}

	public static void Log(string text)
	{
		Log(eType.Default, text);
	}

	public static void Log(eType type, string text)
	{
		Debug.Log("[" + type + "] " + text);
	}
}
