/*
 * Schedules reminder notifications through NativeNotification when the application pauses.
 * CreateNotifications schedules a batch of six pack reminders only once the stored
 * next-notification time has passed. It then schedules a weekly Monday evening reminder whenever
 * that date differs from the one last recorded. SetNotification picks each reminder's text from
 * the current pack, the pieces left and other owned packs, falling back to one fixed message.
 * Notification IDs and the rotating pack index are kept in PreviewLabs.PlayerPrefs so they
 * continue across sessions.
 */
using UnityEngine;
using System;

public class tLocalNotifications : MonoBehaviour
{
    private static tLocalNotifications s_instance = null;

    /// <summary>
    /// When set, the stored-time check is bypassed and delays shrink to seconds: each day becomes a
    /// 60-second step, and the Monday reminder fires after 15 seconds.
    /// </summary>
    public bool m_bFakeNotificationTimes;

    int m_noteCount;
    /// <summary>
    /// Set from outside before a pause; set 0 messages use this count and the current word while
    /// pieces remain.
    /// </summary>
    int m_numPiecesLeft;
    string m_currentWord;

    /// <summary>
    /// ID for the next notification; it is overwritten from PlayerPrefs before each batch and
    /// incremented once per scheduled notification.
    /// </summary>
    int m_uniqueID = 10000;

    public void SetCurrentWord(string word)
    {
        m_currentWord = word;
    }

    public void SetNumPiecesLeft(int num)
    {
        m_numPiecesLeft = num;
    }

    public static tLocalNotifications Get()
    {
        return s_instance;
    }

    // Called when script loads before Start
    void Awake()
    {
        s_instance = this;

        DontDestroyOnLoad(this.gameObject);
    }

    // Use this for initialization
    void Start ()
    {
	}
	
    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Scheduling happens only when pausing, not on resume.
    /// </summary>
    void OnApplicationPause(bool bPaused)
    {
        if (bPaused == true)
        {
            CreateNotifications();
        }
    }

    /// <summary>
    /// The game is running again, so the reminders scheduled when it paused are dropped.
    /// </summary>
    public void StartNotifications()
    {
        CancelAllNotifications();
    }

    public void CancelAllNotifications()
    {
        tLog.Log(tLog.eType.Status, "Cancel Scheduled Notifications");
        NativeNotification.CancelAllScheduledNotifications();
    }

