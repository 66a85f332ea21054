/*
 * Turns mouse button 0 into press, click, long-press and release calls on tButton objects found by
 * raycasting from the main camera, and snaps dropped draggable buttons onto nearby receiving
 * buttons. Update runs a three-state machine in m_state. Idle waits for a press, Pressed follows
 * the button hit by that press until release or long press, and Debounce ignores input until the
 * button is lifted. The single instance is reached through Get and survives scene loads.
 * Initialise must run before OnDrop or OnRecall, because both scan the button list it fills.
 */
using UnityEngine;

public class tButtonManager : MonoBehaviour 
{
	private enum eState
	{
		Idle,
		Debounce,
		Pressed,
	};

	/// <summary>
	/// Filled only by Initialise, so it holds the tButtons that existed at that call and none
	/// created later.
	/// </summary>
	tButton[] m_objects;

	[HideInInspector]
	public tButton m_droppedObject;
	[HideInInspector]
	public Vector3 m_droppedPos;
	[HideInInspector]
	public tButton m_droppedTarget;
	[HideInInspector]
	public tButton m_mouseOnObj;

	Vector3 m_mousePressedPos;
	/// <summary>
	/// True only on the frame a press starts from Idle, whether or not it hit a button; Update
	/// clears it at the start of every frame.
	/// </summary>
	bool	m_bMousePressed = false;

	/// <summary>
	/// Follows the raw button state, except while a button is held in Pressed, when it is false.
	/// </summary>
	bool m_bMouseDrawButton = false;

	float m_longPressTime = 1.0f;

	tState	m_state				= new tState();

	static tButtonManager	s_instance = null;
	static int 				s_debugTouches = 0;

	public static tButtonManager Get()
	{
		return s_instance;
	}

	public bool IsMouseClicked()
	{
		return m_bMousePressed;
	}

	public bool GetDrawMouseButton()
	{
		return m_bMouseDrawButton;
	}

	public bool IsDragging()
	{
		return ( m_state.GetMain() == (int)eState.Pressed );
	}

