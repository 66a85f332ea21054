/*
 * Drives a horizontally scrolling row of button items. Init rebuilds the items through a
 * caller-supplied factory callback, lays them side by side under m_scrollObject and reads the
 * scroll limits, then Update runs a small state machine that follows the mouse while Dragging and
 * lets the row coast with decaying velocity while Idle. Press and release messages from the item
 * buttons switch between Idle and Dragging, and MoveHorizontal clamps the row's x to the limits.
 * IsActive and IsMoving are recomputed every frame so other code can react to scrolling.
 */
#region USING_STATEMENTS
using UnityEngine;
#endregion


public class tScrollList : MonoBehaviour
{
	/// <summary>
	/// Called once per index from 0 to numItems-1 during Init; the returned object's BoxCollider
	/// and tButton are read without null checks.
	/// </summary>
	public delegate GameObject	cicbPtr (int itemIndex);

	#region MEMBER_VARS
	public		GameObject	m_scrollObject;
	public		GameObject	m_leftLimitObject;
	public		GameObject	m_rightLimitObject;

	public		BoxCollider[]	m_listItems;

	/// <summary>
	/// Serves both as the coasting deceleration in units per second squared and as the cap on
	/// per-frame movement in MoveHorizontal.
	/// </summary>
	float		m_maxDelta = 20.0f;

	int			m_numListItems;

	bool		m_bActive;
	bool		m_bMoving;
	/// <summary>
	/// World x offset between the pointer and the row, set at drag start; MoveHorizontal shifts it
	/// by any clamped amount so later drag frames measure from the clamped position.
	/// </summary>
	float		m_offset;
	float		m_velocity;
	/// <summary>
	/// The summed collider width along x of all items.
	/// </summary>
	float		m_totalItemsWidth;
	float		m_lastVel;

	bool		m_bInited;

	/// <summary>
	/// Local x limits; these defaults hold until Init reads positions from the limit objects.
	/// </summary>
	float		m_leftPosLimit = -5.0f;
	float		m_rightPosLimit = 5.0f;

	cicbPtr		m_createItemCallback;

	tState		m_state = new tState();

	enum eFidgetState {
		Idle,
		Fidget
	}

	enum eState {
		Init,
		Idle,
		Dragging,
		Moving,
		Centering
	}
	#endregion


	public bool IsInitialised () {
		return m_bInited;
	}

	public bool IsActive () {
		return m_bActive;
	}

	public bool IsMoving () {
		return m_bMoving;
	}

	#region UNITY_CALLBACKS
	void Awake () {
	}

	void Update () {
		// Both flags are cleared at the start of every frame and set only by the branch that runs,
		// so they describe this frame alone.
		m_bActive = false;
		m_bMoving = false;
		bool moveH = false;

		m_state.Update();

		switch ( (eState) m_state.GetMain() ) {
			case eState.Init:
				break;

			case eState.Idle:
			{
				// Coasting velocity decays toward zero by m_maxDelta per second in either
				// direction and snaps to zero once within 0.1. Example: velocity 1.0, m_maxDelta
				// 20, a 0.02 s frame: it drops by 0.4 to 0.6, so the row still moves.
				if ( m_velocity > 0.1f ) {
					m_bActive = true;

					m_velocity -= m_maxDelta * tGameTime.Get().Delta();

					if ( m_velocity > 0.1f ) {
						m_bMoving = true;
						moveH = true;
					}
					else {
						m_velocity = 0.0f;
					}
				}
				else if ( m_velocity < -0.1f ) {
					m_bActive = true;

					m_velocity += m_maxDelta * tGameTime.Get().Delta();

					if ( m_velocity < -0.1f ) {
						m_bMoving = true;
						moveH = true;
					}
					else {
						m_velocity = 0.0f;
					}
				}
				break;
			}

			case eState.Dragging:
			{
				Vector3 ePos = m_scrollObject.transform.localPosition;

				// Get mouse pos in world.
				Vector3 v = Camera.main.ScreenToWorldPoint( Input.mousePosition );

				// If first go.
				if ( m_state.GetSub() == 0 ) {
					m_offset = ePos.x - v.x;
					m_velocity = m_lastVel;
					m_lastVel = 0.0f;

					m_state.IncSub();
				}
				else {
					m_bActive = true;

					// Difference and speed.
					float diff = v.x + m_offset - ePos.x;
					float speed = diff / tGameTime.Get().Delta();

					// The previous frame's velocity is kept so that a release can hand a coasting
					// speed to Idle.
					m_lastVel = m_velocity;

					// With the button already up but the state still Dragging, m_velocity keeps
					// its last value and MoveHorizontal still runs.
					if ( Input.GetMouseButton(0) ) {
						if ( diff > 0.1f || diff < -0.1f ) {
							m_bMoving = true;
							m_velocity = speed;
						}
						else {
							m_velocity = 0.0f;
						}
					}

					moveH = true;
				}
				break;
			}

			case eState.Moving:
				break;
		}

		if ( moveH ) {
			MoveHorizontal();
		}
	}
	#endregion