    public void CreateNotifications()
    {
        DateTime d = DateTime.Now;

        if (m_bFakeNotificationTimes || (d > tPlayer.Get().GetNextNotificationTime()))
        {
            // Delays are measured to 20:00 today: at 15:00 the offset is 18000 seconds.
            DateTime settingTime = new DateTime(d.Year, d.Month, d.Day, 20, 0, 0);

            // A new batch is allowed only three days after today's 20:00.
            DateTime newNextNotificationTime = settingTime + new System.TimeSpan(3, 0, 0, 0);

            int oneDay = (int)new TimeSpan(24, 0, 0).TotalSeconds;

            int offset = (int)(settingTime - d).TotalSeconds;

            // Less than an hour away, or already past, moves the first reminder to 20:00 tomorrow.
            // At 21:30 the offset is -5400, and adding 86400 gives 81000; the next allowed batch
            // also moves a day later.
            if(offset < (3600 * 1))
            {
                // less than an hour before we desire, skip to tomorrow and forward it a day
                offset += oneDay;
                newNextNotificationTime += new System.TimeSpan(1, 0, 0, 0);
            }

            if (m_bFakeNotificationTimes)
            {
                offset = 60;
                oneDay = 60;
            }

            // load the last unique ID
            if (PreviewLabs.PlayerPrefs.HasKey("NotificationID"))
            {
                m_uniqueID = PreviewLabs.PlayerPrefs.GetInt("NotificationID");
            }
            // load the last notification theme
            if (PreviewLabs.PlayerPrefs.HasKey("NoteCount"))
            {
                m_noteCount = PreviewLabs.PlayerPrefs.GetInt("NoteCount");
            }

            // The six reminders go out at days 0, 1, 9, 18, 27 and 59 after the first slot. The
            // last argument selects the message set: 0 is about the current puzzle, 1 names
            // another owned pack, and 2 is a random variety message.
            SetNotification(offset, oneDay, 0, 0);

            SetNotification(offset, oneDay, 1, 1);

            SetNotification(offset, oneDay, 9, 2);
            SetNotification(offset, oneDay, 18, 2);
            SetNotification(offset, oneDay, 27, 2);

            SetNotification(offset, oneDay, 59, 1);

            // save the unique ID and notification theme
            PreviewLabs.PlayerPrefs.SetInt("NotificationID", m_uniqueID);
            PreviewLabs.PlayerPrefs.SetInt("NoteCount", m_noteCount);

            tPlayer.Get().SetPrefsDateTime("NotifyDT", newNextNotificationTime);
            tPlayer.Get().SetNextNotificationTime(newNextNotificationTime);
        }

        // Schedule Monday evening notification, repeatedly set it day to day as its less than a week away
        // if its different to what we already set up, then...

        DateTime mondayEvening = new DateTime(d.Year, d.Month, d.Day, 19, 45, 0);

        TimeSpan oneDayTS = new TimeSpan(24, 0, 0);

        if ( (mondayEvening - d).TotalHours < 1 )
        {
            mondayEvening += oneDayTS;
        }

        while( mondayEvening.DayOfWeek != DayOfWeek.Monday)
        {
            mondayEvening += oneDayTS;
        }

        DateTime prevMonday = tPlayer.Get().GetMondayNotificationSet();

        // Only a changed date is scheduled again, so repeated pauses in the same week add no
        // second Monday reminder.
        if ((mondayEvening != prevMonday) || (m_bFakeNotificationTimes == true))
        {
            int onMondayToGo = (int)(mondayEvening - d).TotalSeconds;

            if (m_bFakeNotificationTimes)
            {
                onMondayToGo = 15;
            }

            // Rotates through MondayNote0 to MondayNote5, moving on one per full week since
            // install.
            int note = (int)(tPlayer.Get().GetTimeSinceInstall().TotalDays / 7);
            note %= 6;

            string messageStr = tLocalization.Get().GetLocalizedString("MondayNote" + note.ToString());

            SetNotification(onMondayToGo, tLocalization.Get().GetLocalizedString("GameTitle"), messageStr);

            // The Monday reminder used up an ID, so the counter is saved again.
            PreviewLabs.PlayerPrefs.SetInt("NotificationID", m_uniqueID);

            tPlayer.Get().SetPrefsDateTime("MondayNotifyDT", mondayEvening);
        }
    }

