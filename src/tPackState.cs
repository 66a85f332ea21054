/*
 * Holds one pack's saved progress: a shuffled mapping from pack level to level list entry, whether
 * a puzzle is in play, its difficulty and tile count, and the board saved as JSON text. CreateJSON
 * rebuilds that text from the live grid only while this pack is current and its puzzle is active;
 * otherwise it returns the last text kept. InitFromJSON restores the level order, in-play flag and
 * difficulty from text of the same version. GetLevelIndex builds a new order on first use when
 * none was restored.
 */
using UnityEngine;
using SimpleJSON;

public class tPackState
{
    private bool m_bPuzzleInPlay;
    private int m_difficulty;
    private int m_numTiles;
    private int[] m_levelOrder;

    private tPack m_pack;
    private string m_json;
    /// <summary>
    /// Written into every save; InitFromJSON ignores text whose Version differs.
    /// </summary>
    private string m_version = "1.00";

    public tPackState(tPack pack)
    {
        m_pack = pack;
        m_json = string.Empty;
        m_bPuzzleInPlay = false;
        m_numTiles = 0;
    }

    public int GetDifficulty()
    {
        return m_difficulty;
    }

    public bool PuzzleInPlay()
    {
        return m_bPuzzleInPlay;
    }

    public int GetNumTiles()
    {
        return m_numTiles;
    }

    public void SetJSON(string str)
    {
        m_json = str;
    }

    public string GetJSON()
    {
        return m_json;
    }

    public void PuzzleInPlay(bool bInPlay)
    {
        m_bPuzzleInPlay = bInPlay;
        if (bInPlay == false)
        {
            // Dropping the text means a later CreateJSON that cannot save returns null rather than
            // an earlier board.
            m_json = null;
        }
    }

    public int GetLevelIndex(int packLevel)
    {
        if (m_levelOrder == null)
        {
            CreateLevelOrderList();
        }
        // packLevel must be 0–99.
        return m_levelOrder[packLevel];
    }

    /// <summary>
    /// Gives each of the 100 pack levels a distinct level list entry. A random index is drawn and,
    /// if an earlier pack level already has it, stepped forward with wrap-around until an unused
    /// one is found. With 150 levels and earlier picks 7 and 8, a draw of 7 becomes 9. The list
    /// needs at least 100 levels.
    /// </summary>
    public void CreateLevelOrderList()
    {
        int numLevels = tLevelManager.Get().GetNumLevels();

        m_levelOrder = new int[numLevels];

        for (int i = 0; i < 100; ++i)
        {
            m_levelOrder[i] = -1;
        }

        for (int i = 0; i < 100; ++i)
        {
            int levelIndex = UnityEngine.Random.Range(0, numLevels);

            bool bFound = false;
            while (bFound == false)
            {
                bool unique = true;

                for (int j = 0; j < i; ++j)
                {
                    if (levelIndex == m_levelOrder[j])
                    {
                        unique = false;
                        break;
                    }
                }

                if (unique == true)
                {
                    m_levelOrder[i] = levelIndex;
                    bFound = true;
                }
                else
                {
                    // move to next (wrap around)
                    levelIndex++;
                    levelIndex %= numLevels;
                }
            }
        }
    }

    public string CreateJSON()
    {
        bool canWeSaveThis = true;

        // Saving needs this pack to be the player's current one, a puzzle in play and an active
        // game screen; otherwise the last text, possibly null, is returned unchanged.
        if((tPlayer.Get().GetCurrentPackID() != m_pack.m_packID) || (m_bPuzzleInPlay == false))
        {
            canWeSaveThis = false;
        }

        if ((tGameScreen.Get() == null) || (!tGameScreen.Get().PuzzleActive()))
        {
            canWeSaveThis = false;
        }

        if (!canWeSaveThis)
        {
            return m_json;
        }

        m_numTiles = tGridControl.Get().GetNumTiles();
        m_difficulty = tPlayerGame.Get().m_difficulty;

        string packString = string.Empty;

        // Every value, numbers included, is written as a JSON string; LevelOrder is the 100
        // indexes joined by commas.
        packString += "{\n"; // start packstate

        packString += " \"Version\": \"" + m_version + "\",\n";

        string levelOrder = string.Empty;
        for (int j = 0; j < 100; ++j)
        {
            levelOrder += m_levelOrder[j].ToString();
            if (j < 99)
            {
                levelOrder += ",";
            }
        }

        packString += " \"LevelOrder\": \"" + levelOrder + "\",\n";

        packString += " \"InPlay\": \"" + (m_bPuzzleInPlay ? "1" : "0") + "\",\n";

        packString += " \"Difficulty\": \"" + m_difficulty.ToString() + "\",\n";

        packString += " \"NumTiles\": \"" + m_numTiles.ToString() + "\",\n";

        packString += " \"Tiles\": [\n";   // start tiles

        for (int i = 0; i < m_numTiles; i++)
        {
            tTileObj tile = tGridControl.Get().GetTileFromIndex(i);
            // Each tile writes its own JSON object; commas go only between objects, which keeps
            // the array valid.
            packString += tile.CreateJSON();
            if (i < m_numTiles - 1)
            {
                packString += ",";
            }
            packString += "\n";
        }

        packString += "]\n"; // end tiles
        packString += "}\n"; // end of pack state

        m_json = packString;
        return packString;
    }

    public void InitFromJSON(string json)
    {
        m_json = json;

        // Cleared first, so text that is missing or of another version leaves no puzzle in play.
        m_bPuzzleInPlay = false;

        if ((json != null) && (json != string.Empty))
        {
            JSONNode j = JSON.Parse(m_json);
            if (j != null)
            {
                string version = j["Version"];
                if (version != null)
                {
                    if (version == m_version)
                    {
                        string levelOrder = j["LevelOrder"];
                        if (levelOrder != null)
                        {
                            m_levelOrder = new int[100];
                            string[] levelSplit = levelOrder.Split(',');
                            // Expects 100 comma-separated entries; an entry that fails to parse
                            // becomes 0.
                            for (int l = 0; l < 100; ++l)
                            {
                                int.TryParse(levelSplit[l], out m_levelOrder[l]);
                            }
                        }

                        string inPlay = j["InPlay"];
                        if (inPlay != null)
                        {
                            int inPlayValue = 0;
                            int.TryParse(inPlay, out inPlayValue);
                            m_bPuzzleInPlay = (inPlayValue > 0) ? true : false;
                        }

                        string difficulty = j["Difficulty"];
                        // A missing or invalid Difficulty becomes 0.
                        int.TryParse(difficulty, out m_difficulty);
                    }
                }
            }
        }
    }
}
