/*
 * Fades a set of background renderers in and out by driving their material alpha, through a state
 * machine advanced in Update. FadeOut(type) shows a chosen subset of backgrounds and drives alpha
 * until the phase ends, then settles in Out. FadeIn drives alpha down and settles in In with every
 * renderer hidden. m_bBusy is set when a fade starts and cleared once Out or In is reached, which
 * FadeFinished reports.
 */
using UnityEngine;

public class tFade : MonoBehaviour 
{
	static tFade	s_instance;
	
	public GameObject[] m_backgrounds;
	public float m_fadeInTime  = 0.5f;
	public float m_fadeOutTime = 0.5f;
	
	bool m_bBusy = false;
	int m_fadeType = 0;
	
	tState m_state			= new tState();
	
	private enum eState
	{
		Init,
		FadeOut,
		Out,
		FadeIn,
		In,
		Max
	};

	public bool FadeFinished()
	{
		return !m_bBusy;
	}

	public bool IsFadedIn()
	{
		return ( m_state.GetMain() == (int)eState.In );
	}

	public static tFade Get()
	{
		return( s_instance );
	}
	
	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad( gameObject );
		
		// ensure at origin
		transform.position = Vector3.zero;
		
		// Objects start active with renderers off, so nothing shows until a fade enables them.
		for ( int i = 0; i < m_backgrounds.Length; i++ )
		{
			m_backgrounds[i].SetActive( true );
			m_backgrounds[i].renderer.enabled = false;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		m_state.Update();
		
		switch( m_state.GetMain() )
		{		
			case (int)eState.Init :
			{
				m_state.SetMain( (int)eState.In );
				break;
			}
			
			case (int)eState.FadeOut :
			{
				
				// Fade type 0 shows only background 3 and any other type shows 0 to 2; with fewer
				// than four backgrounds, type 0 shows none.
				int firstID = ( m_fadeType == 0 ) ? 3 : 0;
				int lastID = ( m_fadeType == 0 ) ? 3 : 2;
				
				if ( m_state.GetSub() == 0 )
				{
					for ( int i = 0; i < m_backgrounds.Length; i++ )
					{
						bool bEnable = ( ( i >= firstID ) && ( i <= lastID ) );
						m_backgrounds[i].renderer.enabled = bEnable;
					}
					m_state.IncSub();
				}
				
				// The tUtils.Tween value is used directly as alpha; a negative value ends the
				// phase and snaps alpha to 1.
				float fade = tUtils.Tween( m_state.GetTime(), m_fadeOutTime );
				
				if ( fade < 0.0f ) 
				{
					fade = 1.0f;
					m_state.SetMain( (int)eState.Out );
				}
				
				for ( int i = 0; i < m_backgrounds.Length; i++ )
				{
					Color col = m_backgrounds[i].renderer.material.GetColor( "_Color" );
					col.a = fade;
					m_backgrounds[i].renderer.material.SetColor( "_Color", col );
				}
	
				break;
			}
		
			case (int)eState.Out :
			{
				
				int firstID = ( m_fadeType == 0 ) ? 3 : 0;
				int lastID = ( m_fadeType == 0 ) ? 3 : 2;
				
				// ForceOut enters here with no fade, so sub 0 applies the same visibility at full
				// alpha.
				switch( m_state.GetSub() )
				{
					case 0:
					{
						for ( int i = 0; i < m_backgrounds.Length; i++ )
						{
							bool bEnable = ( ( i >= firstID ) && ( i <= lastID ) );
							m_backgrounds[i].renderer.enabled = bEnable;
						
							Color col = m_backgrounds[i].renderer.material.GetColor( "_Color" );
							col.a = 1.0f;
							m_backgrounds[i].renderer.material.SetColor( "_Color", col );
						}
				
						m_bBusy = false;

						m_state.IncSub();
						break;
					}
					
					case 1:
					{
						//	Do nothing
						break;
					}
				}
				
				break;
			}
			
			case (int)eState.FadeIn :
			{
				float fade = tUtils.Tween( m_state.GetTime(), m_fadeInTime );
				
				if ( fade < 0.0f ) 
				{
					fade = 1.0f;
					m_state.SetMain( (int)eState.In );
				}
				
				for ( int i = 0; i < m_backgrounds.Length; i++ )
				{
					Color col = m_backgrounds[i].renderer.material.GetColor( "_Color" );
					// Alpha is 1 minus the tween, so on the final frame fade is forced to 1 and
					// alpha reaches 0.
					col.a = 1.0f - fade;
					m_backgrounds[i].renderer.material.SetColor( "_Color", col );
				}
				
				break;
			}
			
			case (int)eState.In :
			{
				switch( m_state.GetSub() )
				{
					case 0:
					{
						for ( int i = 0; i < m_backgrounds.Length; i++ )
						{
							Color col = m_backgrounds[i].renderer.material.GetColor( "_Color" );
							col.a = 0.0f;
							m_backgrounds[i].renderer.enabled = false;
							m_backgrounds[i].renderer.material.SetColor( "_Color", col );
						}
						
						m_bBusy = false;

						m_state.IncSub();
						break;
					}
					
					case 1:
					{
						//	Do nothing
						break;
					}
				}
								
				break;
			}
		}
	}
	
	public void FadeIn()
	{
		m_bBusy = true;
		m_state.SetMain( (int)eState.FadeIn );
	}
	
	public void FadeOut( int fadeType )
	{
		m_fadeType = fadeType;
		
		m_bBusy = true;
		m_state.SetMain( (int)eState.FadeOut );
	}
	
	public void ForceOut( int fadeType )
	{
		// Jumps straight to fully shown without setting m_bBusy; Out clears it on its first frame.
		m_fadeType = fadeType;
		m_state.SetMain( (int)eState.Out );
	}
}