	#region MOVING
	void MoveHorizontal () {
		Vector3 tr = m_scrollObject.transform.localPosition;

		// Per-frame displacement is clamped to plus or minus m_maxDelta.
		float delta = m_velocity * tGameTime.Get().Delta();
		if ( delta > m_maxDelta ) {
			delta = m_maxDelta;
		}
		else if ( delta < -m_maxDelta ) {
			delta = -m_maxDelta;
		}
		tr.x += delta;

		// Items extend rightward from the row origin by m_totalItemsWidth, so this is the lowest
		// origin x that still keeps the list's right end at m_rightPosLimit.
		float rightLimit = ( m_rightPosLimit - m_totalItemsWidth );
		// Example with limits -5 and 5: a 6-wide list fits the 10 gap and its origin is held
		// between -5 and -1; a 14-wide list is held between -9 and -5, so neither end opens a gap.
		if ( m_totalItemsWidth < ( m_rightPosLimit - m_leftPosLimit ) ) {
			// Items list is shorter than limit gap.
			if ( tr.x < m_leftPosLimit ) {
				float diff = m_leftPosLimit - tr.x;
				m_offset += diff;

				tr.x = m_leftPosLimit;
			}
			else if ( tr.x > ( m_rightPosLimit - m_totalItemsWidth ) ) {
				float diff = tr.x - ( m_rightPosLimit - m_totalItemsWidth );
				m_offset -= diff;

				tr.x = m_rightPosLimit - m_totalItemsWidth;
			}
		}
		else {
			// Items list is longer than limit gap.
			if ( tr.x > m_leftPosLimit ) {
				// Hitting either end zeroes the velocity, so coasting stops at the limit.
				m_offset += ( m_leftPosLimit - tr.x );
				m_velocity = 0.0f;
				tr.x = m_leftPosLimit;

				// Stop moving on impact.
				if ( m_state.GetMain() == (int) eState.Moving ) {
					m_state.SetMain( (int) eState.Idle );
				}
			}
			else if ( tr.x < rightLimit ) {
				m_offset += ( rightLimit - tr.x );
				m_velocity = 0.0f;
				tr.x = rightLimit;

				// Stop moving on impact.
				if ( m_state.GetMain() == (int) eState.Moving ) {
					m_state.SetMain( (int) eState.Idle );
				}
			}
		}

		m_scrollObject.transform.localPosition = tr;
	}
	#endregion


