/*
 * Scales this object's local position, captured once in Awake, by the main camera's
 * CameraAspectScript x and y factors every frame, so it keeps its relative place under aspect
 * scaling; z is never scaled, and nothing happens without a main camera or that script.
 */
#region USING_STATEMENTS
using UnityEngine;
#endregion


public class tScreenAnchor : MonoBehaviour
{
	#region MEMBER_VARS
	public		bool		m_bAnchorPos = true;

	Vector3		m_initialPos;
	#endregion


	#region UNITY CALLBACKS
	void Awake () {
		m_initialPos = transform.localPosition;
	}

	void Update () {
		if ( m_bAnchorPos ) {
			Camera cam = Camera.main;

			if ( cam != null ) {
				CameraAspectScript cas = cam.GetComponent<CameraAspectScript>();

				if ( cas != null ) {
					Vector3 vp = m_initialPos;

					vp.x *= cas.m_scaleX;
					vp.y *= cas.m_scaleY;

					transform.localPosition = vp;
				}
			}
		}
	}
	#endregion

}
