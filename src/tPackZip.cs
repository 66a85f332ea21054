using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using UnityEngine;
public class tPackZip 
{
	private int m_packID = 0;
	private string m_title = null;
    private Texture2D m_texture = null;
	private int m_numWords = 0;
    private tPackWord[] m_words = null;

	public int GetPackID()
	{
		return m_packID;
	}

	public string GetTitle()
	{
		return m_title;
	}

	public int GetNumWords()
	{
		return m_words.Length;
	}

	public tPackWord GetWord(int index)
	{
		return m_words[index];
	}

    public bool Init(int packID, bool bFull)
	{
        m_packID = packID;     
        string fName = GetZipName(packID);
        if (File.Exists(fName))
        {
            tLog.Log(tLog.eType.Default, "Init Zip: " + fName);
            try
            {
                // If pack.json is absent, LoadFromZip returns null and decoding throws. The catch
                // turns that into a false result, as it does any other read or parse error.
                byte[] data = LoadFromZip(fName, "pack.json");
                string json = System.Text.Encoding.ASCII.GetString(data);
                InitFromJSON(json);

                if (bFull)
                {
                    data = LoadFromZip(fName, "pack@2x.png");
                    m_texture = tUtils.NewTexture();
                    m_texture.LoadImage(data);
                }

                return true;
            }
            catch (System.Exception ex)
            {
                tLog.Log(tLog.eType.Default, "tPackZip.Init Exception: " + ex.ToString());
                return false;
            }
        }

        return false;
    }

    static public bool Exists(int packID)
    {
        string fName = GetZipName(packID);
        return File.Exists(fName);
    }    
    
    /// <summary>
    /// Depends on tPackManager's paths, so it is valid only after tPackManager.Initialize; pack 12
    /// maps to the packs folder plus "/12.zip".
    /// </summary>
    static public string GetZipName(int packID)
    {
        return tPackManager.Get().GetPacksPath() + "/" + packID.ToString() + ".zip";
	}

    public string GetWordText(int index)
    {
		return m_words[index].GetWordText(tLocalization.Get().GetAppLang());
	}
    
    public Texture2D GetWordImage(int index)
	{
		string fName = m_words[index].GetImageFile();
		byte[] rawData = LoadFromZip (GetZipName(m_packID), fName);
		// Each call creates a new texture.
		Texture2D tex = tUtils.NewTexture();
		tex.LoadImage(rawData);
		return tex;
	}

    public Texture2D GetTexture()
	{
        if (m_texture != null)
        {
            return m_texture;
        }
        else
        {
            // Without a cover, as after Init with bFull false, the manager's blank texture is
            // returned.
            return tPackManager.Get().GetBlankPackTexture();
        }
	}
	
	public void InitFromJSON(string json)
	{
        var packJson = SimpleJSON.JSON.Parse(json);

        m_title = (string)packJson["title"];        
        m_numWords  = packJson["words"].Count;

        m_words = new tPackWord[m_numWords];

        for (int w = 0; w < m_numWords; w++)
        {
            SimpleJSON.JSONNode node = packJson["words"][w];
            tPackWord packWord = new tPackWord();
            string imageFile = (string)node["imageFile"];
            string word = (string)node["word"];
            packWord.Init(word, imageFile);
            // Every language gets an entry. A missing or empty translation falls back to the base
            // word, so a word with only a word field shows that text in all languages.
            for (int i = 0; i < (int)tLocalization.eAppLang.Max; i++)
            {
                string lang = tLocalization.Get().GetAppLangShort(i);
                string langWord = (string)node[lang];
                if(langWord==null || langWord==string.Empty)
                {
                    langWord = word;
                }
                packWord.SetLangWord((tLocalization.eAppLang)i, langWord);
            }            
            m_words[w] = packWord;            
        }
	}
	
	
	public byte[] LoadFromZip(string zipName, string fName)
	{
		using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipName)))
		{
			ZipEntry theEntry = null;
			while ((theEntry = s.GetNextEntry()) != null) 
			{
				// Entries match by file name alone, ignoring folders inside the zip. The first
				// match is returned, and no match gives null.
				string fileName = Path.GetFileName(theEntry.Name);			
				if(fileName == fName)
				{
					byte[] data = new byte[s.Length];
					
					s.Read(data, 0, (int)s.Length);

					return data;
				}         
			}
		}

       return null;
	}
}
