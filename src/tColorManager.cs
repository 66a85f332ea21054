/*
 * Holds a table of named UI colours, loads it from a local cache file and from a Parse.com object
 * matched by app name, and writes the colours into the "_Color" of the listed materials.
 * Initialize moves the state machine from Nothing to a cache load. After that, StartPlay can fetch
 * from Parse: a query callback advances the sub-state, fetched values are copied in and cached,
 * and the machine returns to Idle. Setting m_bSaveToParse while Idle writes the table to both
 * cache and Parse. Any step that changes colours sets m_bRefreshMaterials, and Update applies the
 * colours at the end of that frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.IO;
using Parse;

public class tColorManager : MonoBehaviour 
{
	static tColorManager	s_instance = null;

	private enum eState
	{
		Nothing,
		Initialize,
		LoadCache,
		LoadFromParse,
		Idle,
		SaveToParse,
	};


	public enum eColors
	{
		StoreTopBarBG,
		StoreTopBarFG,
		
		StoreBottomPanelBG,
		StoreBottomPanelFG,
		
		StoreCentrePanelBG,
		
		PreviewTopBarBG,
		PreviewTopBarFG,
		
		PreviewMainPanelBG,
		PreviewMainPanelFG,
		
		PreviewButtonBG,
		PreviewButtonFG,
		
		PackTopBarBG,
		PackTopBarFG,
		
		PackOwnedTopBarBG,
		PackOwnedTopBarFG
	};

	[System.Serializable]
	public class tColorEntry
	{
		public	string 	m_name;
		public	Color	m_color;
		
		public tColorEntry( string name, Color col )
		{
			m_name = name;
			m_color = col;
		}
	}

	[System.Serializable]
	public class tMaterialEntry
	{
		public Material 	m_material;
		public eColors		m_eColor;
	}
	
	/// <summary>
	/// Entries must stay in eColors order, since UpdateColors indexes this array by the enum value;
	/// each m_name is the key in both the cache file and the Parse object.
	/// </summary>
	public tColorEntry[] m_colors = new tColorEntry[]
	{
		new tColorEntry( "StoreTopBarBG", Color.black ),
		new tColorEntry( "StoreTopBarFG", Color.white ),
		
		new tColorEntry( "StoreBottomPanelBG", Color.black ),
		new tColorEntry( "StoreBottomPanelFG", Color.white ),
		
		new tColorEntry( "StoreCentrePanelBG", Color.white ),
		
		new tColorEntry( "PreviewTopBarBG", Color.black ),
		new tColorEntry( "PreviewTopBarFG", Color.white ),
		
		new tColorEntry( "PreviewMainPanelBG", Color.white ),
		new tColorEntry( "PreviewMainPanelFG", Color.black ),
		
		new tColorEntry( "PreviewButtonBG", Color.black ),
		new tColorEntry( "PreviewButtonFG", Color.white ),
		
		new tColorEntry( "PackTopBarBG", Color.black ),
		new tColorEntry( "PackTopBarFG", Color.white ),
		
		new tColorEntry( "PackOwnedTopBarBG", Color.white ),
		new tColorEntry( "PackOwnedTopBarFG", Color.black )
	};

	public tMaterialEntry[] m_materials;

	public string m_appName;
	
	public bool m_bDontLoad = false;
	public bool m_bSaveToParse = false;
	
	/// <summary>
	/// Starts true, so the first Update pushes these defaults to the materials before anything is
	/// loaded.
	/// </summary>
	public bool m_bRefreshMaterials = true;

	ParseObject m_parseObject;

	tState m_state = new tState();

	public void Initialize()
	{
		if ( m_state.GetMain() == (int)eState.Nothing )
		{
			m_state.SetMain( (int)eState.Initialize );
		}
	}

	/// <summary>
	/// Accepted only while Idle, so a fetch cannot start before the cache load or during a save.
	/// </summary>
	public void StartPlay()
	{
		if ( m_state.GetMain() == (int)eState.Idle )
		{
			m_state.SetMain( (int)eState.LoadFromParse );
		}
	}

	public static tColorManager Get()
	{
		return( s_instance );
	}

	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad( gameObject );
	}

	// Update is called once per frame
	void Update () 
	{
		m_state.Update();

		switch( m_state.GetMain() )
		{
			case (int)eState.Nothing:
			{
				break;
			}

			case (int)eState.Initialize:
			{
				LoadFromCache();

				m_bRefreshMaterials = true;

				m_state.SetMain( (int)eState.Idle );
				break;
			}

			case (int)eState.LoadFromParse:
			{
				if ( !m_bDontLoad )
				{
					// Sub 0 starts the query and moves to 1, where Update waits; the query's
					// completion callback moves it to 2.
					switch( m_state.GetSub() )
					{
						case 0:
						{
							LoadFromParse();
							m_state.IncSub();
							break;
						}
						
						case 1:
						{
							//	do nothing while found out from parse..
							break;
						}
						
						case 2:
						{
							// Null means no matching entry or a failed query, so the current
							// colours stay; otherwise only keys present on the object overwrite
							// colours.
							if ( m_parseObject != null )
							{
								for ( int i = 0; i < m_colors.Length; i++ ) 
								{
									if ( m_parseObject.ContainsKey( m_colors[i].m_name ) )
									{
										string szData = m_parseObject.Get<string>( m_colors[i].m_name );
										m_colors[i].m_color = GetColorFromString( szData );
									}
								}
								
								SaveToCache();
								m_bRefreshMaterials = true;
							}

							m_state.SetMain( (int)eState.Idle );
							break;
						}
					}
				}
				else
				{
					// With m_bDontLoad set nothing is fetched, but the materials are still
					// refreshed.
					m_bRefreshMaterials = true;
					m_state.SetMain( (int)eState.Idle );
				}
				break;
			}
		
			case (int)eState.Idle:
			{
				if ( m_bSaveToParse )
				{
					m_state.SetMain( (int)eState.SaveToParse );
				}
				break;
			}

			case (int)eState.SaveToParse:
			{
				switch( m_state.GetSub() )
				{
					case 0:
					{
				  		SaveToCache();
						SaveToParse();
						m_state.IncSub();
						break;
					}
					
					case 1:
					{
						// The save is not awaited; the machine holds here for over a second of
						// m_state time before clearing the flag and returning to Idle.
						if ( m_state.GetTime() > 1.0f )
						{
							m_bSaveToParse = false;
							m_state.SetMain( (int)eState.Idle );
						}
						break;
					}
				}
				break;
			}
		}

		if ( m_bRefreshMaterials )
		{
			UpdateColors();
		}
	}

	void UpdateColors()
	{
		for ( int i = 0; i < m_materials.Length; i++ )
		{
			Material mat = m_materials[i].m_material;
			if ( mat != null )
			{
				Color col = m_colors[ (int) m_materials[i].m_eColor ].m_color;
				mat.SetColor( "_Color", col );
			}
		}

		m_bRefreshMaterials = false;
	}

	void LoadFromParse()
	{
		m_parseObject = null;

		//	try and find entry in parse.com
		ParseQuery<ParseObject> query = ParseObject.GetQuery("PackStoreColors")
		.WhereEqualTo( "appName", m_appName );

		// If several objects match, the loop leaves the last one; the sub-state advances on
		// success and failure alike.
		query.FindAsync().ContinueWith( ( task ) => 
		{
			// A failed query (offline) finds no entry.
			IEnumerable<ParseObject> results = ( task.IsFaulted || task.IsCanceled ) ? new ParseObject[0] : task.Result;
			foreach ( ParseObject result in results )
			{
				m_parseObject = result;
			}

			m_state.IncSub();
		});
	}

	void SaveToParse()
	{
		//	create if not found
		if ( m_parseObject == null )
		{
			// Without an object from an earlier fetch a new one is created, so saving before any
			// fetch adds a new entry.
			m_parseObject = new ParseObject("PackStoreColors");
		}

		m_parseObject["appName"] = m_appName;
		
		for ( int i = 0; i < m_colors.Length; i++ )
		{
			m_parseObject[ m_colors[i].m_name ] = CreateColorString( m_colors[i].m_color );
		}

		//	only have one instance.. so do we really need the callback?
		m_parseObject.SaveAsync();
	}

	void SaveToCache()
	{
		string szData = "{\n";
		for ( int i = 0; i < m_colors.Length; i++ )
		{
			string comma = ( i == m_colors.Length-1 ) ? string.Empty : ",";
			// Writes one "name": "r,g,b,a" pair per line, with a comma after every pair but the
			// last, in the form LoadFromCache reads back through SimpleJSON.
			szData += "\"" + m_colors[i].m_name + "\": \"" + CreateColorString( m_colors[i].m_color ) + "\""+ comma + "\n";
		}
		szData += "}\n";

		string filename = Application.persistentDataPath + "/Colors.txt";
		File.WriteAllText( filename, szData );
	}

	bool LoadFromCache()
	{
		bool bLoadedFromCache = false;

		if ( !m_bDontLoad )
		{
			string data = string.Empty;

			//	build string from data
			string filename = Application.persistentDataPath + "/Colors.txt";
			if ( File.Exists( filename ) )
			{
				data = File.ReadAllText( filename );

				var fields = JSON.Parse( data );

				for ( int i = 0; i < m_colors.Length; i++ )
				{
					// When the file exists every entry is overwritten, and a value that is null or
					// not four comma-separated parts makes that colour black.
					string szData = fields[ m_colors[i].m_name ]; 
					m_colors[i].m_color = GetColorFromString( szData );
				}

				bLoadedFromCache = true;
			}
		}
		return bLoadedFromCache;
	}

	string CreateColorString( Color col )
	{
		string szData = string.Empty;

		// Each channel is scaled to 0–255 and truncated, not rounded: Color(1, 0.5, 0, 1) gives
		// "255,127,0,255", and green reads back as 127/255 ≈ 0.498.
		szData += ( (int)(col.r * 255.0f) ).ToString() + ",";
		szData += ( (int)(col.g * 255.0f) ).ToString() + ",";
		szData += ( (int)(col.b * 255.0f) ).ToString() + ",";		
		szData += ( (int)(col.a * 255.0f) ).ToString();

		return szData;
	}

	Color GetColorFromString( string szCol )
	{
		Color col = Color.black;
		if ( szCol != null )
		{
			// Any other part count gives opaque black; a part that is not an integer makes
			// int.Parse throw.
			string[] cols = szCol.Split( new char[] { ',' } );
			if ( cols.Length == 4 )
			{
				float r = int.Parse( cols[0] )/255.0f;
				float g = int.Parse( cols[1] )/255.0f;
				float b = int.Parse( cols[2] )/255.0f;
				float a = int.Parse( cols[3] )/255.0f;

				col = new Color( r, g, b, a );
			}
		}

		return col;
	}
}
