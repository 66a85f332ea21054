/*
 * Loads a CSV table of string IDs and their translations into a dictionary and returns the text
 * for the current app language. Awake parses the table and takes the language from the system
 * setting. GetLocalizedString then reads that language's column for an ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class tLocalizedItem 
{
	public	string[]	m_langs;
}

public class tLocalization : MonoBehaviour 
{
	public TextAsset	m_csv;

	static tLocalization	s_instance = null;
	
	public enum eAppLang
	{
		English = 0,
		Description,
		French,
		Italian,
		German,
		Spanish,
		Swedish,
		Norweign,
		Max,
	};

	eAppLang	m_appLang = eAppLang.English;
	
	/// <summary>
	/// Both arrays are indexed by eAppLang and must keep its order.
	/// </summary>
	string[]	m_appLangStrings = new string[] { "English", "Description", "French", "Italian", "German", "Spanish", "Swedish", "Norweign" };
	string[]	m_appLangShort 	 = new string[] { "en", 	"--", 			 "fr", 	  "it", 	 "de", 	   "es", 	  "sv", 	   "nb" };
	
	Dictionary< string, tLocalizedItem > m_stringMap = new Dictionary< string, tLocalizedItem >();

	public int GetNumAppLangs()
	{
		return (int)eAppLang.Max;
	}
	
	public string GetAppLangString( int lang )
	{
		return m_appLangStrings[ lang ];
	}

	public string GetAppLangString( )
	{
		return m_appLangStrings[ (int)m_appLang ];
	}

	public string GetAppLangShort( int lang )
	{
		return m_appLangShort[ lang ];
	}

	public string GetAppLangShort( )
	{
		return m_appLangShort[ (int)m_appLang ];
	}
	
	public eAppLang GetAppLang()
	{
		return m_appLang;
	}
	
	public static tLocalization Get()
	{
		return( s_instance );
	}
	
	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad( gameObject );
		
		// load data from csv file
		LoadLocalization();
		
		eAppLang lang = GetLanguageFromSystem();
				
		// set up localization engine
		SetLanguage( lang );
	}
	
	eAppLang GetLanguageFromSystem()
	{		
		eAppLang appLang = eAppLang.English;

		// Only French, Italian, German and Spanish are detected; every other system language,
		// Swedish and Norwegian included, gives English, though SetLanguage can still choose them.
		switch( Application.systemLanguage )
		{
			case SystemLanguage.French:		appLang = eAppLang.French;		break;
			case SystemLanguage.Italian:	appLang = eAppLang.Italian;		break;
			case SystemLanguage.German:		appLang = eAppLang.German;		break;
			case SystemLanguage.Spanish:	appLang = eAppLang.Spanish;		break;
			default:						appLang = eAppLang.English;		break;
		}	

		return appLang;
	}
	
	public void SetLanguage( eAppLang lang )
	{
		m_appLang = lang;
	}
	
	void LoadLocalization()
	{
		m_stringMap.Clear();
		
		string csvText = m_csv.text.Replace( "\r", string.Empty );

		string[] lines = csvText.Split( '\n' );
		for ( int l = 0; l < lines.Length; l++ )
		{
			string line = lines[l];

			bool bQuoted = false;
			for ( int i = 0; i < line.Length; i++ )
			{
				// Commas inside quotes become tabs so the split below keeps quoted text in one
				// field, and the one-for-one swap keeps i valid; a tab already in the text also
				// ends up as a comma.
				if ( line[i] == '"' ) bQuoted = !bQuoted;
				
				if ( ( bQuoted ) && ( line[i] == ',' ) )
				{
					string line1 = line.Substring( 0, i );
					string line2 = line.Substring( i+1, line.Length-( i+1 ) );
					line = line1 + "\t" + line2;
				}
			}
			line = line.Replace( "\"", string.Empty );

			string[] ss = line.Split( ',' );
			for ( int i = 0; i < ss.Length; i++ )
			{
				string s = ss[i].Replace( "\\n", "\n" );
				s = s.Replace( "’", "'" );
				ss[i] = s.Replace( "\t", "," );
			}
			
			tLocalizedItem item = new tLocalizedItem();
			item.m_langs = new string[ (int)eAppLang.Max ];

			// A row is kept only with a non-empty key and exactly nine fields, the key then one
			// per eAppLang value including Description; a repeated key makes Dictionary.Add throw.
			if ( ( ss.Length == ( 1+(int)eAppLang.Max ) ) && ( ss[0] != string.Empty ) )
			{		
				for ( int i = 0; i <(int)eAppLang.Max ; i++ )
				{
					item.m_langs[i] = ss[i+1];
				}

				m_stringMap.Add( ss[0], item );
			}
		}
	}
	
	public string GetLocalizedString( string strID )
	{	
		if ( strID == null ) 
		{
			return null;
		}
		
		if ( strID.Length == 0 )
		{
			return strID;
		}
		
		if ( m_stringMap.ContainsKey( strID ) )
		{
			return m_stringMap[ strID ].m_langs[ (int)m_appLang ];
		}
		
		// Unknown IDs come back wrapped, so "Play" gives "****Play****".
		return( "****" + strID + "****" );
	}
}
