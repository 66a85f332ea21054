/*
 * Holds one pack's progress for the player: a level from 0 to 100, where 100 means completed, a
 * sub-level, a save counter and a tPackState built with a back-reference to this pack. Progress is
 * stored in two places. SaveLocal and LoadLocal use PlayerPrefs slots, and SaveToParse and
 * InitFromParseData use a Parse "Pack" object. Both paths bump the same m_saveCounter.
 */
using UnityEngine;

public class tPack
{
    public Parse.ParseObject m_parseObject = null;
    public int m_saveCounter = 0;
	public int m_packID = 0;
	private int m_level = 0;
    public int m_subLevel = 0;
	public tPackState m_packState = null;

    public bool m_bZipExists = false;

    public tPack(int packID)
	{
		m_packID = packID;
		m_packState = new tPackState(this);
	}

    public void SetZipExists(bool bExists)
    {
        m_bZipExists = bExists;
    }
    public bool GetZipExists()
    {
        return m_bZipExists;
    }

    public void SetLevel(int level)
    {
        m_level = level;
    }
	
	public int GetLevel()
	{
        return m_level;
    }

    public bool IsCompleted()
    {
        return m_level >= 100;
    }

    /// <summary>
    /// Clamps at 100 and reports completion each time the sum reaches it. At level 95, AddLevel(10)
    /// gives 105, which is cut to 100; PackCompleted is then logged and the pack is marked
    /// completed on the player.
    /// </summary>
    public void AddLevel(int val)
    {
        m_level += val;
        if (m_level >= 100)
        {
            tFlurry.Get().LogEvent("PackCompleted");

            m_level = 100;
            tPlayer.Get().SetPackCompleted(m_packID);
        }        
    }

    public void SaveToParse()
    {
        // Without a social ID nothing is sent and the save counter is left unchanged.
        if (tPlayer.Get().GetSocialID() != null)
        {
            m_saveCounter++;

            int flags = 0;
            if (tPlayer.Get().GetNoAds())
            {
                flags |= 1;
            }

            // The object is created once and then kept. Later saves, including those after
            // InitFromParseData, therefore write to the same Parse object instead of a new one.
            if (m_parseObject == null)
            {
                m_parseObject = new Parse.ParseObject("Pack");
            }

            m_parseObject["facebookId"] = tPlayer.Get().GetSocialID();

            m_parseObject["packId"] = m_packID;
            m_parseObject["level"] = m_level;
            m_parseObject["subLevel"] = m_subLevel;
            m_parseObject["flags"] = flags;
            m_parseObject["saves"] = m_saveCounter;

            m_parseObject.SaveAsync();
        }
    }

    public void InitFromParseData(Parse.ParseObject po, bool bIgnorelevel)
    {
        m_parseObject = po;

        int save = 0;
        if (po.ContainsKey("saves"))
        {
            save = po.Get<int>("saves");
        }
        m_saveCounter = save;

        if (po.ContainsKey("level"))
        {
            int level = po.Get<int>("level");
            // Because && binds tighter than ||, the stored level is taken when it is higher and
            // bIgnorelevel is false, or in any case when NeverLowerLevel returns false.
            if (level > GetLevel() && bIgnorelevel==false || tPlayer.Get().NeverLowerLevel() == false)
            {
                SetLevel(level);
            }
        }

        if (po.ContainsKey("subLevel"))
        {
            int subLevel = po.Get<int>("subLevel");
            if (subLevel > m_subLevel)
            {
                m_subLevel = subLevel;
            }
        }

        if (po.ContainsKey("flags"))
        {
            int flags = po.Get<int>("flags");
            // Bit 1 can only turn no-ads on; a cleared bit never turns it off.
            if (((flags & 1) != 0))
            {
                tPlayer.Get().SetNoAds(true);
            }
        }
    }

    public void SaveLocal(int index)
    {
        m_saveCounter++;

        string saveIndex = index.ToString();

        // Keys are built from the slot index, not the pack ID, so slot 3 writes p3_ID, p3_Saves
        // and so on.
        PreviewLabs.PlayerPrefs.SetInt("p" + saveIndex + "_ID", m_packID);
        PreviewLabs.PlayerPrefs.SetInt("p" + saveIndex + "_Saves", m_saveCounter);
        PreviewLabs.PlayerPrefs.SetInt("p" + saveIndex + "_Level", m_level);
        PreviewLabs.PlayerPrefs.SetInt("p" + saveIndex + "_SubLevel", m_subLevel);
        string json = m_packState.CreateJSON();
        PreviewLabs.PlayerPrefs.SetString("p" + saveIndex + "_Json", json);

        // In the Windows editor the pack-state JSON is also written to a text file named after the
        // pack ID.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            string outputFile = "w:/mahjong/pack" + m_packID + ".txt";
            System.IO.File.WriteAllText(outputFile, json);
        }   
    }

    public void LoadLocal(int index)
    {
        string saveIndex = index.ToString();

        // Missing keys fall back to 0 and an empty JSON string. The _ID key is not read, so the
        // pack ID stays the one given to the constructor.
        m_saveCounter = PreviewLabs.PlayerPrefs.GetInt("p" + saveIndex + "_Saves", 0);
        m_level = PreviewLabs.PlayerPrefs.GetInt("p" + saveIndex + "_Level", 0);
        m_subLevel = PreviewLabs.PlayerPrefs.GetInt("p" + saveIndex + "_SubLevel", 0);
        string json = PreviewLabs.PlayerPrefs.GetString("p" + saveIndex + "_Json", string.Empty);
        m_packState.InitFromJSON(json);
    }
}
