using UnityEngine;

/// <summary>
/// On the main camera: how much wider or taller the screen is than the layout was designed for, so
/// anchored objects (tScreenAnchor, tZoomAnchor) can spread their positions to match.
/// </summary>
public class CameraAspectScript : MonoBehaviour
{
	public float m_designWidth = 640.0f;
	public float m_designHeight = 1136.0f;

	[HideInInspector]
	public float m_scaleX = 1.0f;
	[HideInInspector]
	public float m_scaleY = 1.0f;

	void Awake()
	{
		UpdateScale();
	}

	void Update()
	{
		UpdateScale();
	}

	void UpdateScale()
	{
		// The camera's height is fixed, so only the width follows the screen's aspect.
		float aspect = (float)Screen.width / (float)Screen.height;
		float designAspect = m_designWidth / m_designHeight;
		m_scaleX = aspect / designAspect;
		m_scaleY = 1.0f;
	}
}
