using UnityEngine;

/// <summary>
/// Fits the puzzle to the view: the grid sits under this object, which is moved and scaled (through
/// tTween) so that the puzzle's box is centred in the view and as large as the view allows.
/// </summary>
public class tZoomControl : MonoBehaviour
{
	public Vector3	m_viewCentre = new Vector3(0.0f, 0.0f, 0.0f);
	public float	m_viewWidth = 10.5f;
	public float	m_viewHeight = 14.0f;
	public float	m_maxScale = 2.5f;

	private tTween	m_x = new tTween();
	private tTween	m_y = new tTween();
	private tTween	m_scale = new tTween();

	private float	m_left;
	private float	m_top;
	private float	m_width;
	private float	m_height;
	private bool	m_bHasDims;

	private static tZoomControl s_instance = null;

	public static tZoomControl Get()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
		m_x.Init(transform.localPosition.x, 30.0f, -30.0f);
		m_y.Init(transform.localPosition.y, 30.0f, -30.0f);
		m_scale.Init(transform.localScale.x, 6.0f, -6.0f);
	}

	/// <summary>
	/// The puzzle's box: left and top are the offsets that bring its centre to the grid's origin, width
	/// and height its size, all in grid units.
	/// </summary>
	public void SetPuzzleDims(float left, float top, float width, float height, bool bInstant)
	{
		m_left = left;
		m_top = top;
		m_width = width;
		m_height = height;
		m_bHasDims = true;
		Fit(bInstant);
	}

	/// <summary>
	/// The screen changed shape: fit the puzzle again.
	/// </summary>
	public void Dirty()
	{
		if (m_bHasDims)
		{
			Fit(true);
		}
	}

	void Fit(bool bInstant)
	{
		float viewWidth = m_viewWidth;
		Camera cam = Camera.main;
		CameraAspectScript aspect = (cam != null) ? cam.GetComponent<CameraAspectScript>() : null;
		if (aspect != null)
		{
			viewWidth *= aspect.m_scaleX;
		}

		float scale = Mathf.Min(viewWidth / m_width, m_viewHeight / m_height);
		scale = Mathf.Min(scale, m_maxScale);

		m_scale.SetTarget(scale, bInstant);
		m_x.SetTarget(m_viewCentre.x + m_left * scale, bInstant);
		m_y.SetTarget(m_viewCentre.y + m_top * scale, bInstant);
		Apply();
	}

	void Update()
	{
		if (m_scale.Busy() || m_x.Busy() || m_y.Busy())
		{
			m_scale.Update();
			m_x.Update();
			m_y.Update();
			Apply();
		}
	}

	void Apply()
	{
		float s = m_scale.GetCurrentValue();
		transform.localScale = new Vector3(s, s, 1.0f);
		transform.localPosition = new Vector3(m_x.GetCurrentValue(), m_y.GetCurrentValue(), m_viewCentre.z);
	}
}
