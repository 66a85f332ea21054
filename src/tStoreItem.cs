/*
 * Holds one store pack: its id, texts with per-language overrides, zero-based grid row and column,
 * price, and the URLs of its preview picture and zip. An item is built from a Parse Store row by
 * Init(ParseObject), or from the local cache by Init(JSONNode), which reads the text CreateJSON
 * writes. Icons come from <id>.png in the pack-pictures folder, from Resources, or from bytes
 * passed to SetIconData and unpacked by UnpackIconData. SetPicRequired loads or frees them. Pack
 * and preview downloads run through one WWW field, started by the Start methods and polled by the
 * Wait methods.
 */
using System;
using UnityEngine;
using Parse;
using SimpleJSON;
using System.IO;

/// <summary>
/// When we load in the store packs, each one is set up as a tStoreItem
/// </summary>
public class tStoreItem: IComparable<tStoreItem>
{
	private	int			    m_packID = 0;
	private string			m_title = string.Empty;
	private string 			m_description = string.Empty;
	private string[]    m_locTitle = null;
	private string[]    m_locDescription = null;
	private	int			    m_row = 0;
	private	int			    m_column = 0;
	private	int			    m_purchaseType = 0;  // 0 = free, 1 = coins
	private	int			    m_coins = 0;
	private string      m_regionAvailable = null;
	private string      m_regionDenied = null;
	private string      m_languageAvailable = null;
	private int			    m_publish = 0;
	private string 		  m_previewURL = null;
	private string 		  m_zipURL = null;
	private	bool		    m_bHasIcon = false;
	private	bool		    m_bIconIsResource = false;
	private	Texture2D	  m_icon = null;
	private	Texture2D	  m_preview = null;
	private	string		  m_jsonStr = null;
	private	byte[]		  m_iconData = null;
	private	bool		    m_bPicRequired = false;
	private	WWW			    m_fileWWW = null;

	/// <summary>
	/// GetTitle and GetDescription index the localized arrays by the integer value of the app
	/// language, so entry i here is used when that value is i. The same keys, with _title and
	/// _description appended, name the Parse and JSON fields.
	/// </summary>
	static private	string[]		m_langs = new string[]  { "en", "enus", "fr", "it", "de", "es", "sv", "nb" };
	public int   GetRow()         { return m_row; }
	public int   GetColumn()      { return m_column; }
	public int   GetPackID()      { return m_packID; }
	public string GetPreviewURL() { return m_previewURL; }
	public Texture2D GetPreview() { return m_preview; }
	public int GetCoins()         { return ( IsFree() ) ? 0 : m_coins; }
	public bool  HasIcon()        { return m_bHasIcon; }
	public bool  IsFree() { return m_purchaseType==0; }
	public void  SetIconData(byte [] bytes) { m_iconData = bytes; }
	public bool  IconIsResource() { return m_bIconIsResource; }
	/// <summary>
	/// Falls back to m_title when there are no localized titles, the language value is beyond the
	/// array, or that entry is null.
	/// </summary>
	public string GetTitle()
	{
		tLocalization.eAppLang    appLang = tLocalization.Get().GetAppLang();
		if( m_locTitle!=null && (int)appLang < m_locTitle.Length && m_locTitle[(int)appLang] != null )
		{
			return m_locTitle[(int)appLang];
		}
		return m_title;
	} 
	public string GetDescription()
	{ 
		tLocalization.eAppLang    appLang = tLocalization.Get().GetAppLang();
		if( m_locDescription!=null && (int)appLang < m_locDescription.Length && m_locDescription[(int)appLang] != null )
		{
			return m_locDescription[(int)appLang];
		}
		return m_description;
	}
	public Texture2D GetIcon() 
	{ 
		if( m_icon != null )
		{
			return m_icon;
		}
		return tPackManager.Get().GetBlankPackTexture();
	}
	public Texture2D   GetIconRaw()                { return m_icon; }

