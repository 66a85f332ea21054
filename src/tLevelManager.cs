/*
 * Supplies the tile layout for the next puzzle. When the list file exists under the persistent
 * data path's Levels folder, the level list and each level file are read from there; otherwise
 * they come from bundled Resources. LoadLevel picks a list entry, and UnpackLevel parses its tile
 * grid positions into m_tiles. UnpackLevel then trims the layout to a centred window and a layer
 * cap chosen from pack progress and difficulty, widening the window if too few tiles remain.
 * Finally it drops one tile if the count is odd.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One entry of the level list: a difficulty number and the level file name without its extension.
/// </summary>
public class tLevel
{
    public int m_difficulty;
    public string m_fileName;
}

public class tLevelManager : MonoBehaviour
{
    string m_levelName;

    private List<tLevel> m_levels = new List<tLevel>();

    /// <summary>
    /// The result of the last UnpackLevel, rebuilt on each successful load.
    /// </summary>
    public List<tTileDesc> m_tiles = new List<tTileDesc>();
    private static tLevelManager s_instance = null;
    /// <summary>
    /// Set once the external list is found; after that, level files are read only from the same
    /// external folder and never from Resources.
    /// </summary>
    private bool m_bExternalLevels;

    public int GetNumLevels()
    {
        return m_levels.Count;
    }

    public string GetLevelName()
    {
        return m_levelName;
    }

    public static tLevelManager Get()
    {
        return s_instance;
    }

    // Called when script loads before Start
    void Awake()
    {
        s_instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        LoadLevelList();
    }

    public void LoadLevelList()
    {
        string listText = null;

        TextAsset levelListText = null;

        // An external list takes priority over the bundled one.
        string listFileName = Application.persistentDataPath + "/Levels/_level_list.txt";
        if (System.IO.File.Exists(listFileName))
        {
            listText = System.IO.File.ReadAllText(listFileName);
            m_bExternalLevels = true;
        }
        else
        {
            levelListText = (TextAsset)Resources.Load("Levels/_level_list");
            listText = levelListText.text;
            Resources.UnloadAsset(levelListText);
        }

        // Each entry is a line of the form "difficulty,filename"; carriage returns are stripped
        // first so Windows line endings do not end up in file names.
        string text = listText.Replace("\r", string.Empty);
        string[] lines = text.Split('\n');

        m_levels.Clear();
        for (int i = 0; i < lines.Length; ++i)
        {
            string[] parts = lines[i].Split(',');
            // Lines with no comma or with more than one, including blank lines, are skipped; a
            // difficulty that does not parse is stored as 0.
            if (parts.Length == 2)
            {
                tLevel newLevel = new tLevel();

                int.TryParse(parts[0], out newLevel.m_difficulty);
                newLevel.m_fileName = parts[1];
                m_levels.Add(newLevel);
            }
        }
    }

    public void LoadLevel(int packLevel, int levelNumber, int difficulty)
    {
        string text = null;

        // Tries entries in turn until one loads; the list must not be empty, because the modulo by
        // its count comes first.
        for (; ; )
        {
            // Numbers past the end wrap: with 50 entries, levelNumber 120 selects entry 20, and if
            // that file is missing the next pass tries entry 21.
            levelNumber %= m_levels.Count;

            m_levelName = m_levels[levelNumber].m_fileName;
            tParseLogging.Log("LoadLevel " + m_levelName);

            bool bFailed = false;
            if (m_bExternalLevels)
            {
                string levelFileName = Application.persistentDataPath + "/Levels/" + m_levelName + ".txt";
                text = System.IO.File.Exists(levelFileName) ? System.IO.File.ReadAllText(levelFileName) : null;
                bFailed = (text == null);
            } else
            {
                TextAsset asset = (TextAsset)Resources.Load("Levels/" + m_levelName);
            
                if (asset != null)
                {
                    text = asset.text;
                    Resources.UnloadAsset(asset);
                } else
                {
                    bFailed = true;
                }
            }

            if (bFailed)
                levelNumber++;
            else
                break;
        }

        UnpackLevel(text, packLevel, difficulty);
    }

    public void LoadTutorialLevel()
    {
        // Always read from Resources with pack level 0 and difficulty 3; if the asset is missing,
        // m_tiles keeps its previous contents.
        TextAsset asset = (TextAsset)Resources.Load("Levels/Tutorial");
        if (asset != null)
        {
            string text = asset.text;
            Resources.UnloadAsset(asset);
            UnpackLevel(text, 0, 3);
        }
    }

    void UnpackLevel(string levelData, int packLevel, int difficulty)
    {
        // Quotes are removed so that a value such as GRIDX="5" parses as a plain number.
        string text = levelData.Replace("\r", string.Empty);
        string unquotedText = text.Replace("\"", string.Empty);

        string[] lines = unquotedText.Split('\n');

        m_tiles.Clear();

        int gridWidth = tGridControl.Get().m_gridSquareWidth;
        int gridHeight = tGridControl.Get().m_gridSquareHeight;
        int gridLayers = tGridControl.Get().m_maxLayers;

        int x = 0;
        int y = 0;
        int z = 0;

        // Bits record which keys of the current tile have been read: 1 for GRIDX, 2 for GRIDY and
        // 4 for LAYER. Keys may appear in any order, and a [TILE line starts over.
        int found = 0;

        // Starting mins at the grid size and maxs at zero lets the first accepted tile set both
        // bounds.
        tIVector3 mins = new tIVector3(gridWidth, gridHeight, gridLayers);
        tIVector3 maxs = new tIVector3(0, 0, 0);

        for (int i = 0; i < lines.Length; ++i)
        {
            if (lines[i].StartsWith("[TILE"))
            {
                found = 0;
            }
            else if (lines[i].StartsWith("GRIDX"))
            {
                string value = lines[i].Replace("GRIDX=", string.Empty);

                // int.Parse throws on a value that is not an integer.
                x = int.Parse(value);
                found |= 1;
            }
            else if (lines[i].StartsWith("GRIDY"))
            {
                string value = lines[i].Replace("GRIDY=", string.Empty);

                y = int.Parse(value);
                found |= 2;
            }
            else if (lines[i].StartsWith("LAYER"))
            {
                string value = lines[i].Replace("LAYER=", string.Empty);

                z = int.Parse(value);
                found |= 4;
            }

            if (found == 7)  // Is all keys found?
            {
                // Tiles outside the grid are dropped; the layer is only checked against its upper
                // limit.
                if ((x >= 0) && (x < gridWidth) && (y >= 0) && (y < gridHeight) && (z < gridLayers))
                {
                    if (x > maxs.x)
                        maxs.x = x;
                    if (x < mins.x)
                        mins.x = x;
                    if (y > maxs.y)
                        maxs.y = y;
                    if (y < mins.y)
                        mins.y = y;
                    if (z > maxs.z)
                        maxs.z = z;
                    if (z < mins.z)
                        mins.z = z;

                    tTileDesc newTile = new tTileDesc();

                    newTile.m_iPos = new tIVector3(x, y, z);

                    m_tiles.Add(newTile);
                }

                found = 0;
            }
        }

        int minPairs = GetMinimumPairs(packLevel, difficulty);
        int minTiles = minPairs*2;

        List<tTileDesc> removeTiles = new List<tTileDesc>();

        int clip = GetClipHoriz(packLevel, difficulty);
        int subClip = GetClipToHeight(packLevel, difficulty);

        tIVector3 origMins = new tIVector3(mins);
        tIVector3 origMaxs = new tIVector3(maxs);
        bool bDone = false;
        int tryCount = 0;
        while (!bDone)
        {
            mins = new tIVector3(origMins);
            maxs = new tIVector3(origMaxs);

            removeTiles.Clear();

            int dimX = maxs.x - mins.x;
            int dimY = maxs.y - mins.y;

            // dimX is max minus min, and the window is trimmed until that span equals clip, with
            // the smaller half taken from the low side. For example, span 20 and clip 13 give cutX
            // 7, so mins.x rises by 3 and maxs.x falls by 4.
            int cutX = dimX - clip;
            if (cutX > 0)
            {
                int cutX1 = cutX / 2;
                int cutX2 = cutX - cutX1;

                mins.x += cutX1;
                maxs.x -= cutX2;
            }

            // The same clip limits the vertical span.
            int cutY = dimY - clip;
            if (cutY > 0)
            {
                int cutY1 = cutY / 2;
                int cutY2 = cutY - cutY1;

                mins.y += cutY1;
                maxs.y -= cutY2;
            }

            // Layers above the table value are cut, whatever the layout's height.
            if(maxs.z > subClip)
            {
                maxs.z = subClip;
            }

            for (int i = 0; i < m_tiles.Count; ++i)
            {
                tIVector3 iPos = m_tiles[i].m_iPos;

                // Tiles are only collected here, so each retry starts again from the full tile
                // list and the original bounds.
                if (iPos.x < mins.x || iPos.x > maxs.x || iPos.y < mins.y || iPos.y > maxs.y || iPos.z > maxs.z)
                {
                    removeTiles.Add(m_tiles[i]);
                }
            }

            int tilesLeft = m_tiles.Count - removeTiles.Count;
            // If too few tiles are left, the window widens by one and the loop tries again. After
            // the eleventh failing attempt the loop stops, and that attempt's removals are applied
            // even though fewer than minTiles remain.
            if (tilesLeft < minTiles)
            {
                clip += 1;
                ++tryCount;
                if (tryCount > 10)
                {
                    bDone = true;
                }
            }
            else
            {
                bDone = true;
            }
        }

        tParseLogging.Log("UnpackLevel Tiles=" + m_tiles.Count.ToString() + " : Remove=" + removeTiles.Count.ToString());

        for (int i=0; i<removeTiles.Count; ++i)
        {
            m_tiles.Remove(removeTiles[i]);
        }

        // make sure we have an even number of tiles
        if ((m_tiles.Count & 1) != 0)
        {
            int layer = maxs.z;
            bool bFound = false;
            while (bFound == false)
            {
                for (int i = 0; i < m_tiles.Count; ++i)
                {
                    tIVector3 iPos = m_tiles[i].m_iPos;

                    if (iPos.z == layer)
                    {
                        m_tiles.RemoveAt(i);
                        bFound = true;
                        break;
                    }
                }
                layer--;
            }
        }
    }

    /// <summary>
    /// packLevel / 20 picks one of five columns, so pack levels 0–99 map to indexes 0–4, and
    /// difficulty picks the row. Pack level 45 at difficulty 1 gives 20 pairs, so at least 40 tiles
    /// must survive trimming. Any other difficulty returns 0, which accepts the first window.
    /// </summary>
    public int GetMinimumPairs(int level, int difficulty)
    {
        int[] LEVEL_1 = { 5, 10, 15, 20, 25 };
        int[] LEVEL_2 = { 10, 15, 20, 25, 30 };
        int[] LEVEL_3 = { 15, 20, 25, 30, 35 };
        int[] LEVEL_4 = { 20, 25, 30, 35, 40 };

        level /= 20;   // zero based

        int minPairs = 0;

        switch (difficulty)
        {
            case 0:
                minPairs = LEVEL_1[level];
                break;
            case 1:
                minPairs = LEVEL_2[level];
                break;
            case 2:
                minPairs = LEVEL_3[level];
                break;
            case 3:
                minPairs = LEVEL_4[level];
                break;
        }
        return minPairs;
    }

    /// <summary>
    /// Maximum span in grid cells allowed on each horizontal axis; pack level 45 at difficulty 2
    /// gives 14, which keeps a window 15 cells wide.
    /// </summary>
    int GetClipHoriz(int level, int difficulty)
    {
        int[] LEVEL_1 = { 8, 9, 10, 11, 12 };
        int[] LEVEL_2 = { 10, 11, 12, 13, 14 };
        int[] LEVEL_3 = { 12, 13, 14, 15, 16 };
        int[] LEVEL_4 = { 14, 15, 16, 17, 18 };

        level /= 20;   // zero based

        int clip = 0;

        switch (difficulty)
        {
            case 0:
                clip = LEVEL_1[level];
                break;
            case 1:
                clip = LEVEL_2[level];
                break;
            case 2:
                clip = LEVEL_3[level];
                break;
            case 3:
                clip = LEVEL_4[level];
                break;
        }
        return clip;
    }

    /// <summary>
    /// Highest layer kept, indexed the same way; difficulty 0 for pack levels 0–19 gives 0, which
    /// keeps only layer 0. A difficulty outside 0–3 also returns 0.
    /// </summary>
    int GetClipToHeight(int level, int difficulty)
    {
        int[] LEVEL_1 = { 0, 1, 1, 2, 2 };
        int[] LEVEL_2 = { 1, 1, 2, 2, 3 };
        int[] LEVEL_3 = { 2, 2, 3, 3, 4 };
        int[] LEVEL_4 = { 3, 3, 4, 5, 9 };

        level /= 20;   // zero based

        int maxLayer = 0;

        switch (difficulty)
        {
            case 0:
                maxLayer = LEVEL_1[level];
                break;
            case 1:
                maxLayer = LEVEL_2[level];
                break;
            case 2:
                maxLayer = LEVEL_3[level];
                break;
            case 3:
                maxLayer = LEVEL_4[level];
                break;
        }
        return maxLayer;
    }

}
