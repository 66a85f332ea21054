/*
 * Holds the player's persistent profile (coins, score, settings, the ordered list of owned packs,
 * timestamps and session counters) as a scene-surviving singleton, and keeps it in step with local
 * PlayerPrefs and a Parse user record. Update drives a small state machine: Initialize resets to
 * defaults, loads local data and starts login, then LoadPacksFromParse waits for the Parse login
 * cycle in UpdateParseLogin to return to 0 before querying remote packs and refreshing the UI.
 * UpdateParseLogin runs its own numeric state alongside, logging in or signing up with the device
 * identifier and merging remote data on success. Parse callbacks only set fields, which Update
 * polls on the next frame. Session counting and paused-day tracking are also done in Update,
 * triggered by flags set at start and on resume after a long pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Parse;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class tPlayer : MonoBehaviour
{
    /// <summary>
    /// Coin balance applied by Clear and used as the PlayerPrefs default in LoadLocal when no
    /// "Coins" key exists.
    /// </summary>
    const int m_startingCoins = 50;
    public Texture2D m_blankProfilePic;

    /// <summary>
    /// Current coin total; SetCoins only marks a save when the value changes, while AddCoins also
    /// bumps m_saveCounter.
    /// </summary>
    int m_coins;
    int m_score;
    bool m_bSfxOn;
    bool m_bNoAds;
    /// <summary>
    /// Incremented by IncFirstTimeInStore and written straight to PlayerPrefs there rather than in
    /// SaveLocal.
    /// </summary>
    int m_firstTimeInStoreCount;
    /// <summary>
    /// Order is meaningful: SetCurrentPack moves a pack to the front, SetPackCompleted moves it to
    /// the end, and AddPack inserts new packs at the front unless asked to append.
    /// </summary>
    List<tPack> m_packs = new List<tPack>();
    int m_currentPackID;
    DateTime m_storeItemsTimeStamp;
    DateTime m_storeImagesTimeStamp;
    DateTime m_installDate;
    DateTime m_nextNotificationTime;
    DateTime m_mondayNotificationSet;
    /// <summary>
    /// Starts an hour in the past so a resume reported by OnApplicationPause with no recorded pause
    /// is always more than 300 seconds after it and starts a new session.
    /// </summary>
    DateTime m_sessionPausedTime = DateTime.Now - new TimeSpan(1, 0, 0);
    DateTime m_sessionStartTime = DateTime.Now;
    /// <summary>
    /// Whole days the app spent paused, accumulated when a new session is tracked and clamped to
    /// the days since install by GetTotalDaysForAds.
    /// </summary>
    int m_pausedDays;
    int m_sessionNumber;
    /// <summary>
    /// Compared against the remote "saveCounter" in GetDataFromParseUser; remote coins replace
    /// local coins only when the remote counter is strictly greater.
    /// </summary>
    int m_saveCounter;
    bool m_bLoaded;
    /// <summary>
    /// Set by the Parse query continuation and polled by Update sub-state 1; m_parsePackResults is
    /// null when the query faulted or was cancelled.
    /// </summary>
    bool m_bDownloadComplete;
    IEnumerable<ParseObject> m_parsePackResults;
    string m_socialID;
    string m_fakeID = "123456789012345";
    string m_fakeDeviceID;
    string m_parseID;
    ParseUser m_parseUser;
    /// <summary>
    /// Set in GetDataFromParseUser when any saved pack level starts with '+', and passed into each
    /// pack when it is initialised from Parse data.
    /// </summary>
    bool m_bLevelForced;
    bool m_bAllDownloadsShowVideo;
    /// <summary>
    /// When true, a level read from the Parse user only replaces a pack's level if it is higher or
    /// forced.
    /// </summary>
    bool m_bNeverLowerLevel = true;
    bool m_bJustLoaded;
    tSocialManager.eSocialNetwork m_loginMethod;
    Texture2D m_profilePic;
    string m_playerName;
    bool m_bSaveRequired;
    /// <summary>
    /// Counts the next session in Update; set on Initialize and on resume after more than 300
    /// seconds.
    /// </summary>
    bool m_bCountNewSession;
    /// <summary>
    /// Kept set until tFlurry reports ready, so session tracking may happen several frames after
    /// the count.
    /// </summary>
    bool m_bTrackNewSession;
    tState m_state = new tState();
    /// <summary>
    /// Parse login progress read by UpdateParseLogin: 0 idle, 1 start login, 2 waiting for login,
    /// 10 start sign-up, 11 waiting for sign-up, 20 failed, 100 succeeded, 110 finishing back to 0.
    /// </summary>
    int m_parseState;

    enum eState
    {
        Nothing,
        Initialize,
        LoginParse,
        LoadPacksFromParse,
        Idle
    }

    // get
    public tSocialManager.eSocialNetwork GetLoginMethod()
    {
        return(m_loginMethod);
    }

    /// <summary>
    /// Only leaves the Nothing state, so calling this again after startup has no effect.
    /// </summary>
    public void Initialize()
    {
        if (m_state.GetMain() == (int)eState.Nothing)
        {
            m_state.SetMain((int)eState.Initialize);
        }
    }

    public bool IsLoaded()
    {
        return (m_bLoaded);
    }

    public int GetCoins()
    {
        return (m_coins);
    }

    public int GetScore()
    {
        return (m_score);
    }

    public void SetScore(int score)
    {
        m_score = score;
    }

    public bool GetSfxOn()
    {
        return (m_bSfxOn);
    }

    public bool GetNoAds()
    {
        return(m_bNoAds);
    }

    public int FirstTimeInStore()
    {
        return(m_firstTimeInStoreCount);
    }

    public int GetNumPacks()
    {
        return (m_packs.Count);
    }

    public tPack GetPackByIndex(int index)
    {
        return (m_packs[index]);
    }

    public int GetCurrentPackID()
    {
        return (m_currentPackID);
    }

    public bool HasJustLoaded()
    {
        return(m_bJustLoaded);
    }

    public void ClearJustLoaded()
    {
        m_bJustLoaded = false;
    }

    public DateTime GetStoreItemsTimeStamp()
    {
        return(m_storeItemsTimeStamp);
    }

    public DateTime GetStoreImagesTimeStamp()
    {
        return (m_storeImagesTimeStamp);
    }

    public DateTime GetInstallTime()
    {
        return (m_installDate);
    }

    public void SetInstallTime(DateTime dt)
    {
        m_installDate = dt;
    }

    public TimeSpan GetTimeSinceInstall()
    {
        return (DateTime.Now - m_installDate);
    }

    /// <summary>
    /// Falls back to the inspector-assigned blank texture until a profile picture has been set.
    /// </summary>
    public Texture2D GetProfilePic()
    {
        if (m_profilePic != null)
        {
            return (m_profilePic);
        }

        return (m_blankProfilePic);
    }

    public string GetPlayerName()
    {
        return (m_playerName);
    }

    public void SetSaveRequired(bool bReq)
    {
        m_bSaveRequired = bReq;
    }

    public TimeSpan GetSessionTime()
    {
        return(DateTime.Now - m_sessionStartTime);
    }

    public int GetPausedDays()
    {
        return(m_pausedDays);
    }

    public int GetSessionNumber()
    {
        return(m_sessionNumber);
    }

    public DateTime GetNextNotificationTime()
    {
        return(m_nextNotificationTime);
    }

    public void SetNextNotificationTime(DateTime dt)
    {
        m_nextNotificationTime = dt;
    }

    public DateTime GetMondayNotificationSet()
    {
        return(m_mondayNotificationSet);
    }

    /// <summary>
    /// Starts a login only when no login cycle is running, so repeated calls during a cycle are
    /// ignored.
    /// </summary>
    public void ParseLogin()
    {
        if (m_parseState == 0)
        {
            m_parseState = 1;
        }
    }

    public void AllDownloadsShowVideo(bool bPlay)
    {
        m_bAllDownloadsShowVideo = bPlay;
    }

    public bool AllDownloadsShowVideo()
    {
        return (m_bAllDownloadsShowVideo);
    }

    public void NeverLowerLevel(bool bNeverLower)
    {
        m_bNeverLowerLevel = bNeverLower;
    }

    public bool NeverLowerLevel()
    {
        return (m_bNeverLowerLevel);
    }

    static tPlayer s_instance;

    static public tPlayer Get()
    {
        return(s_instance);
    }

    /// <summary>
    /// Sets the singleton and creates the child object carrying tPlayerGame; Clear, AddPack and
    /// LoadLocal call tPlayerGame.Get() without a null check, so this must run before Initialize is
    /// processed.
    /// </summary>
    void Awake()
    {
        s_instance = this;
        DontDestroyOnLoad(gameObject);

        GameObject gameO = new GameObject("PlayerGame");
        gameO.transform.parent = transform;
        gameO.AddComponent<tPlayerGame>();
    }

	void Start()
	{
        // The device identifier becomes the Parse username in UpdateParseLogin.
        m_parseID = SystemInfo.deviceUniqueIdentifier;
    }

	void Update()
	{
        // Advances the state helper before reading the main state each frame.
        m_state.Update();
		switch (m_state.GetMain())
		{
            case (int)eState.Nothing:
                {
                }
                break;

            case (int)eState.Initialize:
                {
                    // Lets the screen sleep after 120 seconds without input.
                    Screen.sleepTimeout = 120;

                    // Clear must run before LoadLocal because LoadLocal uses several of the values
                    // Clear sets (current pack ID, paused days, session number, save counter) as
                    // defaults for missing keys.
                    Clear();
                    GetConfig();

                    LoadLocal();
                    m_bCountNewSession = true;
                    m_bTrackNewSession = true;

                    if (m_loginMethod != tSocialManager.eSocialNetwork.None)
                    {
                        tSocialManager.Get().SetNetwork(m_loginMethod);

                        if (m_loginMethod != tSocialManager.eSocialNetwork.Anonymous)
                        {
                            tSocialManager.Get().Login();
                        }
                    }
                    // Sets the login state to 1 before LoadPacksFromParse is entered, so sub-state
                    // 0 below waits for the whole login cycle to finish and return to 0.
                    ParseLogin();

                    // Remote packs are loaded only when a social network was selected from the
                    // saved login method; otherwise the player goes straight to Idle.
                    if (tSocialManager.Get().GetCurrentNetwork() != tSocialManager.eSocialNetwork.None)
                    {
                        m_state.SetMain((int)eState.LoadPacksFromParse);
                    }
                    else
                    {
                        m_state.SetMain((int)eState.Idle);
                    }
                }
                break;

            case (int)eState.LoadPacksFromParse:
                {
                    switch (m_state.GetSub())
                    {
                        case 0:
                            {
                                // Waiting for m_parseState to be 0 keeps the pack query from
                                // starting while the Parse login or sign-up is still running.
                                if (m_parseState == 0)
                                {
                                    bool bRequestData = false;
                                    if (GetSocialID() != null)
                                    {
                                        tLog.Log(tLog.eType.Parse, "Player Load From Parse");
                                        bRequestData = true;

                                        // Clear the completion flag and results before firing the
                                        // query so sub-state 1 cannot read a previous download.
                                        m_bDownloadComplete = false;
                                        m_parsePackResults = null;

                                        // Results come back ordered by update time, oldest first,
                                        // which the duplicate handling in sub-state 1 relies on.
                                        var query = ParseObject.GetQuery("Pack").Limit(3000).WhereEqualTo("facebookId", GetSocialID()).OrderBy("updatedAt");
                                        // The continuation only stores the results and raises the
                                        // flag; all processing happens later in Update.
                                        query.FindAsync().ContinueWith(task =>
                                        {
                                            m_parsePackResults = (task.IsFaulted || task.IsCanceled) ? null : task.Result;
                                            m_bDownloadComplete = true;
                                            return;
                                        });
                                    }

                                    if (bRequestData)
                                    {
                                        m_state.IncSub();
                                    }
                                    else
                                    {
                                        // Without a social ID there is nothing to query, so this
                                        // jumps straight to the done step.
                                        m_state.SetSub(10);
                                    }
                                }
                            }
                            break;

                        // wait for results from parse
                        case 1:
                            {
                                if (m_bDownloadComplete)
                                {
                                    if (m_parsePackResults != null)
                                    {
                                        List<ParseObject> uniquePacks = new List<ParseObject>();
                                        List<ParseObject> duplicatePacks = new List<ParseObject>();

                                        // Because records arrive oldest first, a later record with
                                        // the same packId is newer. Example: packId 5 stored at
                                        // times t1 then t2; the t1 record is added to uniquePacks,
                                        // then replaced by the t2 record and moved to
                                        // duplicatePacks.
                                        foreach (var item in m_parsePackResults)
                                        {
                                            if (item.ContainsKey("packId"))
                                            {
                                                int pID = item.Get<int>("packId");
                                                // look for this in the unique packs list
                                                int index = -1;
                                                for (int i = 0; i < uniquePacks.Count; i++)
                                                {
                                                    if (pID == uniquePacks[i].Get<int>("packId"))
                                                    {
                                                        index = i;
                                                        break;
                                                    }
                                                }

                                                // if we didn't find one, add this record to uniquePack
                                                if (index == -1)
                                                {
                                                    uniquePacks.Add(item);
                                                }
                                                else
                                                {
                                                    // we found a duplicate, because uniquePacks are sorted by last updated
                                                    // we are only interested in the latest, add this to the duplicate list
                                                    var olderPack = uniquePacks[index];
                                                    uniquePacks[index] = item;
                                                    duplicatePacks.Add(olderPack);
                                                }

                                                tLog.Log(tLog.eType.Parse, "Player retrieved packID " + pID);
                                                // Every record, including older duplicates, is
                                                // passed to AddPack and InitFromParseData in order,
                                                // so the newest record for a pack is applied last.
                                                tPack pack = AddPack(pID, false);
                                                if (pack != null)
                                                {
                                                    pack.InitFromParseData(item, m_bLevelForced);
                                                }
                                            }
                                        }

                                        // delete duplicate packs
                                        try
                                        {
                                            // Each older record is deleted on the server without
                                            // waiting for completion; exceptions thrown while
                                            // starting the deletes are swallowed.
                                            for (int i = 0; i < duplicatePacks.Count; i++)
                                            {
                                                int pID = duplicatePacks[i].Get<int>("packId");
                                                tLog.Log(tLog.eType.Parse, "Player deleting duplicate packID " + pID);
                                                duplicatePacks[i].DeleteAsync();
                                            }
                                        }
                                        catch (Exception ignored) { }
                                    }
                                    // Also reached when the query failed, so the UI refresh in
                                    // sub-state 10 runs either way.
                                    m_state.SetSub(10);
                                }
                            }
                            break;

                        // done
                        case 10:
                            {
                                // now we can update the gui
                                m_bJustLoaded = true;
                                // Each UI singleton may not exist in the current scene, hence the
                                // null checks before marking it dirty.
                                if (tPlayerGame.Get() != null)
                                {
                                    tPlayerGame.Get().JustLoaded();
                                }
                                if (tStoreScene.Get() != null)
                                {
                                    tStoreScene.Get().StoreItemsDirty(true);
                                    tStoreScene.Get().PacksInPlayDirty(true);
                                }
                                if (tTopPanel.Get() != null)
                                {
                                    tTopPanel.Get().SetProfileDirty(true);
                                }
                                m_state.SetMain((int)eState.Idle);
                            }
                            break;
                    }
                }
                break;

            case (int)eState.Idle:
                {
                    if (m_bSaveRequired)
                    {
                        m_bSaveRequired = false;
                    }
                }
                break;
		}
        UpdateParseLogin();

        // Bumps the session number once per flagged session and persists it immediately,
        // independent of SaveLocal.
        if (m_bCountNewSession)
        {
            tLog.Log(tLog.eType.Flurry, "Session++");
            m_sessionNumber++;
            PlayerPrefs.SetInt("SessionNumber", m_sessionNumber);

            m_bCountNewSession = false;
        }

        // wait until flurry is ready to go
        if (m_bTrackNewSession && tFlurry.Get() != null && tFlurry.Get().IsReady())
        {
            tLog.Log(tLog.eType.Flurry, "Session Tracking++");
            tFlurry.Get().NewSession(m_sessionNumber);
            ParseAnalytics.TrackAppOpenedAsync();

            // how many real days paused
            DateTime dt = GetPrefsDateTime("PausedDT");
            // GetPrefsDateTime returns MinValue when no pause was ever stored. Example: paused 2.6
            // days before this session is tracked adds 2 to m_pausedDays, since the cast
            // truncates.
            if (dt != DateTime.MinValue)
            {
                TimeSpan ts = DateTime.Now - dt;
                m_pausedDays += (int)ts.TotalDays;
                tLog.Log(tLog.eType.Default, "Paused at: " + dt.ToString());
                tLog.Log(tLog.eType.Default, "Paused days: " + m_pausedDays);
            }
            m_bTrackNewSession = false;
        }
	}

    void UpdateParseLogin()
    {
        switch(m_parseState)
        {
            case 0:
                break;

            case 1:
                {
                    // Move to state 2 before starting the async call so the next frame does not
                    // start a second login.
                    m_parseState++;
                    try
                    {
                        // On failure the continuation switches to sign-up with the same
                        // credentials; on success it jumps to 100, and both are handled on a later
                        // frame.
                        ParseUser.LogInAsync(m_parseID, tProjectSettings.Get().m_parseUserPassword).ContinueWith(t =>
                        {
                            if (t.IsFaulted || t.IsCanceled)
                            {
                                // try signing up
                                m_parseState = 10;
                            }
                            else
                            {
                                // success
                                m_parseState = 100;
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.ToString());
                        // A synchronous exception from starting the login goes straight to sign-up
                        // as well.
                        m_parseState = 10;
                    }
                }
                break;

            case 2:
                break;

            case 10:
                {
                    // Builds a new user named by the device identifier; the state moves to 11
                    // while the sign-up runs.
                    m_parseUser = new ParseUser();
                    m_parseUser.Username = m_parseID;
                    m_parseUser.Password = tProjectSettings.Get().m_parseUserPassword;
                    m_parseState++;
                    try
                    {
                        m_parseUser.SignUpAsync().ContinueWith(t =>
                        {
                            if (t.IsFaulted || t.IsCanceled)
                            {
                                // failure
                                m_parseState = 20;
                            }
                            else
                            {
                                // success
                                m_parseState = 100;
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        tLog.Log(e.ToString());
                        m_parseState = 20;
                    }
                }
                break;

            case 11:
                break;

            case 20:
                {
                    // failure, bail
                    m_parseState = 110;
                }
                break;

            case 100:
                {
                    // Reads the user the Parse SDK now holds as current, then merges its stored
                    // data into the local profile.
                    m_parseUser = ParseUser.CurrentUser;
                    GetDataFromParseUser();

                    if (tTopPanel.Get() != null)
                    {
                        tTopPanel.Get().SetProfileDirty(true);
                    }

                    if (tStoreScene.Get() != null)
                    {
                        tStoreScene.Get().StoreItemsDirty(true);
                        tStoreScene.Get().PacksInPlayDirty(true);
                    }
                    m_parseState = 110;
                }
                break;

            case 110:
                {
                    // Returning to 0 is what lets the pack query in Update sub-state 0 proceed.
                    m_parseState = 0;
                }
                break;
        }
    }

    /// <summary>
    /// Merges the remote user record into local state and returns false only when there is no Parse
    /// user.
    /// </summary>
    bool GetDataFromParseUser()
    {
        // assume this has already been set to user bevore calling this instance
        m_bLevelForced = false;
        if (m_parseUser != null)
        {
            int saveCounter = 0;
            if (m_parseUser.ContainsKey("saveCounter"))
            {
                saveCounter = m_parseUser.Get<int>("saveCounter");
            }

            if (m_parseUser.ContainsKey("packs"))
            {
                try
                {
                    string saveData = m_parseUser.Get<string>("packs");

                    // pack IDs are saved as "packID-level-subLevel, ..., ... ,"
                    // a '+' starting the level means that we want to force that level
                    string[] allPacks = saveData.Split(',');
                    for (int i = 0; i < allPacks.Length; i++)
                    {
                        // An entry with fewer than three dash-separated parts throws on indexing,
                        // and the catch below ends the loop, so the entries after it are not
                        // applied.
                        string[] onePack = allPacks[i].Split('-');
                        int packID = 0;
                        int.TryParse(onePack[0], out packID);

                        bool bForcedLevel = onePack[1].StartsWith("+");

                        int level = 0;
                        int.TryParse(onePack[1], out level);

                        int subLevel = 0;
                        int.TryParse(onePack[2], out subLevel);

                        tPack pack = AddPack(packID, false);
                        // The level is applied when it is higher, forced, or lowering is allowed;
                        // the sub-level below is only ever raised.
                        if (level > pack.GetLevel() || bForcedLevel == true || NeverLowerLevel() == false)
                        {
                            pack.SetLevel(level);
                        }
                        if (subLevel > pack.m_subLevel)
                        {
                            pack.m_subLevel = subLevel;
                        }

                        if (bForcedLevel)
                        {
                            m_bLevelForced = true;
                        }
                    }
                }
                catch (Exception ignored) { }
            }

            // flags
            if (m_parseUser.ContainsKey("flags"))
            {
                int flags = m_parseUser.Get<int>("flags");
                // Bit 1 of the flags value means no ads; it is only ever switched on here, never
                // off.
                if ((flags & 1) != 0)
                {
                    SetNoAds(true);
                }
            }

            // only trust the coin count if the save counter is bigger
            if (saveCounter > m_saveCounter)
            {
                if (m_parseUser.ContainsKey("coins"))
                {
                    int coins = m_parseUser.Get<int>("coins");
                    SetCoins(coins);
                }

                m_saveCounter = saveCounter;
                // Persist locally right away so the newer counter and coins survive a restart.
                SaveLocal();
            }

            // see if this user was just gifted some coins
            if (m_parseUser.ContainsKey("giftCoins"))
            {
                int coins = m_parseUser.Get<int>("giftCoins");
                // Adds the gift, then zeroes it on the server so the same gift is not applied on
                // the next read.
                if (coins != 0)
                {
                    AddCoins(coins);
                    SaveLocal();

                    // clear out the gift
                    m_parseUser["giftCoins"] = 0;
                    m_parseUser.SaveAsync();
                }
            }
            return(true);
        }
        return(false);
    }

    /// <summary>
    /// With bAppend true, the remote record is first merged into local state, so the write that
    /// follows carries the combined packs and the larger coin and counter values.
    /// </summary>
    public void SaveDataToParseUser(bool bAppend)
    {
        try
        {
            if (m_parseUser != null)
            {
                bool bWrite = false;

                if (bAppend)
                {
                    if (GetDataFromParseUser())
                    {
                        bWrite = true;
                    }
                }
                else
                {
                    bWrite = true;
                }

                if (bWrite)
                {
                    string packStr = string.Empty;
                    for (int packIndex = 0; packIndex < GetNumPacks(); packIndex++)
                    {
                        tPack pack = GetPackByIndex(packIndex);
                        // Writes "packID-level-subLevel" entries joined by commas, the format
                        // GetDataFromParseUser reads; forced-level '+' markers are never written
                        // back.
                        string packData = pack.m_packID.ToString() + "-" + pack.GetLevel().ToString() + "-" + pack.m_subLevel.ToString();

                        // add a comma after the first entry
                        if (packIndex > 0)
                        {
                            packStr += ",";
                        }
                        packStr += packData;
                    }
                    m_parseUser["packs"] = packStr;

                    // flags
                    int flags = 0;
                    if (Get().GetNoAds())
                    {
                        flags |= 1;
                    }
                    m_parseUser["flags"] = flags;

                    // coins
                    m_parseUser["coins"] = m_coins;

                    // save counter
                    m_parseUser["saveCounter"] = m_saveCounter;

                    // save to parse
                    m_parseUser.SaveAsync();
                }
            }
        }
        catch (Exception ignored) { }
    }

    public void Save()
    {
        // Local save first, then the user record, then the per-pack Parse objects; pack objects
        // are only saved when a social ID is set.
        SaveLocal();
        SaveDataToParseUser(false);
        SaveToParse();
        m_bSaveRequired = false;
    }

    /// <summary>
    /// Resets to a fresh profile: starting coins, default packs appended in tPackManager order,
    /// current time as install time, and no login method.
    /// </summary>
    public void Clear()
    {
        SetCoins(m_startingCoins);
        m_score = 0;
        m_bSfxOn = true;
        m_firstTimeInStoreCount = 0;
        m_packs.Clear();

        // add default stuff
        int numDefaults = tPackManager.Get().GetNumDefaultPacks();
        for (int i = 0; i < numDefaults; i++)
        {
            int packID = tPackManager.Get().GetDefaultPack(i);
            AddPack(packID, true);
        }

        m_storeItemsTimeStamp = new DateTime(0);
        // Fixed starting value for the store image timestamp; LoadLocal overwrites it when a
        // stored value exists.
        m_storeImagesTimeStamp = new DateTime(2015, 6, 1);
        m_installDate = DateTime.Now;
        m_mondayNotificationSet = DateTime.Now;
        m_nextNotificationTime = DateTime.Now;
        m_pausedDays = 0;

        m_currentPackID = -1;
        m_loginMethod = tSocialManager.eSocialNetwork.None;
        m_sessionNumber = 0;
        m_saveCounter = 0;

        tPlayerGame.Get().Clear();

        m_socialID = null;
        m_bLoaded = false;
        m_bJustLoaded = true;
    }

    /// <summary>
    /// Keeps coins, settings and timestamps, but drops owned packs back to the defaults at level 0
    /// and forgets the social login, then writes both locally and to the Parse user.
    /// </summary>
    public void ClearSocialData()
    {
        // clear the player stuff
        m_score = 0;
        m_packs.Clear();

        // add default stuff
        int numDefaults = tPackManager.Get().GetNumDefaultPacks();
        for (int i = 0; i < numDefaults; i++)
        {
            int packID = tPackManager.Get().GetDefaultPack(i);
            tPack pack = AddPack(packID, true);
            pack.SetLevel(0);
            pack.m_subLevel = 0;
        }

        m_currentPackID = -1;
        m_loginMethod = tSocialManager.eSocialNetwork.None;
        m_socialID = null;
        m_bLoaded = false;
        m_bJustLoaded = true;

        if (tPlayerGame.Get() != null)
        {
            tPlayerGame.Get().ClearSocialData();
        }

        SaveLocal();
        SaveDataToParseUser(false);
    }

    /// <summary>
    /// Returns the existing pack when one with the adjusted ID is already owned; otherwise creates
    /// it and flags a save. Zip presence is refreshed on every call.
    /// </summary>
    public tPack AddPack(int packID, bool bAddToEnd)
    {
        // fudge pack ID
        packID = tPlayerGame.Get().FudgePackNumber(packID);

        tPack pack = GetPackFromID(packID);
        if (pack == null)
        {
            pack = new tPack(packID);
            if (bAddToEnd)
            {
                m_packs.Add(pack);
            }
            else
            {
                m_packs.Insert(0, pack);
            }

            if (tPlayerGame.Get() != null)
            {
                tPlayerGame.Get().NewPackAdded(pack);
            }
            m_bSaveRequired = true;
        }

        if (pack != null)
        {
            pack.SetZipExists(tPackZip.Exists(packID));
        }
        return (pack);
    }

    public tPack GetCurrentPack()
    {
        return(GetPackFromID(m_currentPackID));
    }

    public tPack GetPackFromID(int packID)
    {
        for (int i = 0; i < m_packs.Count; i++)
        {
            if (packID == m_packs[i].m_packID)
            {
                return (m_packs[i]);
            }
        }
        return (null);
    }

    public void SetPackCompleted(int packID)
    {
        // just move this to the end
        tPack pack = GetPackFromID(packID);
        // Removing and re-adding places the pack last, behind all packs still in progress.
        m_packs.Remove(pack);
        m_packs.Add(pack);

        tPlayerGame.Get().SetPackCompleted(packID);
        m_bSaveRequired = true;
    }

    /// <summary>
    /// Counts only uncompleted packs that tPackManager also has a store item for, matching the
    /// indexing used by GetUnCompletedPack.
    /// </summary>
    public int GetNumUncompletedPacks()
    {
        int outCnt = 0;
        for (int i = 0; i < m_packs.Count; i++)
        {
            if (m_packs[i].IsCompleted() == false)
            {
                tStoreItem item = tPackManager.Get().GetStoreItemFromID(m_packs[i].m_packID);
                if (item != null)
                {
                    outCnt++;
                }
            }
        }
        return (outCnt);
    }

    /// <summary>
    /// Returns the index-th pack counted the same way as GetNumUncompletedPacks; an index outside
    /// that count falls back to the first pack in the list, which throws if the list is empty.
    /// </summary>
    public tPack GetUnCompletedPack(int index)
    {
        int outCnt = 0;
        for (int i = 0; i < m_packs.Count; i++)
        {
            if (m_packs[i].IsCompleted() == false)
            {
                tStoreItem item = tPackManager.Get().GetStoreItemFromID(m_packs[i].m_packID);
                if (item != null)
                {
                    if (outCnt == index)
                    {
                        return (m_packs[i]);
                    }
                    outCnt++;
                }
            }
        }
        return (m_packs[0]);
    }

    public void IncFirstTimeInStore()
    {
        m_firstTimeInStoreCount++;
        PlayerPrefs.SetInt("FirstTimeInStoreCount", m_firstTimeInStoreCount);
    }

    public void SetCoins(int coins)
    {
        if (m_coins != coins)
        {
            m_coins = coins;
            tTopPanel.Get().SetProfileDirty(true);
            m_bSaveRequired = true;
        }
    }

    public void AddCoins(int coins)
    {
        if (coins != 0)
        {
            m_coins += coins;
            if (m_coins < 0)
            {
                m_coins = -1;
            }
            tTopPanel.Get().SetProfileDirty(true);
            m_saveCounter++;
        }
    }

    public void AddScore(int score)
    {
        if (score != 0)
        {
            m_score += score;
            tTopPanel.Get().SetProfileDirty(true);
            tTopPanel.Get().PulseScore();
            m_bSaveRequired = true;
        }
    }

    /// <summary>
    /// Always forwards the setting to the ad manager, even when it is unchanged, but saves locally
    /// only on change.
    /// </summary>
    public void SetNoAds(bool bNoAds)
    {
        if (bNoAds != m_bNoAds)
        {
            m_bNoAds = bNoAds;
            SaveLocal();
        }
        tAdManager.Get().SetNoAds(bNoAds);
    }

    public void SetSfxOn(bool sfxOn)
    {
        if (sfxOn != m_bSfxOn)
        {
            m_bSfxOn = sfxOn;
            SaveLocal();
        }
    }

    public void SetStoreItemsTimeStamp(DateTime dt)
    {
        if (m_storeItemsTimeStamp != dt)
        {
            m_storeItemsTimeStamp = dt;
            m_bSaveRequired = true;
        }
    }

    public void SetStoreImagesTimeStamp(DateTime dt)
    {
        if (m_storeImagesTimeStamp != dt)
        {
            m_storeImagesTimeStamp = dt;
            m_bSaveRequired = true;
        }
    }

    public void SetLoginMethod(tSocialManager.eSocialNetwork method)
    {
        if (m_loginMethod != method)
        {
            m_loginMethod = method;
            m_bSaveRequired = true;
        }
    }

    public string GetSocialID()
    {
        return(m_socialID);
    }

    public void SetSocialID(string ID)
    {
        tLog.Log(tLog.eType.InviteReward, "Set SocialID: " + ID);
        m_socialID = ID;
    }

    /// <summary>
    /// Moves the pack to the front so it is listed first, and saves immediately.
    /// </summary>
    public void SetCurrentPack(int packID)
    {
        m_currentPackID = packID;

        // put this pack at the front
        tPack pack = GetPackFromID(packID);
        m_packs.Remove(pack);
        m_packs.Insert(0, pack);
        SaveLocal();
    }

    public void SetProfilePic(Texture2D pic)
    {
        m_profilePic = pic;
        tSettingsDialog.Get().SetProfileDirty(true);
        tTopPanel.Get().SetProfileDirty(true);
    }

    public void SetPlayerName(string name)
    {
        m_playerName = name;
        tSettingsDialog.Get().SetProfileDirty(true);
    }

    /// <summary>
    /// Example: installed 10.7 days ago gives 10 days; with 12 paused days stored, they are clamped
    /// to 10 and the result is 0.
    /// </summary>
    public int GetTotalDaysForAds()
    {
        int totalDays = (int)GetTimeSinceInstall().TotalDays;

        // adjust the paused days to the total days available
        if (m_pausedDays > totalDays)
        {
            m_pausedDays = totalDays;
        }
        return(totalDays - m_pausedDays);
    }

    public void SaveLocal()
    {
        try
        {
            // The following section should always write all fields being read in the next section below
            PlayerPrefs.SetInt("Coins", m_coins);
            PlayerPrefs.SetInt("Score", m_score);
            PlayerPrefs.SetInt("SfxOn", m_bSfxOn == true ? 1 : 0);
            PlayerPrefs.SetInt("NoAds", m_bNoAds == true ? 1 : 0);
            PlayerPrefs.SetInt("NumPacks", m_packs.Count);
            PlayerPrefs.SetInt("LoginMethod", (int)m_loginMethod);
            PlayerPrefs.SetInt("CurrentPackID", m_currentPackID);
            PlayerPrefs.SetInt("PausedDays", m_pausedDays);
            PlayerPrefs.SetInt("SessionNumber", m_sessionNumber);
            PlayerPrefs.SetInt("SaveCounter", m_saveCounter);

            SetPrefsDateTime("StoreItemsDT", m_storeItemsTimeStamp);
            SetPrefsDateTime("StoreImageDT", m_storeImagesTimeStamp);
            SetPrefsDateTime("InstallDT", m_installDate);

            // Each pack writes its own keys under its list index; LoadLocal rebuilds the list in
            // the same order from "NumPacks" and the "p{i}_ID" keys.
            for (int i = 0; i < m_packs.Count; i++)
            {
                tPack pack = GetPackByIndex(i);
                pack.SaveLocal(i);
            }

            if (tPlayerGame.Get() != null)
            {
                tPlayerGame.Get().SaveLocal();
            }
            // Flushes once after all keys are set; any exception inside is swallowed and the save
            // is skipped.
            PlayerPrefs.Flush();
        }
        catch (Exception ignored) { }
    }

    public void LoadLocal()
    {
        // The following should always read all fields written in the section above
        m_coins = PlayerPrefs.GetInt("Coins", m_startingCoins);
        m_score = PlayerPrefs.GetInt("Score", 0);
        m_bSfxOn = PlayerPrefs.GetInt("SfxOn", 1) > 0 ? true : false;
        m_bNoAds = PlayerPrefs.GetInt("NoAds", 0) > 0 ? true : false;
        m_firstTimeInStoreCount = PlayerPrefs.GetInt("FirstTimeInStoreCount", 0);
        m_loginMethod = (tSocialManager.eSocialNetwork)PlayerPrefs.GetInt("LoginMethod", (int)tSocialManager.eSocialNetwork.None);
        // These defaults come from the values Clear just set, so missing keys leave the cleared
        // values in place.
        m_currentPackID = PlayerPrefs.GetInt("CurrentPackID", m_currentPackID);
        m_pausedDays = PlayerPrefs.GetInt("PausedDays", m_pausedDays);
        m_sessionNumber = PlayerPrefs.GetInt("SessionNumber", m_sessionNumber);
        m_saveCounter = PlayerPrefs.GetInt("SaveCounter", m_saveCounter);

        DateTime dt = GetPrefsDateTime("StoreItemsDT");
        if (dt != DateTime.MinValue)
        {
            m_storeItemsTimeStamp = dt;
        }

        dt = GetPrefsDateTime("StoreImageDT");
        if (dt != DateTime.MinValue)
        {
            m_storeImagesTimeStamp = dt;
        }

        dt = GetPrefsDateTime("InstallDT");
        if (dt != DateTime.MinValue)
        {
            m_installDate = dt;
        }

        dt = GetPrefsDateTime("NotifyDT");
        if (dt != DateTime.MinValue)
        {
            m_nextNotificationTime = dt;
        }
        dt = GetPrefsDateTime("MondayNotifyDT");
        if (dt != DateTime.MinValue)
        {
            m_mondayNotificationSet = dt;
        }
        tLog.Log("Next notification time: " + m_nextNotificationTime);

        // create a pack for each item
        int numPacks = PlayerPrefs.GetInt("NumPacks", 0);
        // Only replaces the default packs from Clear when at least one pack was saved; packs whose
        // ID key is missing are skipped.
        if (numPacks > 0)
        {
            m_packs.Clear();
            for (int i = 0; i < numPacks; i++)
            {
                if (PlayerPrefs.HasKey("p" + i.ToString() + "_ID"))
                {
                    int packID = PlayerPrefs.GetInt("p" + i.ToString() + "_ID", 0);
                    // fudge pack ID
                    packID = tPlayerGame.Get().FudgePackNumber(packID);

                    tPack pack = AddPack(packID, true);
                    if (pack != null)
                    {
                        pack.LoadLocal(i);
                    }
                }
            }
        }

        if (tStoreScene.Get() != null)
        {
            tStoreScene.Get().PacksInPlayDirty(true);
        }
        // Initialises the pack restored as current, which is -1 when none was stored.
        tPackManager.Get().InitPack(m_currentPackID);

        if (tPlayerGame.Get() != null)
        {
            tPlayerGame.Get().LoadLocal();
        }

        // The top panel and tPlayerGame are told the data changed only after all packs and game
        // data are restored.
        if (tPlayerGame.Get() != null)
        {
            tPlayerGame.Get().JustLoaded();
        }

        tTopPanel.Get().SetProfileDirty(true);

        m_bLoaded = true;
        m_bJustLoaded = true;
    }

    /// <summary>
    /// Re-enters the remote pack load at whatever sub-state the state helper holds; the helper is
    /// assumed to reset the sub-state when the main state changes.
    /// </summary>
    public void LoadPacksFromParse()
    {
        m_state.SetMain((int)eState.LoadPacksFromParse);
    }

    public void SaveToParse()
    {
        try
        {
            if (GetSocialID() != null)
            {
                for (int i = 0; i < m_packs.Count; i++)
                {
                    m_packs[i].SaveToParse();
                }
            }
        }
        catch (Exception ignored) { }
    }

    void OnApplicationPause(bool bPaused)
    {
        if (bPaused)
        {
            // The pause time is stored so that the next tracked session can add the real days
            // spent away.
            m_sessionPausedTime = DateTime.Now;
            SetPrefsDateTime("PausedDT", m_sessionPausedTime);
        }
        else
        {
            // our timers are so long for notifications we will re-create a new session 
            // if we have paused for over 5 minutes
            if ((DateTime.Now-m_sessionPausedTime).TotalSeconds > 300)
            {
                m_bCountNewSession = true;
                m_bTrackNewSession = true;
                m_sessionStartTime = DateTime.Now;

                if (tPlayerGame.Get() != null)
                {
                    GetConfig();
                }
            }
        }
    }

    /// <summary>
    /// Stores six separate ints with suffixes 0 to 5 (year to second); milliseconds are dropped.
    /// </summary>
    public void SetPrefsDateTime(string ID, DateTime dt)
    {
        PlayerPrefs.SetInt(ID + "0", dt.Year);
        PlayerPrefs.SetInt(ID + "1", dt.Month);
        PlayerPrefs.SetInt(ID + "2", dt.Day);
        PlayerPrefs.SetInt(ID + "3", dt.Hour);
        PlayerPrefs.SetInt(ID + "4", dt.Minute);
        PlayerPrefs.SetInt(ID + "5", dt.Second);
    }

    public DateTime GetPrefsDateTime(string ID)
    {
        DateTime dt = DateTime.MinValue;
        // Presence of the year key alone decides whether a value exists; DateTime.MinValue is
        // returned as the "not stored" marker that callers check.
        if (PlayerPrefs.HasKey(ID + "0"))
        {
            int year = PlayerPrefs.GetInt(ID + "0", 0);
            int month = PlayerPrefs.GetInt(ID + "1", 0);
            int day = PlayerPrefs.GetInt(ID + "2", 0);
            int hour = PlayerPrefs.GetInt(ID + "3", 0);
            int minute = PlayerPrefs.GetInt(ID + "4", 0);
            int second = PlayerPrefs.GetInt(ID + "5", 0);
            dt = new DateTime(year, month, day, hour, minute, second);
        }
        return (dt);
    }

    public void GetConfig()
    {
        tLog.Log(tLog.eType.Parse, "Request config");
        // The result is handed to tPlayerGame from the continuation; a faulted request passes null
        // with the fault flag set.
        ParseConfig.GetAsync().ContinueWith(task =>
        {
            tPlayerGame.Get().ReceivedConfig(task.IsFaulted, task.IsFaulted ? null : task.Result);
        });
    }
}
