using UnityEngine;

/// <summary>
/// Shared helpers: easing, textures, persistence across scene loads and random orders.
/// </summary>
public class tUtils
{
	/// <summary>
	/// Eased progress of a timed move: 0..1 (smooth start and end) while time is below duration,
	/// and -1 once it is done, which callers take as the signal to finish.
	/// </summary>
	public static float Tween(float time, float duration)
	{
		if (time >= duration)
		{
			return -1.0f;
		}
		float t = time / duration;
		if (t < 0.0f)
		{
			t = 0.0f;
		}
		return t * t * (3.0f - 2.0f * t);
	}

	public static Texture2D NewTexture()
	{
		return NewTexture(true);
	}

	public static Texture2D NewTexture(bool bMipmap)
	{
		return new Texture2D(2, 2, TextureFormat.RGBA32, bMipmap);
	}

	/// <summary>
	/// Keeps the object and all its children alive across scene loads.
	/// </summary>
	public static void DontDestroyOnLoadRecursive(GameObject obj)
	{
		Object.DontDestroyOnLoad(obj);
		for (int i = 0; i < obj.transform.childCount; ++i)
		{
			DontDestroyOnLoadRecursive(obj.transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Shuffles the entries in place (Fisher-Yates).
	/// </summary>
	public static void RandomShuffleList(int[] list)
	{
		for (int i = list.Length - 1; i > 0; --i)
		{
			int j = Random.Range(0, i + 1);
			int tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	/// <summary>
	/// Fills the list with 0..n-1 in a random order.
	/// </summary>
	public static void RandomOrderList(int[] list)
	{
		for (int i = 0; i < list.Length; ++i)
		{
			list[i] = i;
		}
		RandomShuffleList(list);
	}
}
