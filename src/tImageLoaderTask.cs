/*
 * Reads every picture of a pack zip into byte arrays on a separate thread. Start stores the pack
 * and the first slot, then launches the thread. Run loads all 100 pictures and then sets IsDone,
 * whose accessors lock m_Handle so the main thread can poll it before reading m_pics.
 */
using UnityEngine;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using Parse;

public class tImageLoaderTask
{
    public bool IsDone
    {
        get
        {
            bool ret;
            // The lock statement ensures the lock is released
            // if an unhandled exception is thrown.
            lock (m_Handle)
            {
                ret = m_bIsDone;
            }
            return ret;
        }

        set
        {
            lock (m_Handle)
            {
                m_bIsDone = value;
            }
        }
    }

    public IEnumerable<ParseObject> m_results;
    public byte[][] m_pics = new byte[100][];

    private int m_picNum;
    private tPackZip m_packZip;

    private object m_Handle = new object();

    void ThreadFunction()
    {
        // With a null pack zip the loop is skipped and IsDone still becomes true, leaving every
        // slot null.
        if (m_packZip != null)
        {
            // The image for word i goes to slot (picNum + i) % 100: with a start of 5, word 0
            // lands in slot 5 and word 95 in slot 0.
            for (int i = 0; i < 100; i++)
            {
                string filename = m_packZip.GetWord(i).GetImageFile();
                m_pics[m_picNum] = m_packZip.LoadFromZip(tPackZip.GetZipName(m_packZip.GetPackID()), filename);

                m_picNum++;
                m_picNum %= 100;
            }
        }
    }

    private bool m_bIsDone = false;

    public void Start(tPackZip packZip, int picNum)
    {
        m_packZip = packZip;
        m_picNum = picNum;

        m_Thread = new Thread(Run);
        m_Thread.Start();
    }

    public virtual void Abort()
    {
        m_Thread.Abort();
    }

    private System.Threading.Thread m_Thread;

    private void Run()
    {
        ThreadFunction();
        IsDone = true;
    }
}
