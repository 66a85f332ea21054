using UnityEngine;

/// <summary>
/// Twitter as a way to connect: the settings' connect panel shows its button only when it is enabled.
/// </summary>
public class tTwitter : MonoBehaviour
{
	public bool m_bProviderEnabled = false;

	private static tTwitter s_instance = null;

	public static tTwitter Get()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
