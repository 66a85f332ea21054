/*
 * Singleton that dims the store with mask objects and shows tutorial texts by index. A main state
 * advanced each Update drives the mask alpha: FadeIn and FadeOut start timed fades that settle
 * into the In or Out state. Awake forces Out and hides every text, so the masks start hidden.
 */
using UnityEngine;

public class tStoreTutorial : MonoBehaviour
{
	public GameObject[]		m_masks;
	public tWideText[]		m_tutorialTexts;

	private bool			m_bFadeBusy;

	private enum eFadeState
	{
		Init = 0,
		
		FadeOut	= 1,
		Out = 2,
		
		FadeIn	= 3,
		In	= 4,
		
		Max = 5,
	}
	
	tState		m_fadeState = new tState();

	float		m_fadeInTime = 0.5f;
	float		m_fadeOutTime = 0.5f;

	/// <summary>
	/// Mask alpha when fully faded in; fades scale it, so halfway (tween 0.5) gives 0.375.
	/// </summary>
	float		m_fullFade = 0.75f;

	private static tStoreTutorial s_instance = null;
	public static tStoreTutorial Get()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
		ForceFadeOut();
		ClearTextActive();
	}

	void Start () 
	{
		
	}
	
	
	void Update () 
	{
		UpdateFade();
	}

	public void ClearTextActive()
	{
		for(int i=0; i<m_tutorialTexts.Length; ++i)
		{
			m_tutorialTexts[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// index must lie within m_tutorialTexts; texts are only hidden again through ClearTextActive.
	/// </summary>
	public void SetTextActive(int index)
	{
		m_tutorialTexts[index].gameObject.SetActive(true);
		m_tutorialTexts[index].MakeMyString();
	}

	void UpdateFade()
	{
		m_fadeState.Update();
		
		switch( (eFadeState)m_fadeState.GetMain() )
		{
		case eFadeState.Init:
			m_fadeState.SetMain((int)eFadeState.In);
			break;
			
		case eFadeState.FadeOut:
		{
			float tween = tUtils.Tween( m_fadeState.GetTime(), m_fadeOutTime );
			// A negative tween is taken as the fade's end: it is clamped to 1 so alpha lands
			// exactly on 0, and the state moves to Out.
			if( tween < 0.0f )
			{
				tween = 1.0f;
				m_fadeState.SetMain((int)eFadeState.Out);
			}
			
			for(int i=0; i<m_masks.Length; ++i)
			{
				Color col = m_masks[i].renderer.material.GetColor("_Color");
				col.a = (1.0f-tween) * m_fullFade;
				m_masks[i].renderer.material.SetColor("_Color", col);
			}
		}
			break;
			
		case eFadeState.Out:
			switch( m_fadeState.GetSub() )
			{
			case 0:
				// Runs once on entering Out: deactivates the masks and zeroes their alpha, then
				// moves to sub-step 1, which idles.
				for(int i=0; i<m_masks.Length; ++i)
				{
					m_masks[i].SetActive(false);
					Color col = m_masks[i].renderer.material.GetColor("_Color");
					col.a = 0.0f;
					m_masks[i].renderer.material.SetColor("_Color", col);
				}
				m_bFadeBusy = false;
				m_fadeState.IncSub();
				break;
			case 1:
				break;
			}
			break;
			
		case eFadeState.FadeIn:
		{
			// Out deactivated the masks, so they are reactivated once before the alpha ramps up.
			if( m_fadeState.GetSub() == 0 )
			{
				for(int i=0; i<m_masks.Length; ++i)
				{
					m_masks[i].SetActive(true);
				}
				m_fadeState.IncSub();
			}
			
			float tween = tUtils.Tween( m_fadeState.GetTime(), m_fadeInTime );
			if( tween < 0.0f )
			{
				tween = 1.0f;
				m_fadeState.SetMain((int)eFadeState.In);
			}
			
			for(int i=0; i<m_masks.Length; ++i)
			{
				Color col = m_masks[i].renderer.material.GetColor("_Color");
				col.a = tween * m_fullFade;
				m_masks[i].renderer.material.SetColor("_Color", col);
			}
		}
			break;
			
		case eFadeState.In:
			switch( m_fadeState.GetSub() )
			{
			case 0:
				for(int i=0; i<m_masks.Length; ++i)
				{
					Color col = m_masks[i].renderer.material.GetColor("_Color");
					col.a = m_fullFade;
					m_masks[i].renderer.material.SetColor("_Color", col);
				}
				
				m_bFadeBusy = false;
				
				m_fadeState.IncSub();
				break;
			case 1:
				break;
			}
			break;
		}
	}

	public void FadeIn()
	{
		m_bFadeBusy = true;
		m_fadeState.SetMain((int)eFadeState.FadeIn);
	}

	public void FadeOut()
	{
		m_bFadeBusy = true;
		m_fadeState.SetMain((int)eFadeState.FadeOut);
	}

	/// <summary>
	/// Jumps straight to Out with no timed fade and without setting m_bFadeBusy; the masks are
	/// hidden on the next Update.
	/// </summary>
	public void ForceFadeOut()
	{
		m_fadeState.SetMain((int)eFadeState.Out);
	}
}