	/// <summary>
	/// Forcing Debounce makes Update ignore input until the button is released, so a press already
	/// in progress cannot start a new one.
	/// </summary>
	public void Debounce()
	{
		m_state.SetMain( (int)eState.Debounce );
	}

	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad( gameObject );
	}

	void Update()
	{
		m_state.Update();

		bool bMousePressed = Input.GetMouseButton(0);
		Vector3 mousePos = Input.mousePosition;	

		m_bMousePressed = false;
		m_bMouseDrawButton = bMousePressed;

		DebugTouches( bMousePressed, mousePos );
		
		switch( m_state.GetMain() )
		{
			case (int)eState.Idle:
			{
				if ( bMousePressed )
				{
					m_bMousePressed = true;
					
					m_mousePressedPos = mousePos;
					
					tButton clickedButton = GetMouseOnButton( mousePos );
					// A press that misses every button goes to Debounce, so sliding onto a button
					// while still held never presses it.
					if ( clickedButton != null )
					{			
						m_mouseOnObj = clickedButton;
						m_mouseOnObj.OnPressed();
						DebugTouches( "Pressed (on Obj)" );
						m_state.SetMain( (int)eState.Pressed );
					}
					else
					{
						DebugTouches( "Pressed (NOT on Obj)" );
						m_state.SetMain( (int)eState.Debounce );
					}
				}
				break;
			}
			
			case (int)eState.Debounce:
			{
				if ( !bMousePressed )
				{
					DebugTouches( "Debounced" );
					m_state.SetMain( (int)eState.Idle );
				}
				break;
			}
			
			case (int)eState.Pressed:
			{	
				m_bMouseDrawButton = false;
				
				// m_mouseOnObj is public; if it is cleared, or its object is destroyed during the
				// press, the press ends without OnReleased.
				if ( m_mouseOnObj == null )
				{
					m_state.SetMain( (int)eState.Idle );
				}

				else if ( !bMousePressed )
				{
					tButton releasedButton = GetMouseOnButton( mousePos );
					DebugTouches( string.Format( "Mouse Pos {0}, {1}", mousePos.x, mousePos.y ) );
					
					m_mouseOnObj.OnReleased();
					
					// A click needs under 1 second of m_state time, travel under a twenty-fifth of
					// screen width and release over the same button. On a 1000-pixel-wide screen
					// the radius is 40 pixels, so a 30-pixel slide in 0.5 s clicks and a 50-pixel
					// one does not, though OnReleased fired either way.
					float screenRadius = Screen.width/25.0f;
					float dragDistance = (mousePos - m_mousePressedPos).magnitude;
					if ( ( m_state.GetTime() < 1.0f ) && ( dragDistance < screenRadius ) )
					{
						// if on the button then clicked
						if ( releasedButton == m_mouseOnObj )
						{
							DebugTouches( string.Format( "Clicked : Time {0} : travelled {1} : radius {2}", m_state.GetTime(), dragDistance, screenRadius ) );
							m_mouseOnObj.OnClicked();
						}
					}
					else
					{
						DebugTouches( string.Format( "Released : Time {0} : travelled {1} : radius {2}", m_state.GetTime(), dragDistance, screenRadius ) );
					}
	
					m_mouseOnObj = null;
					
					m_state.SetMain( (int)eState.Idle );
				}
				else
				{
					// must be pressed
					tButton potentialLongPress = GetMouseOnButton( mousePos );
					// Long press applies only to non-drag buttons still under the pointer. After 1
					// second held within the radius, it fires OnLongPress then OnReleased and
					// waits for the pointer to be lifted, so no click follows.
					if ( ( potentialLongPress == m_mouseOnObj ) && ( !m_mouseOnObj.m_bCanDrag ) )
					{
						// non-drag button
						if ( m_state.GetTime() > m_longPressTime )
						{
							float screenRadius = Screen.width/25.0f;
							float dragDistance = (mousePos - m_mousePressedPos).magnitude;
							if ( dragDistance < screenRadius )
							{
								m_mouseOnObj.OnLongPress();
								m_mouseOnObj.OnReleased();
								
								m_mouseOnObj = null;
								
								// Debounce rather than Idle keeps the still-held pointer from
								// pressing the same button again on the next frame.
								m_state.SetMain( (int)eState.Debounce );
							}
						}
					}
				}
				break;
			}
		}
	}

	void DebugTouches( bool bPressed, Vector3 mousePos )
	{
		switch( s_debugTouches )
		{
			case 1 :
				{
				tLog.Log( string.Format( "pressed {0} : pos {1}, {2}", bPressed, mousePos.x, mousePos.y ) );
				break;
				}
			case 2 :
				{
				int iTouchCount = Input.touchCount;
				if ( iTouchCount > 0 )
				{
					tLog.Log( string.Format( "touch count {0} : pos {1}, {2}", iTouchCount, Input.touches[0].position.x, Input.touches[0].position.y ) );
				}
				break;
				}
		}
	}

	void DebugTouches( string evnt )
	{
		if ( s_debugTouches == 3 )
		{
			tLog.Log( evnt );
		}
	}

	tButton GetMouseOnButton( Vector3 mousePos )
	{
		Ray ray = new Ray( Vector3.zero, Vector3.up );
		RaycastHit hit = new RaycastHit();

		tButton button = null;

		Camera camera = Camera.main;
		if ( ( camera != null ) && ( camera.enabled ) )
		{
			ray = camera.ScreenPointToRay( mousePos );

			int iMask = camera.cullingMask;
			if ( Physics.Raycast( ray, out hit, 1500.0f, iMask ) )
			{
				GameObject obj = hit.collider.gameObject;

				if ( obj )
				{
					tButton cb = obj.GetComponent<tButton>();
					if ( ( button == null ) || ( obj.layer == 8 ) )
					{
						button = cb;
					}
					if ( button != null ) 
					{
						button.m_camera = camera;
					}
				}
			}
		}

		return button;
	}

	
	// Use this for initialization
	public void Initialise () 
	{
		m_objects = (tButton[])FindObjectsOfType( typeof(tButton) );	
	}
	
	public void OnDrop( tButton obj )
	{
		m_droppedObject = obj;

		m_droppedPos = obj.transform.position;
		m_droppedTarget = null;

		if ( obj.m_bSnapToTarget )
		{
			// Without snapping only m_droppedObject and m_droppedPos are set. Distances are
			// compared squared in the XY plane: with m_snapDistance 2 the limit is 4, so a
			// receiver 1.5 away (2.25) can win, one exactly 2 away cannot, and on a tie the
			// earlier receiver is kept.
			float min = obj.m_snapDistance * obj.m_snapDistance;

			Vector3 p = obj.transform.position;
			p.z = 0.0f;

			float nearest = min;
			tButton target = null;

			for ( int i = 0; i < m_objects.Length; i++ )
			{
				if ( m_objects[i].m_bCanReceive )
				{
					Vector3 tp = m_objects[i].transform.position;
					tp.z = 0.0f;

					Vector3 v = p - tp;

					if ( v.sqrMagnitude < nearest )
					{
						target = m_objects[i];
						nearest = v.sqrMagnitude;
					}
				}
			}

			// A receiver holds at most one object, so whatever already sits on the target goes
			// back to its origin before obj takes the place; obj keeps its own z.
			if ( target != null )
			{
				// release previous drag
				if ( target.m_objectOn != null )
				{
					target.m_objectOn.SetToOrigin();
					target.m_objectOn = null;
				}

				// snap to new target
				Vector3 newPos = target.transform.position;
				newPos.z = obj.transform.position.z;
				obj.transform.position = newPos;

				target.m_objectOn = obj;
				obj.m_onTarget = target;

				m_droppedTarget = target;
			}
			else
			{
				// reset
				obj.SetToOrigin();
			}
		}
	}

	/// <summary>
	/// Sends every object sitting on a receiving button back to its origin and empties that
	/// receiver's slot.
	/// </summary>
	public void OnRecall()
	{
		// find object already dragged
		for ( int i = 0; i < m_objects.Length; i++ )
		{
			if ( m_objects[i].m_bCanReceive && m_objects[i].m_objectOn != null )
			{
				m_objects[i].m_objectOn.SetToOrigin();
				m_objects[i].m_objectOn = null;
			}
		}
	}
}
