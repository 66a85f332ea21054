using UnityEngine;

/// <summary>
/// The game's clock: the time the current frame covers.
/// </summary>
public class tGameTime
{
	private static tGameTime s_instance = new tGameTime();

	public static tGameTime Get()
	{
		return s_instance;
	}

	public float Delta()
	{
		return Time.deltaTime;
	}
}
