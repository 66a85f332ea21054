using UnityEngine;

/// <summary>
/// A tappable object beside a BoxCollider, driven by tButtonManager. A click sends
/// "On" + name + "Clicked" up the hierarchy, a long press "On" + name + "LongPress"; items of a
/// scroll list also tell the list of presses, releases and clicks. A drag button follows the
/// pointer and is dropped through tButtonManager.OnDrop.
/// </summary>
public class tButton : MonoBehaviour
{
	public int			m_ID;
	public tWideText	m_textMesh;
	public bool			m_bCanDrag = false;
	public bool			m_bSnapToTarget = false;
	public float		m_snapDistance = 1.0f;
	public bool			m_bCanReceive = false;

	[HideInInspector]
	public Camera		m_camera;
	[HideInInspector]
	public bool			m_bIsScrollObject = false;
	[HideInInspector]
	public tButton		m_objectOn;
	[HideInInspector]
	public tButton		m_onTarget;

	private Vector3		m_origin;
	private Vector3		m_grabOffset;
	private Vector3		m_offScale;
	private bool		m_bPressed;

	void Awake()
	{
		m_origin = transform.position;
		m_offScale = transform.localScale;
	}

	void Update()
	{
		// A drag button follows the pointer while it is held.
		if (m_bPressed && m_bCanDrag && m_camera != null)
		{
			Vector3 pos = PointerPos() + m_grabOffset;
			pos.z = transform.position.z;
			transform.position = pos;
		}
	}

	Vector3 PointerPos()
	{
		return m_camera.ScreenToWorldPoint(Input.mousePosition);
	}

	/// <summary>
	/// The look the button has now counts as its released look, so a release does not reset it to
	/// the look it had when it was created.
	/// </summary>
	public void PreserveOffState()
	{
		m_offScale = transform.localScale;
	}

	public void OnPressed()
	{
		m_bPressed = true;
		if (m_bCanDrag && m_camera != null)
		{
			m_grabOffset = transform.position - PointerPos();
			m_grabOffset.z = 0.0f;
		}
		else
		{
			// Pressed look.
			transform.localScale = m_offScale * 0.9f;
		}
		if (m_bIsScrollObject)
		{
			SendMessageUpwards("OnScrollPressed", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnReleased()
	{
		m_bPressed = false;
		if (m_bCanDrag)
		{
			tButtonManager.Get().OnDrop(this);
		}
		else
		{
			transform.localScale = m_offScale;
		}
		if (m_bIsScrollObject)
		{
			SendMessageUpwards("OnScrollReleased", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnClicked()
	{
		if (m_bIsScrollObject)
		{
			SendMessageUpwards("OnScrollClicked", this, SendMessageOptions.DontRequireReceiver);
		}
		SendMessageUpwards("On" + name + "Clicked", this);
	}

	public void OnLongPress()
	{
		SendMessageUpwards("On" + name + "LongPress", this, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Back to where the button started, off any target.
	/// </summary>
	public void SetToOrigin()
	{
		transform.position = m_origin;
		m_onTarget = null;
	}
}