	#region INIT
	/// <summary>
	/// Rebuilds every item from the callback. Limits are taken as world offsets of the limit
	/// objects from this object, so they must be positioned before Init. A kept position left of
	/// where the list can scroll, or right of the right limit, falls back to the left limit.
	/// </summary>
	public void Init (int numItems, cicbPtr createItemCallback, bool bResetPos, bool bCentralize) {
		// Items from the previous Init are destroyed first; the array is then replaced by one
		// sized to numItems.
		ClearButtonList();

		#region SET VARS
		m_numListItems = numItems;
		m_listItems = new BoxCollider[numItems];

		m_createItemCallback = createItemCallback;
		m_velocity = 0.0f;
		#endregion

		#region LIMITS
		if ( m_leftLimitObject != null ) {
			Vector3 diff = m_leftLimitObject.transform.position;
							diff -= gameObject.transform.position;

			m_leftPosLimit = diff.x;
		}

		if ( m_rightLimitObject != null ) {
			Vector3 diff = m_rightLimitObject.transform.position;
							diff -= gameObject.transform.position;

			m_rightPosLimit = diff.x;
		}
		#endregion


		#region BUILD LIST
		BuildInitialList();
		#endregion


		#region RESETPOS
		Vector3 np = m_scrollObject.transform.localPosition;

		if ( bResetPos ) {
			np = Vector3.zero;

			float gap = m_rightPosLimit - m_leftPosLimit;
			// Centring applies only when the whole list fits the gap; an origin of minus half the
			// width puts the list's middle at local x 0. Example: width 6 gives x -3 and a span of
			// -3 to 3.
			if ( m_totalItemsWidth < gap && bCentralize ) {
				np.x = -( m_totalItemsWidth * 0.5f );
			}
			else {
				np.x = m_leftPosLimit;
			}
		}
		else if ( np.x < Mathf.Min( m_leftPosLimit, m_rightPosLimit - m_totalItemsWidth ) || np.x > m_rightPosLimit ) {
			np.x = m_leftPosLimit;
		}

		m_scrollObject.transform.localPosition = np;
		#endregion


		m_bInited = true;

		// Update does nothing until this moves the state machine out of Init.
		m_state.SetMain( (int) eState.Idle );
	}

	public void Destroy () {
		ClearButtonList();

		m_bInited = false;
	}

	void OnScrollPressed (tButton button) {
		// A drag can start only from Idle, so a press during another state is ignored.
		if ( m_state.GetMain() == (int) eState.Idle ) {
			SetPressedItem( button );

			m_state.SetMain( (int) eState.Dragging );
		}
	}

	void OnScrollReleased (tButton button) {
		if ( m_state.GetMain() == (int) eState.Dragging ) {
			// Release hands the last drag frame's velocity to Idle, where it decays.
			m_velocity = m_lastVel;

			m_state.SetMain( (int) eState.Idle );
		}
	}

	void OnScrollClicked (tButton button) {
		if ( m_state.GetMain() == (int) eState.Idle ) {
			SetPressedItem( button );
		}
	}

	void ClearButtonList () {
		for ( int i=0; i<m_listItems.Length; ++i ) {
			if ( m_listItems[i] != null ) {
				Destroy( m_listItems[i].gameObject );

				m_listItems[i] = null;
			}
		}
	}

	void BuildInitialList () {
		float xp = 0.0f;

		m_totalItemsWidth = 0.0f;
		// Items are placed left to right with no gaps, each centred at the running x plus half its
		// collider width. Example: widths 2 and 3 give centres 1 and 3.5 and a total width of 5.
		for ( int i=0; i<m_numListItems; ++i ) {
			// The new object.
			GameObject go = m_createItemCallback( i );

			// Get important items.
			BoxCollider bc = go.GetComponent<BoxCollider>();

			// Set as scrolllist item.
			tButton button = go.GetComponent<tButton>();
			button.m_bIsScrollObject = true;

			// Set Parent.
			go.transform.parent = m_scrollObject.transform;

			// Misc.
			m_listItems[i] = bc;

			// Positioning.
			Vector3 pos = new Vector3( 0.0f, 0.0f, 0.0f );
			pos.x = xp + ( bc.size.x * 0.5f );										// +ve x is right.
			xp += bc.size.x;														// Atm, we factor is actual geo size, not tSpriteOffset.
			m_totalItemsWidth += bc.size.x;
			go.transform.localPosition = pos;
		}
	}

	void SetPressedItem (tButton button) {
	}
	#endregion


	#region PUBLIC_INTERFACE
	public void MoveTo (int nodeNum, bool bInstant) {
		// The index is clamped into range; with zero items it ends at -1 and the array access
		// below throws.
		if ( nodeNum < 0 ) {
			nodeNum = 0;
		}
		if ( nodeNum >= m_numListItems ) {
			nodeNum = m_numListItems - 1;
		}

		float itemX = m_listItems[nodeNum].transform.localPosition.x;

		Vector3 op = m_scrollObject.transform.localPosition;
				// An origin of minus the item's centre puts that item's centre at local x 0; the
				// position is set at once and is not clamped to the scroll limits.
				op.x = -itemX;
		m_scrollObject.transform.localPosition = op;
	}
	#endregion

}