	/// <summary>
	/// True loads the icon from disk or Resources if none is held. False destroys a held icon
	/// unless it is the shared blank texture or a Resources asset, then forgets it.
	/// </summary>
	public void SetPicRequired( bool bPicRequired )
	{
		m_bPicRequired = bPicRequired;
		if( m_bPicRequired )
		{
			if( m_icon == null )
			{
				LoadLocalPicture(true);
			}
		}
		else
		{
			if( m_icon != null )
			{
				if( m_icon != tPackManager.Get().m_blankPackTexture && !m_bIconIsResource )
				{
					GameObject.Destroy(m_icon);
				}
			}
			m_icon = null;
		}
	}
    /// <summary>
    /// Returns 1 when packId is positive, the region fields admit the app language, and both the
    /// preview image and the pack file exist. It returns 0 otherwise, and -1 when any read throws.
    /// A language mismatch only sets the row to -1 and does not change the result.
    /// </summary>
    public int Init(ParseObject po)
    {
    	int retVal = 0;
    	try
    	{
    		int packid = -1;
    		if( po.ContainsKey("packId") )
    		{
    		   packid = po.Get<int>("packId");
    		}
    		if( packid > 0 )
    		{
				m_packID = packid;
				m_title = po.Get<string>("title");
				m_description = po.Get<string>("description");
				m_locTitle = new string[m_langs.Length];
				m_locDescription = new string[m_langs.Length];
				for( int i = 0; i < m_langs.Length; i++ )
				{
					if( po.ContainsKey(m_langs[i] + "_title") )
					{
						m_locTitle[i] = po.Get<string>(m_langs[i] + "_title");
					}
					if( po.ContainsKey(m_langs[i] + "_description") )
					{
						m_locDescription[i] = po.Get<string>(m_langs[i] + "_description");
					}					
				}												
				m_row = po.Get<int>("rowNum") - 1; // they come in 1 to 5
				m_column = po.Get<int>("colNum") - 1; // they come in 1 to 5
				m_purchaseType = po.Get<int>("purchaseType");
				m_coins = po.Get<int>("coins");
				m_regionAvailable = (po.ContainsKey("regionPublishAvailable")) ? po.Get<string>("regionPublishAvailable") : string.Empty;
				m_regionDenied = (po.ContainsKey("regionPublishDenied")) ? po.Get<string>("regionPublishDenied") : string.Empty;
				m_languageAvailable = (po.ContainsKey("languageAvailable")) ? po.Get<string>("languageAvailable") : string.Empty;
				string appLang = tLocalization.Get().GetAppLangShort();
				// Needs the short code followed by a comma: "en,fr," matches "fr", but "en,fr"
				// does not.
				if( !m_languageAvailable.Contains(appLang+",") )
				{
					m_row = -1; // this store item does not belong on the imposter
				}
				// The region fields are matched against the same short language code. "any" admits
				// every language that is not in the denied list.
				if( ( m_regionAvailable.Contains(appLang) || m_regionAvailable.Contains("any") ) && !m_regionDenied.Contains(appLang) )
				{
					if( po.ContainsKey("packPreviewImage") && po.ContainsKey("packfile") )
					{
						retVal = 1;
					}
				}
				if( retVal == 1 )
				{
					ParseFile previewFile = po.Get<ParseFile>("packPreviewImage");
					m_previewURL = previewFile.Url.AbsoluteUri;
					ParseFile zipFile = po.Get<ParseFile>("packfile");
					m_zipURL = zipFile.Url.AbsoluteUri;
					// get the icon info, and the download running for it, from an existing pack if any
					tStoreItem existingItem = tPackManager.Get().GetStoreItemFromID(m_packID);
					if( existingItem != null )
					{
						m_bHasIcon = existingItem.HasIcon();
						m_icon = existingItem.GetIconRaw();
						m_bIconIsResource = existingItem.IconIsResource();
						m_fileWWW = existingItem.m_fileWWW;
					}
				}
			}
		}
		catch( Exception )
		{
			retVal = -1;
		}
 		return retVal;
    }
	/// <summary>
	/// Turns the bytes given to SetIconData into the icon and saves them as &lt;id&gt;.png. The
	/// bytes are dropped and true is returned even when loading or saving threw, which is only
	/// logged. False means there were no bytes.
	/// </summary>
	public bool UnpackIconData()
	{
		bool retVal = false;
		// save and convert the jpeged picture...
		if( m_iconData != null )
		{
			try
			{
				m_icon = tUtils.NewTexture(false);
				m_icon.LoadImage(m_iconData);
				m_bIconIsResource = false;
				m_bHasIcon = true;
				string path = tPackManager.Get().GetPackPicsPath() + "/" + m_packID.ToString() + ".png";
				File.WriteAllBytes(path,m_iconData);
			}
			catch (Exception e)
			{
				tLog.Log(tLog.eType.Error,"UnpackIconData Error: " + e.Message );
			}
			m_iconData = null;
			retVal = true;
		}
		return retVal;
	}
	/// <summary>
	/// Rebuilds an item from an entry written by CreateJSON. Row and column are read unshifted,
	/// since they were saved already zero-based. The icon is flagged present whether or not the
	/// file exists, and is loaded only by SetPicRequired(true). The method always returns true.
	/// </summary>
	public bool Init( JSONNode json )
	{
		bool retVal = false;
		m_packID = json["packID"].AsInt;
		m_title = json["title"];
		m_description = json["description"];
		m_locTitle = new string[m_langs.Length];
		m_locDescription = new string[m_langs.Length];
		for( int i = 0; i < m_langs.Length; i++ )
		{
			// CreateJSON writes a missing entry as an empty string, which reads back as missing.
			string title = json[m_langs[i] + "_title"], description = json[m_langs[i] + "_description"];
			m_locTitle[i] = string.IsNullOrEmpty(title) ? null : title;
			m_locDescription[i] = string.IsNullOrEmpty(description) ? null : description;
		}										
		m_coins = json["coins"].AsInt;
		m_purchaseType = json["purchaseType"].AsInt;
		m_row = json["rowNum"].AsInt;
		m_column = json["colNum"].AsInt;
		m_previewURL = json["previewURL"];
		m_zipURL = json["zipURL"];
		LoadLocalPicture(false);
		m_bHasIcon = true;
		retVal = true;
		return retVal;
	}
	/// <summary>
	/// Builds one entry of the form "id": { ... }, with a comma after the closing brace. Every Add
	/// call ends with a comma and a newline, so cutting the last two characters removes the final
	/// pair before the brace.
	/// </summary>
	public string CreateJSON()
	{
		m_jsonStr = "\"" + m_packID.ToString() + "\": {\n";
		JSONAddInt("packID",m_packID);
		JSONAddString("title",m_title);
		// Quotes become ' and newlines are removed from the description, in the field itself.
		m_description = m_description.Replace("\"","'");
		m_description = m_description.Replace("\n",string.Empty);
		JSONAddString("description",m_description);
		for( int i = 0; i < m_langs.Length; i++ )
		{
			JSONAddString(m_langs[i] + "_title",m_locTitle[i]);
			JSONAddString(m_langs[i] + "_description",m_locDescription[i]);
		}										
		JSONAddInt("coins",m_coins);
		JSONAddInt("purchaseType",m_purchaseType);
		JSONAddInt("rowNum",m_row);
		JSONAddInt("colNum",m_column);
		JSONAddString("previewURL",m_previewURL);
		JSONAddString("zipURL",m_zipURL);
		// trim off that last trailing comma...
		m_jsonStr = m_jsonStr.Substring(0,m_jsonStr.Length-2);		
		m_jsonStr += "\n},\n";
		return m_jsonStr;
	}
	private void JSONAddInt( string key, int val )
	{
		m_jsonStr += "\t\"" + key + "\":" + val.ToString() + ",\n";
	}
	private void JSONAddString( string key, string val )
	{
		// Backslashes, quotes and line breaks are escaped, as the JSON reader undoes them.
		m_jsonStr += "\t\"" + key + "\": \"" + (val ?? string.Empty).Replace("\\","\\\\").Replace("\"","\\\"").Replace("\n","\\n").Replace("\r","\\r") + "\",\n";
	}	
	/// <summary>
	/// With false, it only sets m_bHasIcon when &lt;id&gt;.png exists. With true, it loads that
	/// file, or else the Resources asset StorePics/&lt;id&gt;, and m_bHasIcon then tells whether
	/// that asset was found.
	/// </summary>
	private void LoadLocalPicture( bool bReallyLoad )
	{
		string packIDStr = m_packID.ToString();
		string picsPath = tPackManager.Get().GetPackPicsPath() + "/" + packIDStr + ".png";
		if( File.Exists(picsPath) )
		{
			m_bHasIcon = true;
		}
		if( bReallyLoad )
		{
			if( File.Exists(picsPath) )
			{
				byte [] fileData = File.ReadAllBytes(picsPath);
				m_icon = tUtils.NewTexture(false);
				m_icon.LoadImage(fileData);		
				m_bIconIsResource = false;
			} 
			else
			{    // try resource
				m_icon = Resources.Load("StorePics/" + packIDStr) as Texture2D;
				m_bIconIsResource = true;
				m_bHasIcon = (m_icon != null);
			}
		}
	}
	/// <summary>
	/// Orders by column alone, so sorting places items left to right, and items in the same column
	/// compare equal.
	/// </summary>
	public int CompareTo( tStoreItem other )
	{
		return m_column - other.GetColumn();
	}
	/// <summary>
	/// With no zip URL nothing downloads: WaitForPackDownload returns true at once and
	/// GetDownloadFraction stays 0. Preview downloads use the same field, so one download must be
	/// waited out before the other starts.
	/// </summary>
	public void StartPackDownload()
	{
		if( m_zipURL!=null && m_zipURL != string.Empty )
		{        
			m_fileWWW = new WWW(m_zipURL);	
		}
		else
		{
			m_fileWWW = null;
		}
	}
	/// <summary>
	/// Polled until it returns true. A successful download is written as &lt;id&gt;.zip in the
	/// packs folder; having no download also returns true.
	/// </summary>
	public bool WaitForPackDownload()
	{
		if( m_fileWWW != null )
		{
			if( m_fileWWW.isDone )
			{
				// A failed download writes nothing, so a zip already here is kept.
				if( m_fileWWW.error == null )
				{
					string zipPath = tPackManager.Get().GetPacksPath() + "/" + m_packID.ToString() + ".zip";
					File.WriteAllBytes(zipPath,m_fileWWW.bytes);
				}
				return true;
			}
			return false;
		}
		return true;
	}
	/// <summary>
	/// Returns 0 with no download, the WWW progress while running, and 1 once done, whether or not
	/// it failed.
	/// </summary>
	public float GetDownloadFraction()
	{
		float progress = 0f;
		if( m_fileWWW != null )
		{
			if( m_fileWWW.isDone )
			{
				progress = 1f;
			}
			else
			{
				progress = m_fileWWW.progress;
			}
		}
		return progress;
	}
	public void StartPreviewDownload()
	{
		if( m_previewURL!=null && m_previewURL != string.Empty )
		{
			m_fileWWW = new WWW(m_previewURL);	
		}
		else
		{
			m_fileWWW = null;
		}
	}
	/// <summary>
	/// Polled until true. When a texture arrived, m_preview becomes a new texture loaded from the
	/// download; otherwise the previous preview stays.
	/// </summary>
	public bool WaitForPreviewDownload()
	{
		if( m_fileWWW != null )
		{
			if( m_fileWWW.isDone )
			{
				// Each read of texture makes a new texture, so the one read here is destroyed.
				Texture2D texture = m_fileWWW.texture;
				if( texture != null )
				{
					GameObject.Destroy(texture);
					m_preview = tUtils.NewTexture(false);
					m_fileWWW.LoadImageIntoTexture(m_preview);
				}
				return true;
			}
			return false;
		}
		return true;
	}
}