    void SetNotification(int seconds, int oneDay, int dayNum, int set)
    {
        string title = tLocalization.Get().GetLocalizedString("GameTitle");

        string messageStr = null;

        string nextWordStr = null;
        string nextPackStr = null;
        int nextWordNum = 0;

        // Word and pack text are only known for a current pack that is not completed; nextWordStr
        // also needs a level below 99 and a loaded pack zip.
        tPack pack = tPlayer.Get().GetCurrentPack();
        if (pack != null)
        {
            if (!pack.IsCompleted())
            {
                nextWordNum = pack.GetLevel();

                tStoreItem item = tPackManager.Get().GetStoreItemFromID(pack.m_packID);
                if (item != null)
                {
                    nextPackStr = item.GetTitle();
                }

                tPackZip packZip = tPackManager.Get().GetPackZip();
                if (packZip != null)
                {
                    if (nextWordNum < 99)
                    {
                        nextWordStr = packZip.GetWordText(nextWordNum);
                    }
                }
            }
        }

        if (set == 0)
        {
            // notification about pieces left
            if (m_numPiecesLeft > 0)
            {
                // Random.Range with ints excludes the upper bound, so off is 0 or 1, which picks
                // NotifyMessage1 or NotifyMessage2.
                int off = UnityEngine.Random.Range(0, 2);
                string messageFormat = tLocalization.Get().GetLocalizedString("NotifyMessage" + (off + 1).ToString());
                
                messageStr = string.Format(messageFormat, m_numPiecesLeft.ToString(), m_currentWord.ToUpper());
            }
            else if (nextWordStr != null)
            {
                int off = UnityEngine.Random.Range(0, 2);

                // NotifyMessage3 or NotifyMessage4, which name the next word.
                string messageFormat = tLocalization.Get().GetLocalizedString("NotifyMessage" + (off + 3).ToString());

                messageStr = string.Format(messageFormat, nextWordStr.ToUpper());
            }
        }
        else if (set == 1)
        {
            try
            {
                // another collection notification
                // send a message for another pack they also have
                int numPacks = tPlayer.Get().GetNumPacks();
                if (numPacks >= 2)
                {
                    bool bFound = false;
                    int i = 0; 
                    // Tries each owned pack at most once, advancing m_noteCount so successive
                    // reminders name different packs. It wraps to 1, so pack index 0 is never
                    // picked: with 3 packs and m_noteCount at 2, the next candidate is index 1.
                    while ((!bFound) && (i < numPacks))
                    {
                        m_noteCount++;
                        if (m_noteCount >= numPacks)
                        {
                            m_noteCount = 1;
                        }

                        i++;

                        tPack collectionPack = tPlayer.Get().GetPackByIndex(m_noteCount);

                        if (collectionPack.GetLevel() < 99)
                        {
                            // Opens the candidate pack's zip to read the word at its current
                            // level; a pack whose zip fails to initialise is skipped.
                            tPackZip collectionPackZip = new tPackZip();
                            if (collectionPackZip.Init(collectionPack.m_packID, false))
                            {
                                string collectionWordStr = collectionPackZip.GetWordText(collectionPack.GetLevel());

                                string messageFormat = tLocalization.Get().GetLocalizedString("NotifyMessage9");

                                tStoreItem item = tPackManager.Get().GetStoreItemFromID(collectionPack.m_packID);

                                messageStr = string.Format(messageFormat, collectionWordStr, item.GetTitle());
                                bFound = true;
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        else if (set == 2)
        {
            try
            {
                // random variety notification
                // don't forget how many you have left
                // don't forget the word you want
                int offset = UnityEngine.Random.Range(0, 4);

                string messageFormat = tLocalization.Get().GetLocalizedString("NotifyMessage" + (5 + offset).ToString());

                switch (offset)
                {
                    case 0:
                        if (nextPackStr != null)
                            messageStr = string.Format(messageFormat, (100 - nextWordNum).ToString(), nextPackStr);
                        break;
                    case 1:
                    case 2:
                        messageStr = messageFormat;
                        break;
                    case 3:
                        if (nextPackStr != null)
                            messageStr = string.Format(messageFormat, nextPackStr);
                        break;
                }
            }
            catch (System.Exception)
            {
            }
        }

        // Default text for any set that produced no message.
        if(messageStr == null)
        {
            messageStr = tLocalization.Get().GetLocalizedString("NotifyMessage7");
        }

        // Fires seconds + oneDay * dayNum seconds from now: an offset of 18000 with dayNum 9 gives
        // 18000 + 777600 = 795600.
        SetNotification(seconds + (oneDay * dayNum), title, messageStr);

    }

    void SetNotification(int seconds, string title, string description)
    {
        // Each call uses up one ID, so later notifications do not reuse it.
        NativeNotification.CreateNotification(m_uniqueID, null, null, title, description, null,
                                              true, new Color(0.33f, 0.2f, 0.86f, 0.0f), true, null, true, seconds);

        m_uniqueID++;
    }
}
