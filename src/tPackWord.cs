/// <summary>
/// Holds one word of a pack: an image file name and one text per app language, indexed by the
/// language enum. Init allocates the array and fills slot 0.
/// </summary>
public class tPackWord
{    
    string[] m_word = null;
    string m_imageFile = null;
        
    public string GetWordText(tLocalization.eAppLang lang) 
    {
        return m_word[(int)lang];
    }
    
    public string GetImageFile() 
    {
        return m_imageFile;
    }
    
    public void Init(string name, string imageFile)
    {      
        m_word = new string[(int)tLocalization.eAppLang.Max];
            
        m_word[0] = name;
        m_imageFile = imageFile;
    }

    public void SetLangWord(tLocalization.eAppLang lang, string word)
    {
        m_word[(int)lang] = word;
    }
}
