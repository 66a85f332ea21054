/*
 * Keeps the leaderboard entries and the local player's position in them. While Open, it fetches
 * profile pictures one entry at a time. DoWeNeedPics asks tSocialManager for the first missing
 * picture URL. RequestingURL polls for the answer, and LoadingPic downloads the image and returns
 * to Open for the next entry. Changes set m_bHasChanged, which readers check and clear through the
 * HasChanged overloads.
 */
using UnityEngine;
using System.Collections.Generic;

public class tLeaderboardManager : MonoBehaviour
{
	/// <summary>
	/// Registers the singleton returned by Get and keeps it across scene loads.
	/// </summary>
	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad( gameObject );
	}

	void Update()
	{		
		m_state.Update();

		switch( (eState)m_state.GetMain() )
		{
			case eState.Closed:
				break;	

			case eState.Open:
				DoWeNeedPics();
				break;

			case eState.RequestingURL:
				{
					string pictureURL = tSocialManager.Get().GetPicURL();
					// A null URL means the social request has not answered yet, so this state
					// polls again next frame.
					if( pictureURL != null )
					{
						// The entry keeps its answer, so it is asked for once; "NULL" (no picture) moves on.
						m_loadingEntry.m_pictureURL = pictureURL;
						if( pictureURL != "NULL" )
						{
							m_picWWW = new WWW( pictureURL );

							m_state.SetMain( (int)eState.LoadingPic );
						}
						else
						{
							m_state.SetMain( (int)eState.Open );
						}
					}
				}
				break;

			case eState.LoadingPic:			
				if( m_picWWW.isDone == true )
				{
					// The image is copied into a new texture only when the download produced one.
					// Either way the download is dropped and the next entry is looked for.
					if( m_picWWW.texture != null )
					{
						Texture2D profilePic = tUtils.NewTexture();
						m_picWWW.LoadImageIntoTexture( profilePic );

						if( m_loadingEntry != null )
							m_loadingEntry.m_profilePic = profilePic;
						m_bHasChanged = true;
					}

					m_picWWW = null;
					m_state.SetMain( (int)eState.Open );
				}

				break;
		}
	}
	public enum eState
	{
		Closed = 0,
		Open,
		RequestingURL,
		LoadingPic		
	}

	private static tLeaderboardManager s_instance = null;

	private int m_playerPosition = 0;
	/// <summary>
	/// Dirty flag set by any change to entries or pictures. Readers clear it with
	/// HasChanged(false).
	/// </summary>
	private bool m_bHasChanged = false;

	/// <summary>
	/// The entry whose picture URL or image is being fetched.
	/// </summary>
	private tLeaderboardEntry m_loadingEntry = null;
	private WWW m_picWWW = null;

	private List<tLeaderboardEntry> m_entries = new List<tLeaderboardEntry>();

	private tState m_state = new tState();

	public bool HasChanged()
	{
		return m_bHasChanged;
	}

	public void HasChanged( bool bHasChanged )
	{
		m_bHasChanged = bHasChanged;
	}

	public int GetNumEntries()
	{
		return m_entries.Count;
	}

	public tLeaderboardEntry GetEntry( int index )
	{
		return m_entries[index];
	}

	public int GetPlayerPosition()
	{
		return m_playerPosition;
	}

	public void Open()
	{
		m_state.SetMain( (int)eState.Open );
	}

	public void Close()
	{
		m_state.SetMain( (int)eState.Closed );
	}

	public static tLeaderboardManager Get()
	{
		return s_instance;
	}

	/// <summary>
	/// Starts a fetch for the first entry that has neither a picture nor a recorded URL, then stops
	/// scanning. Once every entry has a URL, the state stays Open and nothing more is requested.
	/// </summary>
	void DoWeNeedPics()
	{
		for( int i = 0; i < m_entries.Count; i++ )
		{
			tLeaderboardEntry entry = m_entries[i];

			if( entry.m_profilePic == null && entry.m_pictureURL == null )
			{
				m_loadingEntry = entry;

				if( entry.m_pictureURL == null )
				{	
					tSocialManager.Get().RequestProfilePicURL( entry.m_id );
					m_state.SetMain( (int)eState.RequestingURL );
				}

				break;
			}
		}
	}	
	
	public void ClearEntries()
	{
		m_entries.Clear();
		// -1 means the player is not in the list.
		m_playerPosition = -1;
		m_bHasChanged = true;
	}

	/// <summary>
	/// Replaces an entry with the same ID in place, keeping its position, or appends a new one. If
	/// it is the player's entry, its index becomes the player position until SortList recomputes
	/// it.
	/// </summary>
	public void AddEntry( tLeaderboardEntry entry )
	{
		tLog.Log( tLog.eType.Leaderboard, "Add Leader - " + entry.m_name );

		int index = -1;

		for( int i = 0; i < m_entries.Count; i++ )
		{
			if( m_entries[i].m_id == entry.m_id )
			{
				index = i;
				m_entries[i] = entry;
				break;
			}
		}

		if( index == -1 )
		{
			index = m_entries.Count;
			m_entries.Add( entry );
		}

		if( entry.m_id == tPlayer.Get().GetSocialID() )
		{
			m_playerPosition = index;
		}

		m_bHasChanged = true;
	}

	/// <summary>
	/// Sorts by descending score through tLeaderboardEntry.CompareTo, then finds the player's new
	/// index. Because positions shift, it must run after entries are added for the position to
	/// match the displayed order.
	/// </summary>
	public void SortList()
	{
		m_entries.Sort();

		m_playerPosition = -1;

		string playerID = tPlayer.Get().GetSocialID();
		for( int i = 0; i < m_entries.Count; i++ )
		{
			if( m_entries[i].m_id == playerID )
			{
				m_playerPosition = i;
			}
		}

		m_bHasChanged = true;
	}

}
