/*
 * Drives one store pack button. Setup binds it to a tStoreItem's pack ID, title and icon. From
 * then on, Update calls Populate every frame to show the player's progress and keep the icon
 * current. A button with no item holds pack ID -1, which makes Populate do nothing.
 */
using UnityEngine;

public class tPackButton : MonoBehaviour
{
    public tWideText m_titleText = null;
    public GameObject m_titleBarObj = null;
    public GameObject m_picObj = null;
    public GameObject m_rankObj = null;
    public GameObject m_tickObj = null;    
    public tWideText m_levelNumObj = null;
    public GameObject m_freeBanner = null;

    private int m_packID = -1;
 
	public void Setup(tStoreItem storeItem)
    {
        if (storeItem != null)
        {
            m_packID = storeItem.GetPackID(); 
            m_titleText.SetString(storeItem.GetTitle());
            m_picObj.renderer.material.mainTexture = storeItem.GetIcon();
            if (m_freeBanner != null)
            {
                m_freeBanner.SetActive(storeItem.IsFree());                
            } 

            tPack pack = tPlayer.Get().GetPackFromID(m_packID);
            if (pack != null)
            {
                // Packs whose zip is not on disk are drawn at half alpha.
                bool bExists = pack.GetZipExists();
                float alpha = bExists ? 1.0f : 0.5f;
                m_titleBarObj.renderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, alpha));
                m_picObj.renderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, alpha));
            }

            Populate();
        }
        else
        {
            m_packID = -1;
            m_titleText.SetString("NULL");
            m_picObj.renderer.material.mainTexture = null;            
        }        
    }

    void Update()
    {
        Populate();
    }

	void Populate()
	{		
		if (m_packID != -1)
		{
			if(m_rankObj!=null)
			{
				tPack p = tPlayer.Get().GetPackFromID(m_packID);
				if(p!=null)
				{
					int level = p.GetLevel();
					// Shows the tick at level 100 and the rank otherwise. The number shown is the
					// level plus one, so level 0 reads 1.
					bool bComplete = (level>99);
					m_tickObj.SetActive(bComplete);					
					m_rankObj.SetActive(!bComplete);
					m_levelNumObj.SetString((p.GetLevel()+1).ToString());
				}
			}

            tStoreItem storeItem = tPackManager.Get().GetStoreItemFromID(m_packID);
            if(storeItem!=null)
            {
                // Only buttons on screen ask their item to keep its picture.
                storeItem.SetPicRequired(IsOnScreen());
                m_picObj.renderer.material.mainTexture = storeItem.GetIcon();
            }
		}
	}

    bool IsOnScreen()
    {
        float xPos = transform.position.x;
        const float screenLeft = -10.0f;
        const float screenRight = 10.0f;
        // Bounds are exclusive world x positions, so an x of 10 counts as off screen.
        if(xPos>screenLeft && xPos<screenRight)
        {
            return true;
        }
        return false;
    }
}
