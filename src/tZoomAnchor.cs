using UnityEngine;

public class tZoomAnchor : MonoBehaviour
{
	public bool							m_bAnchorPos = true;





	private Vector3 					m_initialPos;

	private float						m_lastAspect;






	// forces a refresh on the next update
	public void Trigger()
	{
		m_lastAspect = 0.0f;
	}

	// Use this for initialization
	private void Awake()
	{
		m_lastAspect = 0.0f;

		m_initialPos = transform.localPosition;
	}




	
	// Update is called once per frame
	private void Update()
	{
        float aspectRatio = (float)Screen.width / (float)Screen.height;
		
		// The aspect ratio is compared exactly. Trigger and Awake set the last aspect to 0, which
		// forces the refresh on the next frame.
		if(aspectRatio != m_lastAspect)
		{
			if(m_bAnchorPos)
			{
				// update my x and y
				Camera cam = Camera.main;
				if(cam != null)
				{
			        CameraAspectScript script = cam.GetComponent<CameraAspectScript>();
			        if(script != null)
			        {
			        	// Scaling always starts from the initial position, so repeated resizes do
			        	// not compound.
			        	Vector3 pos = m_initialPos;
			        	pos.x *= script.m_scaleX;
						pos.y *= script.m_scaleY;
						transform.localPosition = pos;
			        }
	    		}
			}

			// The zoom control is marked dirty even when position anchoring is off.
			tZoomControl.Get().Dirty();

			m_lastAspect = aspectRatio;
		}
	}
}
