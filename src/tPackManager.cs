/*
 * Singleton that owns the pack catalogue and pack downloads. Initialize creates the local pack
 * folders, copies bundled default pack zips there and sets the state to Initialize; the next
 * Update then loads the catalogue from disk or resources and goes Idle. Alongside the state
 * machine, Update polls a chain of background work. A refresh flag starts a store query, its
 * results replace the catalogue and start an image query, and the image results are unpacked over
 * several frames before the player's image timestamp is stored. Callers start preview and pack
 * downloads, which are polled each frame until their tStoreItem reports done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Parse;
using ParseUtils;

public class tPackManager : MonoBehaviour
{
	public Texture2D m_blankPackTexture = null;

	/// <summary>
	/// Replaced on each InitPack; GetPackZip returns null until the first call.
	/// </summary>
	private tPackZip m_currentPackZip = null;

	private IEnumerable<ParseObject> m_parseStoreResults = null;
	private IEnumerable<ParseObject> m_parseStoreImageResults = null;
	private IEnumerable<ParseObject> m_parsePreviewResults = null;

	private List<int> m_defaultPacks = new List<int>();

	private List<tStoreItem> m_storeItems = new List<tStoreItem>();

	/// <summary>
	/// Pack ID of the preview or pack download being polled; starting a new download overwrites it.
	/// </summary>
	private int m_packID=-1;	
	
	private DateTime m_lastUpdateTime = DateTime.Now;
	
	static private tPackManager s_instance = null;

	private bool m_bReload = false;
	private bool m_bInitialised = false;

    private bool m_bUnpackingIcons = false;
	
	public bool IsInitialised()
	{
		return m_bInitialised;
	}

	public enum eState
	{
		Nothing,
		Initialize,
		Idle,
		LoadLocalStoreItems,
		DownloadingPack
	}
	
	public int GetNumStoreItems()
	{
		return m_storeItems.Count;
	}
	
	public tStoreItem GetStoreItemFromIndex(int index)
	{
		return m_storeItems[index];
	}

	public tPackZip GetPackZip()
	{
		return m_currentPackZip;
	}

	public Texture2D GetBlankPackTexture()
	{
		return m_blankPackTexture;
	}
	
	tState m_state = new tState();

    DateTime m_itemsTimeStamp;
    DateTime m_imagesTimeStamp;

	public int GetNumDefaultPacks()
	{
		return m_defaultPacks.Count;
	}
	
	public int GetDefaultPack(int index)
	{
		return m_defaultPacks[index];
	}

	public static tPackManager Get()
	{
		return s_instance;
	}
	
	void Awake()
	{
		// The last instance to wake becomes the one Get returns, and it survives scene loads.
		s_instance = this;
		DontDestroyOnLoad(gameObject);
  }
	
	public void Initialize()
	{
		// Runs only from the Nothing state, so repeat calls do nothing. InitLocalData must come
		// first because SetupDefaultPacks builds zip paths from GetPacksPath.
		if (m_state.GetMain() == (int)eState.Nothing)
		{
			InitLocalData ();
			SetupDefaultPacks ();	
			
			m_state.SetMain ((int)eState.Initialize);
		}
	}

    public void StartPlay()
    {
        // The download itself starts on the next Update.
        m_bRefreshRequired = true;
    }

	void Update()
	{		
		m_state.Update ();		
        
		switch ((eState)m_state.GetMain())
		{
			case eState.Nothing:
				break;

			case eState.Initialize:
				// Runs once, one frame after Initialize, and then the state moves to Idle.
				LoadLocalStoreItems();

                if (tStoreScene.Get() != null)
                {
                    tStoreScene.Get().StoreItemsDirty(true);
                    tStoreScene.Get().PacksInPlayDirty(true);
                }
                                
                m_state.SetMain((int)eState.Idle);
				break;
								
			case eState.Idle:
				// Idle does nothing here; the background work below is polled whatever the state.
				break;

            case eState.DownloadingPack:
                if(UpdateDownloadingPack())
                {
                    m_state.SetMain((int)eState.Idle);
                }
                break;               
		}

        if(m_bDownloadingPreview)
        {
            if(UpdateDownloadingPreview())
            {
                m_bDownloadingPreview = false;
            }
        }

        // Set by StartPlay, or by resuming after more than five minutes; StartStoreDownload clears
        // it.
        if(m_bRefreshRequired)
        {
            StartStoreDownload();            
        }

        // Store results are handled before the image query starts, so image data is applied to the
        // refreshed catalogue.
        if (m_storeDownloadTask!=null)
        {            
            if(m_storeDownloadTask.IsDone)
            {
                m_parseStoreResults = m_storeDownloadTask.m_results;

                HandleStoreResults();

                m_storeDownloadTask = null;
                m_parseStoreResults = null;

                StartStoreImageDownload();
            }
        }

        if (m_imagesDownloadTask!=null)
        {
            if(m_imagesDownloadTask.IsDone)
            {
                m_parseStoreImageResults = m_imagesDownloadTask.m_results;

                HandleStoreImageResults();

                m_imagesDownloadTask = null;
                m_parseStoreImageResults = null;

                m_bUnpackingIcons = true;
            }
        }

        if(m_bUnpackingIcons)
        {
            // The scan stops at the first item whose UnpackIconData returns true and starts again
            // next frame. Only a pass in which every item returns false ends unpacking, refreshes
            // the store scene and stores the image timestamp.
            bool bAllItemsUnpacked = true;
            for (int i = 0; i < m_storeItems.Count; i++)
            {
                if(m_storeItems[i].UnpackIconData()==true)
                {                    
                    bAllItemsUnpacked = false;
                    break;
                }
            }
            
            if(bAllItemsUnpacked)
            {
                if (tStoreScene.Get() != null)
                {
                    tStoreScene.Get().StoreItemsDirty(true);
                    tStoreScene.Get().PacksInPlayDirty(true);
                }

                tPlayer.Get().SetStoreImagesTimeStamp(m_imagesTimeStamp);

                m_bUnpackingIcons = false;
            }
        }
	}
	
	void LoadLocalStoreItems()
	{
        // Items are appended without clearing the list, and m_bInitialised stays false while
        // loading.
        m_bInitialised = false;

        string jsonData = string.Empty;
        string fName = GetPacksPath() + "/Packs.txt";
        bool bDoResourceLoad = false;
        TextAsset ta = null;
        // A catalogue saved by HandleStoreResults takes precedence over the Packs resource bundled
        // with the build.
        if(System.IO.File.Exists(fName))
        {
            jsonData = System.IO.File.ReadAllText(fName);
        }
        else
        {
            bDoResourceLoad = true;
            ta = (TextAsset)Resources.Load("Packs/Packs");
            jsonData = ta.text;
        }

        SimpleJSON.JSONNode N = SimpleJSON.JSON.Parse(jsonData);
        int numPacks = N["packs"].Count;
        
        for (int i = 0; i < numPacks; i++)
        {
            SimpleJSON.JSONNode node = N["packs"][i];      
            tStoreItem storeItem = new tStoreItem();
            // Invalid entries are dropped, and the rest keep their file order.
            bool bValid = storeItem.Init(node);
            if(bValid)
            {
                m_storeItems.Add(storeItem);
            }  
        }

        if(bDoResourceLoad)
        {
            Resources.UnloadAsset(ta);
        }

        m_bInitialised = true;
    }

    tStoreDownloadTask m_storeDownloadTask = null;
    void StartStoreDownload()
    {        
        tLog.Log(tLog.eType.Mine, "Start ParseStoreDownload");

        m_lastUpdateTime = DateTime.Now;
        m_bRefreshRequired = false;

        m_storeDownloadTask = new tStoreDownloadTask();
        m_storeDownloadTask.Start();        
    }

    void HandleStoreResults()
    {        
        tLog.Log(tLog.eType.Mine, "HandleStoreResults");

        // A query that failed (no connection) keeps the catalogue as it is.
        if (m_parseStoreResults == null)
        {
            return;
        }

        // Init returns 1 for an item to keep, -1 for an invalid one, and any other value for one
        // that is skipped silently. A single -1 leaves the current catalogue and Packs.txt
        // untouched.
        bool bValid = true;

        m_itemsTimeStamp = tPlayer.Get().GetStoreItemsTimeStamp();

        List<tStoreItem> storeItems = new List<tStoreItem>();

        string newJson = "{\n";
        newJson += "\"packs\": [\n";

        foreach (var po in m_parseStoreResults)
        {
            tStoreItem storeItem = new tStoreItem();
            int result = storeItem.Init(po);
            if (result==1)
            {
                storeItems.Add(storeItem);
                newJson += storeItem.CreateJSON();
            }
            else if(result==-1)
            {
                bValid = false;
                tLog.Log(tLog.eType.Mine, "INVALID ITEM FOUND IN STORE");
            }           
                        
            // The items timestamp becomes the latest UpdatedAt among the results, starting from
            // the player's stored value. It is saved even when the batch is rejected.
            DateTime time = po.UpdatedAt.Value;

            if (po.UpdatedAt>m_itemsTimeStamp)
            {
                m_itemsTimeStamp = time;
            }
        }

        if(bValid)
        {
            m_storeItems.Clear();
            m_storeItems = storeItems;

            if(storeItems.Count>0)
            {
                // Cuts the last two characters of the appended item text before closing the array.
                // With no items, the opening lines are left whole, giving an empty packs array.
                newJson = newJson.Substring(0, newJson.Length - 2);
                newJson += "\n";
            }
            newJson += "]\n}\n";

            string fname = GetPacksPath() + "/Packs.txt";
            // LoadLocalStoreItems reads this file on the next start.
            System.IO.File.WriteAllText(fname, newJson);
            
            if (tStoreScene.Get() != null)
            {
                tStoreScene.Get().StoreItemsDirty(true);
                tStoreScene.Get().PacksInPlayDirty(true);
            }
        }
        		
		tPlayer.Get().SetStoreItemsTimeStamp(m_itemsTimeStamp);
		
		tLog.Log(tLog.eType.Mine, "Retrieved items: " + m_storeItems.Count);
    }

    tImagesDownloadTask m_imagesDownloadTask = null;
    void StartStoreImageDownload()
    {
        tLog.Log(tLog.eType.Mine, "Start ParseStoreImageDownload");
        m_imagesDownloadTask = new tImagesDownloadTask();
        m_imagesDownloadTask.Start();
    }
    
    void HandleStoreImageResults()
    {
        tLog.Log(tLog.eType.Mine, "HandleStoreImageResults");

        m_imagesTimeStamp = tPlayer.Get().GetStoreImagesTimeStamp();

        // A null result set or any exception while reading ends the loop quietly, and items
        // handled before it keep their icon data.
        try
        {
            foreach (var po in m_parseStoreImageResults)
            {
                if (po.ContainsKey("packImageData"))
                {                    
                    // Image rows for packs not in the catalogue are skipped but still advance the
                    // images timestamp.
                    int packID = po.Get<int>("packId");
					tStoreItem storeItem = GetStoreItemFromID(packID);
					if(storeItem!=null)
					{
                        storeItem.SetIconData(po.Get<byte[]>("packImageData"));
					}
                    
                    DateTime time = po.UpdatedAt.Value;
                    if (po.UpdatedAt > m_imagesTimeStamp)
                    {
                        m_imagesTimeStamp = time;
                    }
                }
            }
        }
        catch (Exception)
        {
        }   

        if (tStoreScene.Get() != null)
        {
            tStoreScene.Get().StoreItemsDirty(true);
            tStoreScene.Get().PacksInPlayDirty(true);            
        }
    }
    
    public bool StartPreviewDownload(int packID)
    {        
        // Returns false without starting anything when the pack is not in the catalogue.
        tStoreItem storeItem = GetStoreItemFromID(packID);
        if (storeItem != null)
        {            
            m_packID = packID;
            tLog.Log(tLog.eType.Mine, "Download preview from Parse");
            storeItem.StartPreviewDownload();
            m_bDownloadingPreview = true;
            return true;
        }
        return false;
    }

    private bool m_bDownloadingPreview = false;
    /// <summary>
    /// A refreshed catalogue without the pack ends the preview download.
    /// </summary>
    private bool UpdateDownloadingPreview()
    {
        bool bComplete = false;
        
        tStoreItem storeItem = GetStoreItemFromID(m_packID);
        if (storeItem == null || storeItem.WaitForPreviewDownload())
        {            
            tLog.Log(tLog.eType.Mine, "Download preview complete");
            bComplete = true;
        }

        return bComplete;
    }

    public void StartPackDownload(int packID, bool bReload)
    {
        tStoreItem storeItem = GetStoreItemFromID(packID);
        if (storeItem != null)
        {
            // With bReload true, the completed download adds the pack without charging coins.
            m_bReload = bReload;
            m_packID = packID;

            tLog.Log(tLog.eType.Mine, "Download pack from Parse");
            storeItem.StartPackDownload();

            m_state.SetMain((int)eState.DownloadingPack);
        }
    }

    private bool UpdateDownloadingPack()
    {
        bool bComplete = false;
        
        tStoreItem storeItem = GetStoreItemFromID(m_packID);
        if (storeItem.WaitForPackDownload())
        {
            tLog.Log(tLog.eType.Mine, "Download pack complete");

            // Coins are charged only when AddPack returns a pack and this is not a reload. The
            // price is taken by adding the item's coin count as a negative.
            tPack pack = tPlayer.Get().AddPack(m_packID, false);
            if (pack != null && m_bReload==false)
            {
                tPlayer.Get().AddCoins(-storeItem.GetCoins());
                tPlayer.Get().Save();
            }

            tStoreScene.Get().StoreItemsDirty(true);
            tStoreScene.Get().PacksInPlayDirty(true);
                        
            bComplete = true;
        }
        
        return bComplete;
    }

    public bool InitPack(int packID)
    {
		m_currentPackZip = new tPackZip();       
        // Loads the pack fully, including its cover texture.
        return m_currentPackZip.Init(packID, true); 
    }    

    string m_packsPath = null;
    string m_packPicsPath = null;

	public string GetPacksPath()
	{
		return m_packsPath;
	}

    public string GetPackPicsPath()
    {
        return m_packPicsPath;
    }

    private void InitLocalData()
    {        
        // Both folders sit under persistentDataPath; CreateDirectory does nothing when a folder
        // already exists.
        m_packsPath = Application.persistentDataPath + "/Packs";
        m_packPicsPath = Application.persistentDataPath + "/Packs/Pics";
        System.IO.Directory.CreateDirectory(GetPacksPath());
        System.IO.Directory.CreateDirectory(GetPackPicsPath());        
    }
    
    /// <summary>
    /// defaultPacks is a comma list of IDs; entries that fail to parse are skipped.
    /// </summary>
    void SetupDefaultPacks()
    {
        m_defaultPacks.Clear();
        
        // For example, a text of "3, 7,x" yields packs 3 and 7.
        TextAsset ta = (TextAsset)Resources.Load("Packs/defaultPacks");

        string[] data = ta.text.Split(new char[] { ',' });

        for (int i = 0; i < data.Length; i++)
        {
            int packID = -1;
            if (int.TryParse(data[i], out packID))
            {
                m_defaultPacks.Add(packID);
            }
        }

        for (int i = 0; i < m_defaultPacks.Count; i++)
        {      
            string fName = tPackZip.GetZipName(m_defaultPacks[i]);
            // Bundled zips are copied to the packs folder only when missing, so a copy already
            // there is never overwritten.
            if (System.IO.File.Exists(fName) == false)
            {
                string packName = m_defaultPacks[i].ToString();
                TextAsset file = (TextAsset)Resources.Load("Packs/" + packName);
                string zipName = GetPacksPath() + "/" + packName + ".zip";
                System.IO.File.WriteAllBytes(zipName, file.bytes);
                Resources.UnloadAsset(file);
            }
        }

        Resources.UnloadAsset(ta);
    }
    
    public tStoreItem GetStoreItemFromID(int packID)
    {
        // Linear search: the first item with the ID wins, and null means the pack is not in the
        // catalogue.
        for (int i = 0; i < m_storeItems.Count; i++)
        {
            if (packID == m_storeItems[i].GetPackID())
            {
                return m_storeItems[i];
            }
        }

        return null;
    }

    private bool m_bRefreshRequired = false;
    
    void OnApplicationPause(bool bPaused)
    {   
        if (!bPaused)
        {            
            tLog.Log(tLog.eType.Mine, "StoreManagerUnPaused");
            
            // Only resumes count. More than five minutes since the last store download started
            // flags a refresh, so six minutes triggers one and exactly five does not.
            TimeSpan span = DateTime.Now - m_lastUpdateTime;
            if (span.TotalMinutes > 5.0)
            {
                m_bRefreshRequired = true;
            }
        }
    }
}
