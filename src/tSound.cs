/*
 * Manages the game's audio as a scene-persistent singleton. Music plays looped on one lazily
 * created AudioSource, with an optional linear fade-out in Update. Sound effects use a pool of
 * four AudioSources assigned by priority, and voice clips are queued and started one at a time by
 * Update. Every source lives on a scene-persistent GameObject placed at the main camera when first
 * needed. Music, effect and voice requests are dropped while tPlayer reports sound off.
 */
using PreviewLabs;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class tSound : MonoBehaviour {
	//Enums for game Sound IDs
	public enum eMusic { None = -1,}
	/// <summary>
	/// Enum values index the inspector arrays directly, so m_sfxClips must follow this order.
	/// </summary>
	public enum eSfx { None = -1,
			      		AddCoin,
			      		PopupAppear,
			      		PopupDisappear,
			      		TilesPairing,
			      		TilesDealing,
			      		Correct,
			      		DifficultyAppear,
			      		DifficultyDisappear,
			      		MakeMoveHint,
			      		Select,
			      		Shuffle,
			      		Undo,
			      		PuzzleComplete,
			      		Wrong,
			      		FinishPack}
	public enum eVoice { None = -1,}

	//Enums
	public enum ePriority {Low, Med, High, Interrupt, Queue, Ignore}

	/// <summary>
	/// One playback slot: its source, the play counter at start, and the priority that started it.
	/// </summary>
	class tPlayingSound
	{
		public AudioSource m_audioSource;
		public int m_playcount;
		public ePriority m_priority;
	}
	//Inspector - Music
	public tAudioElement[] m_musicClips;
	//Inspector - sound effects
	public tAudioElement[] m_sfxClips;
	//Inspector - voice files
	public tAudioElement[] m_voiceClips;
	//Parameters
	private float m_musicFadeSpeed = -1.0f;
	private const int m_maxClips = 4;
	//Members
	private int m_playCount = 0;
	/// <summary>
	/// Slots are created lazily by GetFreeSlot, so entries may be null before the first effect
	/// plays.
	/// </summary>
	private tPlayingSound[] m_playingSounds = new tPlayingSound[m_maxClips];
	private tPlayingSound m_playingVoice = null;
	private AudioSource m_musicInstance = null;
	private float m_musicVolumeNow = 0;
	private List<tAudioElement> m_voiceQueue = new List<tAudioElement>();

	//---------------------Singleton-----------------------
	private static tSound s_instance = null;
	// Note: if we don't want to generate a useless object
	// we can create the instance at the first call to get
	public static tSound Get()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	// Use this for initialization
	void Start () {
	}

	void Update()
	{
		if (m_musicInstance != null && m_musicFadeSpeed > 0.0f)
		{
			// Fades linearly; at zero the music stops and the fade switches off.
			m_musicVolumeNow -= tGameTime.Get().Delta() * m_musicFadeSpeed;
			if (m_musicVolumeNow <= 0.0f)
			{
				m_musicVolumeNow = 0.0f;
				m_musicFadeSpeed = -1.0f;
				m_musicInstance.Stop();
			}
			else
			{
				m_musicInstance.volume = m_musicVolumeNow;
			}
		}

		//Voice files
		if (m_voiceQueue.Count > 0 && !IsVoicePlaying())
		{
			if (m_playingVoice == null)
				m_playingVoice = new tPlayingSound();

			if (m_playingVoice.m_audioSource == null)
			{
				GameObject obj = new GameObject("voice audio");
				DontDestroyOnLoad(obj);
				obj.transform.position = Camera.main.transform.position;	
				m_playingVoice.m_audioSource = obj.AddComponent(typeof(AudioSource)) as AudioSource;
			}

			tAudioElement element = m_voiceQueue[0];
			m_playingVoice.m_audioSource.clip = element.m_clip;
			m_playingVoice.m_audioSource.volume = element.m_volume;
			m_playingVoice.m_audioSource.pitch = 1.0f;
			m_playingVoice.m_audioSource.Play();
			
			m_voiceQueue.RemoveAt(0);
		}
	}

	//Music
	public void PlayMusic(eMusic musicID)
	{
		if (tPlayer.Get().GetSfxOn())
		{
			// Music always loops, whatever the element's own loop flag says.
			tAudioElement element = m_musicClips[(int)musicID];
			if (m_musicInstance == null)
			{
				GameObject obj = new GameObject("Music Instance");
				DontDestroyOnLoad(obj);
				obj.transform.position = Camera.main.transform.position;	
				m_musicInstance = obj.AddComponent(typeof(AudioSource)) as AudioSource;
			}
			m_musicInstance.clip = element.m_clip;
			m_musicVolumeNow = element.m_volume;
			m_musicFadeSpeed = -1.0f;
			m_musicInstance.volume = m_musicVolumeNow;
			m_musicInstance.loop = true;
			m_musicInstance.Play();
		}
	}

	public void PauseMusic(bool bPause)
	{
		if (m_musicInstance != null)
		{
			if (bPause)
			{
				m_musicInstance.Pause();
			}
			else
			{
				m_musicInstance.Play();
			}
		}
	}
	
	public void FadeOutMusic(float duration)
	{
		// Speed is the current volume divided by duration, e.g. volume 0.8 over 2 seconds fades at
		// 0.4 per second. A duration of 0 with a positive volume gives an infinite speed, so the
		// next Update stops the music.
		m_musicFadeSpeed = m_musicVolumeNow / duration;
	}

	//Sound effects
	public void PlaySFX(eSfx soundID, ePriority pri)
	{
		PlaySFX(soundID, pri, 1.0f);
	}

	public void PlaySFX(eSfx soundID, ePriority pri, float pitch)
	{
		if (tPlayer.Get().GetSfxOn())
		{
			tAudioElement element = m_sfxClips[(int)soundID];
			if(element != null)
			{
				int slotID = GetFreeSlot(pri);
				// With no slot available the effect is dropped.
				if (slotID != -1)
				{
					tPlayingSound ps = m_playingSounds[slotID];
					ps.m_audioSource.clip = element.m_clip;
					ps.m_audioSource.volume = element.m_volume;
					ps.m_audioSource.pitch = pitch;
					ps.m_audioSource.loop = element.m_loop;
					ps.m_audioSource.Play();
					ps.m_playcount = m_playCount;
					ps.m_priority = pri;
					m_playCount++;
				}
			}
		}
	}

	public void StopSFX(eSfx soundID, int duration)
	{
		for (int n=0; n < m_maxClips; n++)
		{
			if (m_playingSounds[n] != null)
			{
				// Matches by clip, so every slot playing that clip is stopped.
				if (m_playingSounds[n].m_audioSource.clip == m_sfxClips[(int)soundID].m_clip)
				{
					m_playingSounds[n].m_audioSource.Stop();
				}
			}
		}
	}

	//Voice files
	public void PlayVoice(eVoice soundID, ePriority pri)
	{
		if (tPlayer.Get().GetSfxOn())
		{
			tAudioElement element = m_voiceClips[(int)soundID];
			if(element != null)
			{
				// Interrupt stops the current voice and replaces the queue. Queue appends. Ignore
				// adds only when no voice is playing. Low, Med and High do nothing here.
				switch(pri)
				{
				case ePriority.Interrupt:
					StopVoice();
					m_voiceQueue.Clear();
					m_voiceQueue.Add(element);
					break;
					
				case ePriority.Queue:
					m_voiceQueue.Add(element);
					break;
					
				case ePriority.Ignore:
					if (!IsVoicePlaying())
					{
						m_voiceQueue.Add(element);
					}
					break;
				}
			}
		}
	}
	
	public void StopVoice()
	{
		if (m_playingVoice != null)
		{
			// m_playingVoice and its source exist only after Update has started a voice.
			m_playingVoice.m_audioSource.Stop();
		}
	}
	
	public bool IsVoicePlaying()
	{
		bool bRet = false;
		if (m_playingVoice != null)
		{
			bRet = m_playingVoice.m_audioSource.isPlaying;
		}
		return bRet;
	}
	
	//Get a sfx slot to play 
	//- Priority will allow to overwrite a lesser
	//  priority sound
	private int GetFreeSlot(ePriority pri)
	{
		int slotID = -1;
		//Find a free slot
		for (int n=0; n < m_maxClips; n++)
		{
			//Create a playing sound if nececcasry
			if (m_playingSounds[n] == null)
			{
				m_playingSounds[n] = new tPlayingSound();
			}

			//create a audio source if nececcary
			if (m_playingSounds[n].m_audioSource == null)
			{
				GameObject obj = new GameObject("One shot audio");
				DontDestroyOnLoad(obj);
				obj.transform.position = Camera.main.transform.position;	
				m_playingSounds[n].m_audioSource = obj.AddComponent(typeof(AudioSource)) as AudioSource;
			}

			// A finished or never-used source counts as free.
			if (m_playingSounds[n].m_audioSource.isPlaying == false)
			{
				slotID = n;
				break;
			}
		}

		//If there is not an empty slot look for the lowest priority
		if (slotID == -1)
		{
			ePriority lowestFound = pri;
			for (int n=0; n < m_maxClips; n++)
			{
				if (m_playingSounds[n].m_priority < lowestFound)
				{
					lowestFound = m_playingSounds[n].m_priority;
					slotID = n;
				}
			}

			//If one was found stop that sound
			if (slotID != -1)
			{
				m_playingSounds[slotID].m_audioSource.Stop();
			}
		}

		return slotID;
	}

	public bool IsSFXPlaying(eSfx soundID)
	{
		for (int n=0; n < m_maxClips; n++)
		{
			if (m_playingSounds[n] != null)
			{
				if (m_playingSounds[n].m_audioSource.clip == m_sfxClips[(int)soundID].m_clip && m_playingSounds[n].m_audioSource.isPlaying)
				{
					return true;
				}
			}
		}

		return false;
	}
}
