/*
 * Keeps up to 100 decoded pictures for the current pack, one per picture slot. Init chooses which
 * slots are needed and switches to Loading. Update then waits for the pack zip and reads all
 * pictures on a background tImageLoaderTask. When that finishes, it decodes the needed slots that
 * have no texture and destroys textures in slots that are no longer needed. GetImage returns null
 * for any slot that has not been decoded yet.
 */
using UnityEngine;

public class tImageCache : MonoBehaviour
{
    private enum eState
    {
        Init,
        Idle,
        Loading,
    }

    int m_picNum;
    int m_numPics;
    int m_loadCount;
    int m_packID = -1;

    /// <summary>
    /// Slot i holds the texture for picture i; both arrays have exactly 100 entries, so every slot
    /// index must be 0–99.
    /// </summary>
    Texture2D[] m_textures = new Texture2D[100];
    bool[] m_bPicRequired = new bool[100];
    tState m_state = new tState();
    tImageLoaderTask m_loader;
    private static tImageCache s_instance = null;

    public Texture2D GetImage(int pic)
    {
        return m_textures[pic];
    }

    public void SetPicRequired(int pic)
    {
        m_bPicRequired[pic] = true;
    }

    public static tImageCache Get()
    {
        return s_instance;
    }

    // Called when script loads before Start
    void Awake()
    {
        s_instance = this;
    }

	// Update is called once per frame
	void Update ()
    {
        m_state.Update();

        switch ((eState)m_state.GetMain())
        {
            case eState.Init:
                m_state.SetMain((int)eState.Idle);
                break;

            case eState.Idle:
                break;

            case eState.Loading:
                switch (m_state.GetSub())
                {
                    case 0:
                        tPackZip pz = tPackManager.Get().GetPackZip();
                        // Waits here, retrying each frame, until the pack zip is available. Its
                        // pictures are then read in the background.
                        if (pz != null)
                        {
                            m_loader = new tImageLoaderTask();
                            m_loader.Start(pz, 0);
                            m_state.IncSub();
                        }
                        break;

                    case 1:
                        // Polled each frame; the loader's byte arrays are only read after its
                        // thread reports that it is done.
                        if (m_loader.IsDone)
                        {
                            for (int i = 0; i < 100; i++)
                            {
                                if (m_bPicRequired[i])
                                {
                                    // Textures kept from an earlier Init of the same pack are
                                    // reused, so only newly required slots are decoded.
                                    if (m_textures[i] == null)
                                    {
                                        m_textures[i] = LoadedPicture(i);
                                    }
                                    // A slot whose picture had no bytes falls back to a fresh
                                    // decode of picture 0, so a required slot is not left null as
                                    // long as picture 0 has data.
                                    if (m_textures[i] == null)
                                    {
                                        m_textures[i] = LoadedPicture(0);
                                    }
                                }
                                else
                                {
                                    // Destroying an unneeded texture frees it, and the slot is set
                                    // to null so a later Init can decode it again.
                                    if (m_textures[i] != null)
                                    {
                                        Destroy(m_textures[i]);
                                        m_textures[i] = null;
                                    }
                                }
                            }
                            m_state.SetMain((int)eState.Idle);
                        }
                        break;
                }
                break;
        }
    }

    Texture2D LoadedPicture(int pic)
    {
        // Null bytes mean the loader found nothing for this slot. Each non-null call creates a
        // separate texture, so a slot using the picture 0 fallback owns its own copy.
        byte[] data = m_loader.m_pics[pic];
        if (data == null)
        {
            return null;
        }
        Texture2D tex = tUtils.NewTexture();
        tex.LoadImage(data);
        return tex;
    }

    public void Init(int packID, int picNum, int numPics)
    {
        m_loadCount = 0;
        m_picNum = picNum;
        m_numPics = numPics;

        // A different pack invalidates every cached picture. With the same pack, textures stay,
        // and the required flags decide after loading which are kept or destroyed.
        if (packID != m_packID)
        {
            // clear out current cached images
            for (int pic = 0; pic < 100; pic++)
            {
                if (m_textures[pic] != null)
                {
                    Destroy(m_textures[pic]);
                    m_textures[pic] = null;
                }
            }
        }
        m_packID = packID;

        // clear required flags
        for (int pic = 0; pic < 100; pic++)
        {
            m_bPicRequired[pic] = false;
        }

        // flag pics as required (from the current pic)
        for (int i = 0; i < numPics; i++)
        {
            m_bPicRequired[picNum] = true;
            picNum++;
            picNum %= 100;
        }

        // Update takes over from here: it fetches the pack zip and starts a new background load.
        m_state.SetMain((int)eState.Loading);
    }
}
