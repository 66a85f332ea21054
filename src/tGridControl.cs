/*
 * Runs a tile-pairing puzzle board: it builds the level's tiles, records which grid cells each
 * tile covers across stacked layers, works out which tiles are free to take, and drives play
 * through a state machine stepped in Update. BuildLevel creates or restores the tiles, gives them
 * pictures, and fills the 3D occupancy array; StartPuzzle then enters Playing. Clicks, hints,
 * shuffles and undo each set m_removePair or the state, and Update carries out the removal,
 * animation waits and restoring over later frames. The grid and the lists m_activeTiles,
 * m_freeTiles and m_blockedTiles must be kept in step, because the free test reads only the grid.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class tGridControl : MonoBehaviour
{
    /// <summary>
    /// Board size in tiles. Start doubles these into m_gridSquareWidth and m_gridSquareHeight
    /// because each tile covers 2x2 grid squares, so the default of 12 gives a grid 24 squares
    /// wide.
    /// </summary>
    [HideInInspector]
    public int m_gridTileWidth = 12;
    [HideInInspector]
    public int m_gridTileHeight = 12;
    [HideInInspector]
    public int m_gridSquareWidth;
    [HideInInspector]
    public int m_gridSquareHeight;
    /// <summary>
    /// Depth of the grid's third index, 0 to m_maxLayers-1. A tile on the top layer has no layer
    /// above it, so GetRemoveDir treats its top as open.
    /// </summary>
    [HideInInspector]
    public int m_maxLayers = 8;

    public tTileObj m_tilePrefab;
    /// <summary>
    /// Scene tiles placed for editing only. Start destroys them before any level is built.
    /// </summary>
    public tTileObj[] m_demoTiles;

    public Material[]   m_tileMaterials;
    public Material[]   m_selectedMaterials;
    public Material[]   m_blockedMaterials;
    public Material[]   m_tileAlphaMaterials;
    public Color[]      m_tilePicColors;

    /// <summary>
    /// Occupancy indexed [x, y, layer] in grid squares. -1 marks an empty cell. Any other value
    /// marks the cell as covered, and GetRemoveDir only checks for -1.
    /// </summary>
    private int[,,]                 m_grid;
    /// <summary>
    /// Every tile made for the current level, including tiles already removed from the board. Tile
    /// IDs are resolved against this list by a linear search.
    /// </summary>
    private List<tTileObj>          m_allTiles = new List<tTileObj>();
    /// <summary>
    /// Tiles still on the board. Removal takes tiles out of this list, and Undo or AssignTilePics
    /// puts them back.
    /// </summary>
    private List<tTileObj>          m_activeTiles = new List<tTileObj>();
    private List<tTileObj>          m_freeTiles = new List<tTileObj>();
    /// <summary>
    /// Rebuilt by FindFreeTiles from m_activeTiles: the free list holds tiles that GetRemoveDir
    /// says can be taken, and the blocked list holds the rest.
    /// </summary>
    private List<tTileObj>          m_blockedTiles = new List<tTileObj>();
    /// <summary>
    /// Removed pairs in removal order. Undo pops the last two entries, so it restores the most
    /// recent pair first.
    /// </summary>
    private List<tTileObj>          m_undoTiles = new List<tTileObj>();
    private Vector3                 m_topLeft;
    /// <summary>
    /// The pair to act on. It is filled by clicks, hints or the move check, and read by the
    /// FruitNinja, RemovePair and MakeNextMove states.
    /// </summary>
    private tTileObj[]              m_removePair = new tTileObj[2];
    
    /// <summary>
    /// ID of the highlighted tile, or -1 when no tile is selected.
    /// </summary>
    private int                     m_selectedTileID = -1;
    /// <summary>
    /// Set when a pair is taken. The next Playing entry reads it to decide on the rating prompt,
    /// then clears it.
    /// </summary>
    private bool                    m_bJustRemovedPair;
    private bool                    m_bInputEnabled;

    /// <summary>
    /// The deal sound waits for both flags. StartPuzzle sets the first and clears the second, and
    /// PlayDealSFXAllowed grants the second.
    /// </summary>
    private bool                    m_bPlayDealSFX;
    private bool                    m_bPlayDealSFXAllowed;

    public int                      GetSelectedTileID()         { return m_selectedTileID; }
    public int                      GetNumTiles()               { return m_allTiles.Count; }
    public int                      GetNumActiveTiles()         { return m_activeTiles.Count; }
    
    public void                     Shuffle()                           { m_state.SetMain((int)eState.Shuffle); }
    public Vector3                  GetTopLeft()                        { return m_topLeft; }
    public void                     EnableInput(bool bEnable)           { m_bInputEnabled = bEnable; }
    public bool                     InputEnabled()                      { return m_bInputEnabled; }
    public void                     PlayDealSFXAllowed()                { m_bPlayDealSFXAllowed = true; }

    enum eState
    {
        Idle,
        Playing,
        Shuffle,
        RemovePair,
        FruitNinja,
        MakeNextMove,
        Undo,
        NoMoreMoves,
    }
    /// <summary>
    /// Holds a main state (eState) and a sub-step counter, and Update advances it each frame.
    /// Multi-step states use IncSub to move to their next sub-step and SetMain to hand over to
    /// another state.
    /// </summary>
    private tState  m_state = new tState();

    /// <summary>
    /// Single instance reached through Get(). Awake sets it, so callers in other objects' Start or
    /// later can use it.
    /// </summary>
    private static tGridControl s_instance = null; 
    public static tGridControl Get()                            { return s_instance; }
    private void Awake()                                        { s_instance = this; }

	// Use this for initialization
	void Start ()
    {
        if (m_demoTiles != null)
        {
            for (int i = 0; i < m_demoTiles.Length; ++i)
            {
                if (m_demoTiles[i] != null)
                {
                    Destroy(m_demoTiles[i].gameObject);
                }
            }
            m_demoTiles = null;
        }

        // Grid tiles are double the size of the game tiles
        m_gridSquareWidth  = m_gridTileWidth * 2;
        m_gridSquareHeight = m_gridTileHeight * 2;

        m_bJustRemovedPair = false;
	}

	// Update is called once per frame
	void Update ()
    {
        // The state timer is advanced before the switch, so GetTime checks below see this frame's
        // time.
        m_state.Update();

        switch ((eState)m_state.GetMain())
        {
            case eState.Idle:
                break;

            case eState.Playing:
                // Sub-step 0 runs once per entry into Playing. It refreshes the free and blocked
                // tiles and checks whether any move is left.
                if (m_state.GetSub() == 0)
                {
                    m_state.IncSub();
                    // This also fills m_freeTiles through FindFreeTiles. TryRemoveFreePair below
                    // reads that list, so the call must come first.
                    ShowBlockedTiles();

                    // Fires only on the Playing entry straight after a removal that leaves exactly
                    // 4 tiles.
                    if (m_bJustRemovedPair && m_activeTiles.Count == 4)
                    {
                        tAdManager.Get().TriggerRateAppPopUp();
                    }
                    m_bJustRemovedPair = false;

                    tTutorial.Get().StartStage(tPlayerGame.Get().GetTutorialStage());

                    // Find possible moves
                    if (m_activeTiles.Count > 2)
                    {
                        // This only probes for a free matching pair; nothing is removed. Holding
                        // the N key makes the probe report no move.
                        bool bMoveFound = TryRemoveFreePair() && !Input.GetKey(KeyCode.N);
                        // Clears the probe's result so that a later hint or click does not act on
                        // a stale pair.
                        m_removePair[0] = m_removePair[1] = null;
                        tHintButtons.Get().PopButtons(!bMoveFound);
                        if (!bMoveFound)
                        {
                            tTutorial.Get().NoMoreMoves();
                            // The restart prompt, unless the tutorial is showing the hint buttons.
                            if (tPlayerGame.Get().GetTutorialStage() != (int)tTutorial.eStage.NoMoreMoves)
                            {
                                m_state.SetMain((int)eState.NoMoreMoves);
                            }
                        }
                    }
                }

                // Checked every Playing frame, so the deal sound plays on the first frame after
                // both flags are set.
                if (m_bPlayDealSFX && m_bPlayDealSFXAllowed)
                {
                    tSound.Get().PlaySFX(tSound.eSfx.TilesDealing, tSound.ePriority.Med);  
                    m_bPlayDealSFX = false;
                } 
                break;

            case eState.Shuffle:
                switch(m_state.GetSub())
                {
                    case 0:     // Anim tiles out
                    {
                        // Each tile is sent to a point 15 units from the origin, keeping its own
                        // depth. ShuffleOut also gets a random start delay of up to 0.1 s.
                        float radius = 15f;
                        for (int i = 0; i < m_activeTiles.Count; ++i)
                        {
                            // The angle is picked in 0..360 but passed to Sin/Cos, which take
                            // radians. It still gives a point on a circle of that radius, just not a
                            // uniform spread.
                            float angle = UnityEngine.Random.Range(0f, 360);
                            Vector3 start = new Vector3(Mathf.Sin(angle) * radius, Mathf.Cos(angle) * radius, m_activeTiles[i].transform.localPosition.z);
                            m_activeTiles[i].ShuffleOut(start, UnityEngine.Random.Range(0f, 0.1f));
                        }

                        tSound.Get().PlaySFX(tSound.eSfx.Shuffle, tSound.ePriority.Med);
                        m_state.IncSub();
                        break;
                    }

                    case 1:     // Wait
                    {
                        // Waits until no active tile reports Busy, so pictures are not swapped
                        // while tiles are still moving out.
                        bool bDone = true;
                        for (int i = 0; i < m_activeTiles.Count; ++i)
                        {
                            if (m_activeTiles[i].Busy())
                                bDone = false;
                        }
                        if (bDone)
                        {
                            m_state.IncSub();
                        }
                        break;
                    }

                    case 2:
                    {
                        // Pictures are exchanged while the tiles are off the board. Tile positions
                        // and grid cells stay the same.
                        ShuffleTiles();

                        for (int i = 0; i < m_activeTiles.Count; ++i)
                        {
                            m_activeTiles[i].ShuffleIn(UnityEngine.Random.Range(0f, 0.1f));
                        }
                        m_state.IncSub();
                        break;
                    }

                    case 3:     // Wait
                    {
                        bool bDone = true;
                        for (int i = 0; i < m_activeTiles.Count; ++i)
                        {
                            if (m_activeTiles[i].Busy())
                                bDone = false;
                        }
                        if (bDone)
                        {
                            // Returning to Playing re-runs the move check on the new picture
                            // layout.
                            m_state.SetMain((int)eState.Playing);
                        }   
                        break;
                    }
                }
                break;

            case eState.RemovePair:
                for (int i = 0; i < 2; ++i)
                {
                    // Each tile's direction is read before its own cells are cleared. The second
                    // tile is checked after the first tile's cells are already gone.
                    int removeDir = GetRemoveDir(m_removePair[i].GetID());

                    // Remove from the grid
                    SetGridOccupied(m_removePair[i].GetIPos(), -1);

                    // Animate the tile off screen
                    m_removePair[i].AnimOff(removeDir, 0f);

                    // Remove from active tiles list
                    m_activeTiles.Remove(m_removePair[i]);
                }
                m_state.SetMain((int)eState.Playing);
                break;

            case eState.FruitNinja:
                switch(m_state.GetSub())
                {
                    case 0:         // Remove pair from grid and put in undo list
                        // Unlike RemovePair, these tiles go to m_undoTiles rather than being
                        // animated off here, so Undo can bring them back.
                        for (int i = 0; i < 2; ++i)
                        {
                            SetGridOccupied(m_removePair[i].GetIPos(), -1);

                            // Move to undo list
                            m_undoTiles.Add(m_removePair[i]);

                            // Remove from active tiles list
                            m_activeTiles.Remove(m_removePair[i]);
                        }
                        tFlurry.Get().LogEvent("PairRemoved");
                        // tFruitNinja gets both tiles and animates them. Sub-step 1 waits until it
                        // stops reporting Busy.
                        tFruitNinja.Get().Play(m_removePair[0], m_removePair[1]);

                        m_bJustRemovedPair = true;
                        // The board has shrunk, so the camera frame is recomputed with an animated
                        // rather than instant change.
                        FindPuzzleDims(false);
                        m_state.IncSub();
                        break;

                    case 1:         // Wait
                        if (!tFruitNinja.Get().Busy())
                        {
                            tTutorial.Get().FruitNinjaComplete();
                            m_state.SetMain((int)eState.Playing);
                        }
                        break;
                }
                break;

            case eState.MakeNextMove:
                switch(m_state.GetSub())
                {
                    case 0:         // Show first tile
                        tSound.Get().PlaySFX(tSound.eSfx.MakeMoveHint, tSound.ePriority.Med);

                        // Turn off selected tile
                        if (m_selectedTileID != -1)
                        {
                            // GetTileFromID needs an ID that exists in m_allTiles;
                            // m_selectedTileID is only set from tiles in that list.
                            tTileObj tile = GetTileFromID(m_selectedTileID);
                            tile.SetSelected(false);
                            m_selectedTileID = -1;
                        }
                        // Highlights the first tile of the hint pair. The second is highlighted in
                        // sub-step 1 once m_state.GetTime() passes 0.5.
                        m_removePair[0].SetSelected(true);
                        m_state.IncSub();
                        break;

                    case 1:         // delay then show second
                        if (m_state.GetTime() > 0.5f)
                        {
                            m_removePair[1].SetSelected(true);
                            m_state.IncSub();
                        }
                        break;

                    case 2:         // Then act on pair
                        if (m_state.GetTime() > 1f)
                        {
                            // After the timer passes 1, the highlighted pair is handed to
                            // FruitNinja, which removes it even if one of the tiles is blocked.
                            m_state.SetMain((int)eState.FruitNinja);
                        }
                        break;
                }
                break;

            case eState.Undo:
                switch(m_state.GetSub())
                {
                    case 0:
                    {
                        tSound.Get().PlaySFX(tSound.eSfx.Undo, tSound.ePriority.Med);

                        // Restore tiles back to grid from undo list
                        for (int i = 0; i < 2; ++i)
                        {
                            // Takes entries from the end of the list, so the two tiles of the
                            // latest removal come back first.
                            int last = m_undoTiles.Count - 1;
                            tTileObj tile = m_undoTiles[last];

                            // Add back to active tiles list
                            tile.transform.parent = transform;
                            // The tile is re-parented and its scale and rotation reset before
                            // AnimOn, so it returns in the grid's frame.
                            tile.transform.localScale = Vector3.one;
                            tile.transform.localRotation = Quaternion.identity;
                            m_activeTiles.Add(tile);

                            // Put back in grid
                            SetGridOccupied(tile.GetIPos(), tile.GetID());

                             // Remove from undo list
                            m_undoTiles.RemoveAt(last);

                            // Animate back
                            tile.AnimOn(0f);
                        }

                        // The grid, active list and camera frame are updated one frame before play
                        // resumes.
                        m_state.IncSub();
                        break;
                    }

                    case 1:
                        // Reframes the camera around the restored board before Playing re-runs the
                        // move check.
                        FindPuzzleDims(false);
                        m_state.SetMain((int)eState.Playing);
                        break;
                }
                break;

            case eState.NoMoreMoves:
                switch(m_state.GetSub())
                {
                    case 0:
                        {
                            string title = tLocalization.Get().GetLocalizedString("GameTitle");
                            string message = tLocalization.Get().GetLocalizedString("NoMoreMoves");
                            string button = tLocalization.Get().GetLocalizedString("Restart");

                            // Prevent apps thing responding to back button whilst we are showing message
                            tGameScreen.Get().m_bHandleBackButton = false;
                            // A one-button message. Sub-step 1 polls it every frame until a button
                            // or the back button closes it.
                            tGameMessage.Get().Open(tGameMessage.eType.Yes, title, message, button, false, -1);
                            m_state.IncSub();
                            break;
                        }
                    case 1:
                        {
                            // Either a message result or a back-button press ends the prompt. The
                            // back flag is cleared so the press is not handled again.
                            if (tGameMessage.Get().GetResult() != tGameMessage.eButtonID.None || tStoreCommonScene.Get().BackButtonPressed())
                            {
                                tStoreCommonScene.Get().BackButtonPressed(false);
                                tGameScreen.Get().m_bHandleBackButton = true;
                                tGameMessage.Get().Close();
                                m_state.SetMain((int)eState.Playing);
                                // Play goes on without checking for moves again until the next move,
                                // so a closed prompt does not open again at once.
                                m_state.IncSub();

                                // Only the Yes result restarts. A back press closes the prompt and
                                // play continues on the same board.
                                if (tGameMessage.Get().GetResult() == tGameMessage.eButtonID.Yes)
                                {
                                    tGameScreen.Get().RestartPuzzle();
                                }
                            }
                            break;
                        }
                }
                break;
        }
    }
    
    /// <summary>
    /// Begins play on a board BuildLevel has made. It sets the free and blocked looks, frames the
    /// camera instantly, clears any selection, enables input and arms the deal sound before
    /// entering Playing.
    /// </summary>
    public void StartPuzzle()
    {
        tParseLogging.Log("StartPuzzle1");
        ShowBlockedTiles();
        FindPuzzleDims(true);

        m_selectedTileID = -1;
        EnableInput(true);
        m_bPlayDealSFXAllowed = false;
        m_bPlayDealSFX = true;

        tParseLogging.Log("StartPuzzle2");

        m_state.SetMain((int)eState.Playing);
    }

    /// <summary>
    /// Idle does nothing in Update, so after this no move checks, shuffles or removals advance.
    /// </summary>
    public void EndPuzzle()
    {
        tParseLogging.Log("PuzzleFinished");
        m_state.SetMain((int)eState.Idle);
    }

    /// <summary>
    /// With no tiles nothing is changed. Otherwise every active tile gets a blocked or unblocked
    /// look from a fresh FindFreeTiles pass.
    /// </summary>
    private void ShowBlockedTiles()
    {
        if (m_allTiles.Count > 0)
        {
            FindFreeTiles();

            // Set tiles that are clickable
            for (int i = 0; i < m_freeTiles.Count; ++i)
            {
                m_freeTiles[i].SetBlocked(false);
            }

            // Set tiles that are NOT clickable
            for (int i = 0; i < m_blockedTiles.Count; ++i)
            {
                m_blockedTiles[i].SetBlocked(true);
            }
        }
    }
    
    /// <summary>
    /// Throws away all previous tiles, then builds either the saved puzzle or a new one. It then
    /// prepares the image cache for the pictures in use, animates the tiles in and frames the
    /// camera instantly.
    /// </summary>
    public void BuildLevel()
    {
        // Destroy all tile objects
        for (int i = 0; i < m_allTiles.Count; ++i)
        {
            if (m_allTiles[i] != null)
            {
                Destroy(m_allTiles[i].gameObject);
            }
        }

        m_allTiles.Clear();
        m_activeTiles.Clear();
        m_freeTiles.Clear();
        m_blockedTiles.Clear();
        m_undoTiles.Clear();

        // The pack state decides between resuming and starting fresh. RecreateSavedLevel clears
        // the saved JSON once it has read it.
        tPackState packState = tPlayerGame.Get().GetCurrentPackState();
        if (packState.PuzzleInPlay())
        {
            // Resuming a saved puzzle
            RecreateSavedLevel();
        }
        else
        {
            // A new puzzle is starting
            CreateNewLevel();
        }

        // Create the runtime tile cache
        int packLevel = tPlayer.Get().GetCurrentPack().GetLevel();
        // For 144 tiles this gives 144 / 4 + 2 = 38 cache slots, with integer division.
        int numPics = m_allTiles.Count / 4 + 2;      // Need enough to display twice the 4-set of tiles that are in play at once
        tImageCache.Get().Init(tPlayer.Get().GetCurrentPackID(), packLevel, numPics);

        for (int i = 0; i < m_allTiles.Count; ++i)
        {
            // Every tile, in play or not, marks its picture as needed.
            tImageCache.Get().SetPicRequired(m_allTiles[i].GetPicNum());
        }

        // Lower layers animate in first, with a short stagger between tiles.
        SetTileStartPositions();
        ShowBlockedTiles();
        FindPuzzleDims(true);
    }
    
    /// <summary>
    /// Loads a level descriptor, either the tutorial or the pack level for the current difficulty,
    /// makes one tile object per descriptor entry, builds the grid and assigns pictures. Tutorial
    /// pictures are fixed and the rest are dealt by AssignTilePics.
    /// </summary>
    private void CreateNewLevel()
    {
        tParseLogging.Log("CreateNewLevel");

        tPackState packState = tPlayerGame.Get().GetCurrentPackState();
        int packLevel = tPlayer.Get().GetCurrentPack().GetLevel(); 
        // Maps the pack's level number to an entry through the pack state. That entry is passed to
        // LoadLevel as the level index.
        int levelIndex = packState.GetLevelIndex(packLevel);

        // Create level from level descriptor
        if (tPlayerGame.Get().GetTutorialStage() < (int)tTutorial.eStage.GotoStore)
        {
            tLevelManager.Get().LoadTutorialLevel();
        }
        else
        {
            tLevelManager.Get().LoadLevel(packLevel, levelIndex, tPlayerGame.Get().m_difficulty);
        }

        // With the default 12x12 tiles this gives m_topLeft = (0.4 - 4.8, -0.5 + 6, 0) = (-4.4,
        // 5.5, 0).
        float left = 0.4f - m_gridTileWidth  * 0.4f;
        float top  = -0.5f + m_gridTileHeight * 0.5f;
        m_topLeft = new Vector3(left, top, 0);

        // Create tile gameobjects
        tLevelManager level = tLevelManager.Get();
        int numTiles = level.m_tiles.Count;

        string separator = " | ";
        string debugString = "Create New Level" + separator;
        debugString += "NumTiles=" + numTiles.ToString() + separator;
        debugString += "LevelName=" + level.GetLevelName() + separator;
        debugString += "PackLevel=" + packLevel.ToString() + separator;
        debugString += "Difficulty=" + tPlayerGame.Get().m_difficulty.ToString() + separator;
        tParseLogging.Log(debugString);

        for (int i = 0; i < numTiles; ++i)
        {
            tTileDesc tile = level.m_tiles[i];

            // Create game tile object
            tTileObj tileObj = (tTileObj)Instantiate(m_tilePrefab);

            // Set position from descriptor
            tileObj.Setup(i, tile.m_iPos);

            // Add to list
            m_allTiles.Add(tileObj);
            // New tiles start both in the full list and in the active list. Their list position is
            // also the ID passed to Setup.
            m_activeTiles.Add(tileObj);
        }

        // Needs all tiles in m_activeTiles first, since it marks the cells of each active tile.
        SetupGrid();

        // For tutorial, pic assignment is scripted
        if (tPlayerGame.Get().GetTutorialStage() < (int)tTutorial.eStage.GotoStore)
        {
            // Fixed pictures for the first six tiles: tiles 0 and 1 share one picture, 2 and 5
            // share one, and 3 and 4 share one. The tutorial level must have at least six tiles.
            m_allTiles[0].SetPic(3);
            m_allTiles[1].SetPic(3);
            m_allTiles[2].SetPic(0x2b);
            m_allTiles[5].SetPic(0x2b);
            m_allTiles[3].SetPic(8);
            m_allTiles[4].SetPic(8);
        }
        else
        {
            bool bDone = false;
            // Up to 10 deals are tried until one pairs every tile using free tiles only. If all 10
            // fail, the last deal is kept.
            for (int i = 0; !bDone && i < 10; ++i)
            {
                bDone = AssignTilePics();
            }
        }
    }

    /// <summary>
    /// Rebuilds tiles from the pack state's saved JSON, restores the saved difficulty, then removes
    /// tiles the save marks as out of play from the active list and the grid. Those tiles stay in
    /// m_allTiles.
    /// </summary>
    private void RecreateSavedLevel()
    {
        tPackState packState = tPlayerGame.Get().GetCurrentPackState();
        tPlayerGame.Get().m_difficulty = packState.GetDifficulty();

        float left = 0.4f - m_gridTileWidth  * 0.4f;
        float top  = -0.5f + m_gridTileHeight * 0.5f;
        m_topLeft = new Vector3(left, top, 0);
 
        tParseLogging.Log("RecreateSavedLevel");
        string json = packState.GetJSON();
        // With no saved JSON, no tiles are made and the grid is built empty.
        if (json != null && json != string.Empty)
        {
            var parsed = JSON.Parse(json);

            // Any exception while reading the tile array stops the loop silently. Tiles created
            // before the failure are kept.
            try
            {
                JSONArray tiles = (JSONArray)parsed["Tiles"];
                int count = tiles.Count;
                for (int i = 0; i < count; ++i)
                {   
                    JSONNode node = tiles[i];

                    // Create game tile object
                    tTileObj tileObj = (tTileObj)Instantiate(m_tilePrefab);
                    tileObj.InitFromJSON(node);
                    tileObj.Setup(i);
                    m_allTiles.Add(tileObj);
                    m_activeTiles.Add(tileObj);
                }
            }
            catch (System.Exception)
            {
            }
            // The saved copy is cleared after it is read, whether or not parsing succeeded.
            packState.SetJSON(null);
        }

        tParseLogging.Log("NumTiles=" + m_allTiles.Count.ToString());

        // Marks every tile first. The loop below then clears the cells of tiles that are no longer
        // in play.
        SetupGrid();

        for (int i = 0; i < m_allTiles.Count; ++i)
        {
            if (!m_allTiles[i].IsInPlay())
            {
                m_activeTiles.Remove(m_allTiles[i]);
                SetGridOccupied(m_allTiles[i].GetIPos(), -1);
            }
        }
        tParseLogging.Log("ActiveTiles=" + m_activeTiles.Count.ToString());
    }

    /// <summary>
    /// Starts each in-play tile's entry animation, layer by layer, with delays growing by 0.02 s.
    /// For 144 tiles the last one starts at 143 × 0.02 = 2.86 s.
    /// </summary>
    private void SetTileStartPositions()
    {
        float time = 0f;
        int numTiles = GetNumTiles();
        for (int iZ = 0; iZ < m_maxLayers; ++iZ)
        {
            for (int i = 0; i < numTiles; ++i)
            {
                tTileObj tile = m_allTiles[i];
                if (tile.IsInPlay() && tile.GetIPos().z == iZ)
                {
                    tile.AnimOn(time);
                    time += 0.02f;      // Slight stagger
                }
            }
        }
    }

    /// <summary>
    /// Needs a full pair on the undo list and a board at rest in Playing, so undo cannot start
    /// during a shuffle, a removal or a hint.
    /// </summary>
    public bool CanUndo()          { return m_state.GetMain() == (int)eState.Playing && m_undoTiles.Count >= 2; }

    public void Undo()
    {
        if (CanUndo())
        {
            m_state.SetMain((int)eState.Undo);
        }
    }

    /// <summary>
    /// Reassigns the pictures already on the active tiles in a new random order. The set of
    /// pictures is unchanged, and tiles that have been removed keep theirs.
    /// </summary>
    public void ShuffleTiles()
    {
        int numTiles = m_activeTiles.Count;

        // Get a random shuffled list of source tiles
        int[] sourceTile = new int[numTiles];
        // sourceTile[i] chooses which old picture tile i receives.
        tUtils.RandomOrderList(sourceTile);

        // Get current array of pic numbers
        int[] picNums = new int[numTiles];
        // The pictures are copied out before any are written, so reassigning one tile does not
        // change what later tiles read.
        for (int i = 0; i < numTiles; ++i)
        {
            picNums[i] = m_activeTiles[i].GetPicNum();
        }

        // Assign shuffled pic numbers
        for (int i = 0; i < numTiles; ++i)
        {
            int srcIndex = sourceTile[i];
            m_activeTiles[i].SetPic(picNums[srcIndex]);
        }
    }

    /// <summary>
    /// Deals pictures so the board can be cleared. It repeatedly picks two random free tiles, gives
    /// them the next picture, and empties their cells so other tiles become free, working the
    /// puzzle backwards. Afterwards it restores all tiles to the active list and rebuilds the grid.
    /// It returns false if it ever had to pair tiles that were not free.
    /// </summary>
    bool AssignTilePics()
    {
        bool bRet = true;

        // Picture numbers start at the pack level modulo 100 and wrap at 100. Level 98 uses 98,
        // 99, 0, and so on.
        int picID = tPlayer.Get().GetCurrentPack().GetLevel() % 100;
        int numTiles = m_allTiles.Count; 
        // Example: 144 tiles gives 72 pairs and 36 pictures. The array holds each picture twice,
        // so each picture covers two pairs, or four tiles.
        int numPairs = (numTiles + 1) / 2;
        int numAssignablePics = (numPairs + 1) / 2;

        // Create array of pic numbers
        int[] picNumber = new int[numAssignablePics * 2];
        for (int i = 0; i < (numAssignablePics * 2); i += 2)
        {
            picNumber[i + 0] = picID;
            picNumber[i + 1] = picID;
            picID++;
            picID %= 100;
        }

        // Randomize order
        tUtils.RandomShuffleList(picNumber);

        int[] freeIndex = new int[2];
        int pairIndex = 0;
        bool bDone = false;
        // Each pass takes one pair out of the active list. The loop ends only when the active list
        // is empty.
        while (!bDone)
        {
            FindFreeTiles();
            if (m_freeTiles.Count >= 2)
            {
                // Find 2 random free tiles, prevent pairing itself
                freeIndex[0] = UnityEngine.Random.Range(0, m_freeTiles.Count);
                freeIndex[1] = UnityEngine.Random.Range(0, m_freeTiles.Count);
                // When both random picks land on the same tile, the second moves to the next
                // index, wrapping. With 3 free tiles, picks 2 and 2 become 2 and 0.
                if (freeIndex[0] == freeIndex[1])
                {
                    freeIndex[1]++;
                    freeIndex[1] %= m_freeTiles.Count;
                }

                // Set tiles to assigned pic number
                for (int i = 0; i < 2; ++i)
                {
                    tTileObj tile = m_freeTiles[freeIndex[i]];
                    tile.SetPic(picNumber[pairIndex]);
                    // Emptying these cells frees neighbouring tiles for the next FindFreeTiles
                    // pass.
                    SetGridOccupied(tile.GetIPos(), -1);

                     m_activeTiles.Remove(tile);
                }
                pairIndex++;
            }
            else if (m_activeTiles.Count > 0)
            {
                // Stuck on last tile, cant set pic based on free
                bRet = false;

                // With an odd tile count, the last tile cannot be paired. It is dropped from
                // m_allTiles and destroyed.
                if (m_activeTiles.Count < 2)
                {
                    // Stray tile - remove it
                    tTileObj tile = m_activeTiles[0];
                    // The stray tile is destroyed and dropped from m_allTiles, so any retry deals
                    // with one tile fewer.
                    m_activeTiles.Remove(tile);
                    m_allTiles.Remove(tile);
                    Destroy(tile.gameObject);
                    continue;
                }
                // No free pair is left, so the first two remaining tiles are paired regardless of
                // position.
                tTileObj tile1 = m_activeTiles[0];
                tTileObj tile2 = m_activeTiles[1];
                tile1.SetPic(picNumber[pairIndex]);
                tile2.SetPic(picNumber[pairIndex]);
                SetGridOccupied(tile1.GetIPos(), -1);
                SetGridOccupied(tile2.GetIPos(), -1);
                m_activeTiles.Remove(tile1);
                m_activeTiles.Remove(tile2);
                pairIndex++;
            }
            else
            {
                // All tiles assigned
                bDone = true;
            }
        }

        // Put active tiles back
        for (int i = 0; i < m_allTiles.Count; ++i)
        {
            // Every tile returns to m_activeTiles in m_allTiles order.
            m_activeTiles.Add(m_allTiles[i]);
        }

        // Rebuilds the occupancy that the dealing loop emptied.
        SetupGrid();

        return bRet;
    }

    /// <summary>
    /// Rebuilds both lists from m_activeTiles using GetRemoveDir, so the result follows the grid's
    /// current contents.
    /// </summary>
    void FindFreeTiles()
    {
        m_freeTiles.Clear();
        m_blockedTiles.Clear();

        // Create list of all the tiles that can be un-ticked
        for (int i = 0; i < m_activeTiles.Count; ++i)
        {
            tTileObj tile = m_activeTiles[i];
            if (GetRemoveDir(tile) != 0)
                m_freeTiles.Add(tile);
            else
                m_blockedTiles.Add(tile);
        }
    }

    /// <summary>
    /// Computes the camera frame around the active tiles' grid bounds: centre, a margin, room for
    /// stacked layers, a minimum size of 3, and a horizontal scale of 0.8. The result goes to
    /// tZoomControl. Nothing happens with no active tiles.
    /// </summary>
    void FindPuzzleDims(bool bInstant)
    {
        if (m_activeTiles.Count > 0)
        {
            // Starting values lie beyond any position on the default 24-square grid, so the first
            // tile sets the bounds.
            tIVector2 topLeft = new tIVector2(100, 100);
            tIVector2 botRight = new tIVector2(0, 0);
            int maxZ = 0;

            for (int i = 0; i < m_activeTiles.Count; ++i)
            {
                tIVector3 pos = m_activeTiles[i].GetIPos();
                if (pos.x < topLeft.x) topLeft.x = pos.x;
                if (pos.x > botRight.x) botRight.x = pos.x;
                if (pos.y < topLeft.y) topLeft.y = pos.y;
                if (pos.y > botRight.y) botRight.y = pos.y;
                if (pos.z > maxZ) maxZ = pos.z;
            }

            // Example: x from 0 to 20, y from 0 to 14, top layer 3. Width 20 and height 14 give
            // centre 10 and 7, then left -5 and top 3.5. Adding the margin gives 22 and 16, and
            // halving gives 11 and 8. Height becomes 8.3 and top 3.35. Finally left is -4 and
            // width is 8.8.
            float width = botRight.x - topLeft.x;
            float height = botRight.y - topLeft.y;
            float left = topLeft.x + width * 0.5f;
            float top = topLeft.y + height * 0.5f;
            left = -(left * 0.5f);
            top *= 0.5f;

            // Give a margin
            width += 2f;
            height += 2f;

            width *= 0.5f;
            height *= 0.5f;

            // Each layer above the base adds 0.1 to the height and moves the top down by 0.05.
            height += 0.1f * maxZ;
            top -= 0.05f * maxZ;

            // Keeps the frame at least 3 units in each direction, so a few remaining tiles are not
            // zoomed in too far.
            if (width < 3f)
                width = 3f;
            if (height < 3f)
                height = 3f;

            left *= 0.8f;
            width *= 0.8f;

            tZoomControl.Get().SetPuzzleDims(left, top, width, height, bInstant);
        }
    }

    /// <summary>
    /// Finds a hint pair. It first tries the selected tile with a free match, then the selected
    /// tile with any active match, then a random free tile with any active match. On success it
    /// starts MakeNextMove, which highlights the pair and removes it.
    /// </summary>
    public void RemoveTilePair()
    {
        FindFreeTiles();

        bool bPairedUp = false;

        // If the selected tile is NOT blocked, choose its partner (first preference)
        bPairedUp = TryRemoveFreeSelected();
    
        // We didnt find a Free-Selected pair to remove so
        // try and pair the selected tile with a blocked one (second preferrance)
        if (!bPairedUp)
        {
            bPairedUp = TryRemoveBlockedSelected();

            // We didnt find a Free-Selected pair to remove, or a Blocked-Selected pair to remove
            // so now find a random tile and pair it with a random one (last chance)
            if (!bPairedUp)
            {
                bPairedUp = TryRemoveBlockedRandom();
            }
        }

        if (bPairedUp)
        {
            // If every strategy fails, the state is left as it was.
            m_state.SetMain((int)eState.MakeNextMove);
        }
    }

    /// <summary>
    /// Succeeds only when a tile is selected and a different free tile has its picture. The first
    /// such tile in m_freeTiles order is chosen.
    /// </summary>
    bool TryRemoveFreeSelected()
    {
        bool bPairedUp = false;

        // We need a selected tile
        if (m_selectedTileID != -1)
        {
            // Find the selected tile
            m_removePair[0] = GetTileFromID(m_selectedTileID);
            int picNum = m_removePair[0].GetPicNum();

            // Find its free match
            for (int i = 0; i < m_freeTiles.Count; ++i)
            {
                // Skips the selected tile itself, which may also be in the free list.
                if (m_freeTiles[i].GetID() != m_selectedTileID)
                {
                    if (m_freeTiles[i].GetPicNum() == picNum)
                    {
                        m_removePair[1] = m_freeTiles[i];

                        // This is our removal pair
                        bPairedUp = true;
                        i = m_freeTiles.Count; // loop break
                    }
                }
            }
        }

        return bPairedUp;
    }

    /// <summary>
    /// Checks every pair of free tiles in list order and stores the first two with the same
    /// picture. With fewer than two free tiles it returns false.
    /// </summary>
    bool TryRemoveFreePair()
    {
        bool bPairedUp = false;

        for (int i = 0; i < m_freeTiles.Count - 1; ++i)
        {
            for (int j = i + 1; j < m_freeTiles.Count; ++j)
            {
                int pic1 = m_freeTiles[i].GetPicNum();
                int pic2 = m_freeTiles[j].GetPicNum();
                if (pic1 == pic2)
                {
                    m_removePair[0] = m_freeTiles[i];
                    m_removePair[1] = m_freeTiles[j];
                    bPairedUp = true;
                    // Setting both indices to Count ends both loops after the first match.
                    i = j = m_freeTiles.Count; // loop break
                }
            }
        }
        return bPairedUp;
    }

    /// <summary>
    /// Like TryRemoveFreeSelected, but it searches all active tiles, so the partner may be blocked.
    /// </summary>
    bool TryRemoveBlockedSelected()
    {
        bool bPairUp = false;

        // We need a selected tile
        if (m_selectedTileID != -1)
        {
            // Find the selected tile
            m_removePair[0] = GetTileFromID(m_selectedTileID);
            int picNum = m_removePair[0].GetPicNum();

            // Find its blocked match
            for (int i = 0; i < m_activeTiles.Count; ++i)
            {
                if (m_activeTiles[i].GetID() != m_selectedTileID)
                {
                    if (m_activeTiles[i].GetPicNum() == picNum)
                    {
                        m_removePair[1] = m_activeTiles[i];

                        // This is our removal pair
                        bPairUp = true;
                        i = m_activeTiles.Count; // loop break
                    }
                }
            }
        }

        return bPairUp;
    }

    /// <summary>
    /// Picks a random free tile and makes it the selection, then looks for any active tile with the
    /// same picture. It reads m_freeTiles as last filled by FindFreeTiles.
    /// </summary>
    bool TryRemoveBlockedRandom()
    {
        bool bPairUp = false;

        int index = UnityEngine.Random.Range(0, m_freeTiles.Count);
        m_removePair[0] = m_freeTiles[index];

        // Making this tile the selection lets MakeNextMove find it as the current selection and
        // clear its highlight.
        m_selectedTileID = m_removePair[0].GetID();
        int picNum = m_removePair[0].GetPicNum();

        for (int i = 0; i < m_activeTiles.Count; ++i)
        {
            if (m_activeTiles[i].GetID() != m_selectedTileID)
            {
                if (m_activeTiles[i].GetPicNum() == picNum)
                {
                    m_removePair[1] = m_activeTiles[i];

                    // This is our removal pair
                    bPairUp = true;
                    i = m_activeTiles.Count; // loop break
                }
            }
        }

        return bPairUp;
    }

    /// <summary>
    /// The puzzle is complete when no tiles remain in m_activeTiles.
    /// </summary>
    public bool CheckForComplete()
    {
        return (GetNumActiveTiles() <= 0);
    }

    // *******************************************************************************************
    // ***                              In Game methods                                        ***
    // *******************************************************************************************

    void SetupGrid()
    {
        // *** Make grid ***
        m_grid = new int[m_gridSquareWidth, m_gridSquareHeight, m_maxLayers];

        // Reset grid
        for (int iZ = 0; iZ < m_maxLayers; ++iZ)
        {
            // Uses the square counts set in Start. Before Start they are 0 and the grid has no
            // cells.
            for (int iY = 0; iY < m_gridSquareHeight; ++iY)
            {
                for (int iX = 0; iX < m_gridSquareWidth; ++iX)
                {
                    m_grid[iX, iY, iZ] = -1;
                }
            }
        }

        // Set grid for tiles
        for (int i = 0; i < m_activeTiles.Count; ++i)
        {
            tIVector3 iPos = m_activeTiles[i].GetIPos();
            // Writes the tile's position in m_activeTiles, not its ID. Only non-empty versus empty
            // matters to the free test.
            SetGridOccupied(iPos, i);
        }
    }

    /// <summary>
    /// Marks or clears the 2x2 block of squares whose corner is at iPos on layer iPos.z. For
    /// example, a tile at (3,4,1) covers x 3-4 and y 4-5 on layer 1. The tile must lie at least one
    /// square inside the right and bottom edges.
    /// </summary>
    void SetGridOccupied(tIVector3 iPos, int tileIndex)
    {
        // NOTE: Due to level only being defined in an x,y grid and no concept of actual depths,
        // all tiles on the same level only use their top left position for the grid. However
        // Removal of blocked tiles check all 4 corners as tiles can jut out slightly
        for (int y = 0; y < 2; ++y)
        {
            for (int x = 0; x < 2; ++x)
            {
                // Clearing always writes. Marking writes only into empty cells, so a clash is
                // logged and the cell keeps its earlier occupant.
                if (m_grid[iPos.x + x, iPos.y + y, iPos.z] == -1 || tileIndex == -1)
                {
                    m_grid[iPos.x + x, iPos.y + y, iPos.z] = tileIndex;
                }
                else
                {
                    // ERROR! Shouldnt be overlap tiles!
                    tLog.Log(tLog.eType.ERROR, "ERROR!! Overlapping tiles at " + iPos.x + ", " + iPos.y + ", " + iPos.z);
                }
            }
        }
    }

    /// <summary>
    /// Handles a click on a tile. A blocked tile plays the wrong sound. Clicking the selected tile
    /// again deselects it. A second free tile with the same picture becomes the pair to remove. A
    /// non-matching tile replaces the selection. When input is off, no sound is played and nothing
    /// changes.
    /// </summary>
    void OnTileClicked(tButton button)
    {
        tSound.eSfx sfx = tSound.eSfx.None;

        if (InputEnabled())
        {
            tTileObj tile = button.GetComponent<tTileObj>();
            if (tile != null)
            {
                // Check this tile can be removed
                if (GetRemoveDir(tile) != 0)
                {
                    // Only tiles that are free right now get past the test above.
                    int id = tile.GetID();
                    if (m_selectedTileID == id)
                    {
                        // Deselect
                        tile.SetSelected(false);
                        m_selectedTileID = -1;

                        tHintButtons.Get().FlagTileSelected(false);
                        sfx = tSound.eSfx.Select;
                    }
                    else
                    {
                        // Check pic number and direction
                        if (m_selectedTileID != -1)
                        {
                            tTileObj first = GetTileFromID(m_selectedTileID);
                            int dir1 = GetRemoveDir(tile.GetID());
                            int dir2 = GetRemoveDir(first.GetID());
                            // The first tile is checked again because it may have become blocked
                            // since it was selected, for example after an undo.
                            if (tile.GetPicNum() == first.GetPicNum() && dir1 != 0 && dir2 != 0)
                            {
                                // Match!
                                m_removePair[0] = tile;
                                m_removePair[1] = first;

                                // Add to score
                                tPlayer.Get().AddScore(1);
                                tTutorial.Get().PairMade();

                                // The actual removal happens in FruitNinja over the following
                                // frames, and the second tile stays highlighted until then.
                                m_state.SetMain((int)eState.FruitNinja);
                                tile.SetSelected(true);
                                // Setting the ID to -1 makes the code below clear the selection
                                // instead of selecting the clicked tile.
                                id = -1; // i.e. Currently no selection
                            }
                            else
                            {
                                // There was an already selected tile, but didnt match, so dem-select it
                                first.SetSelected(false);
                            }

                            tHintButtons.Get().FlagTileSelected(false);
                        }

                        // Select a new tile
                        m_selectedTileID = id;
                        if (id != -1)
                        {
                            tile.SetSelected(true);

                            tHintButtons.Get().FlagTileSelected(true);
                            sfx = tSound.eSfx.Select;
                        }
                    }
                }
                else
                {
                    // Clicks on blocked tiles change nothing except this sound.
                    sfx = tSound.eSfx.Wrong;
                }
            }
        }

        if (sfx != tSound.eSfx.None)
        {
            tSound.Get().PlaySFX(sfx, tSound.ePriority.Med);
        }
    }

    /// <summary>
    /// The ID must belong to a tile in m_allTiles. An unknown ID gives index -1 here.
    /// </summary>
    int GetRemoveDir(int tileID)
    {
        // Find the tile to work on
        int tileIndex = GetTileIndexFromID(tileID);
        tTileObj tile = m_allTiles[tileIndex];
        
        return GetRemoveDir(tile);
    }

    // Checks if a tile can be removed, returns -1 (LEFT), 0 (NOT FREE) or 1 (RIGHT)
    // NOTE: Due to level only being defined in an x,y grid and no concept of actual depths,
    // all tiles on the same level only use their top left position for the grid. However
    // Removal of blocked tiles check all 4 corners as tiles can jut out slightly
    int GetRemoveDir(tTileObj tile)
    {
        // Find the tile's grid position
        tIVector3 iPos = tile.GetIPos();

        // Each side counts as open unless a covering cell is found. Sides past the grid edge and a
        // top past the last layer are never checked, so they stay open.
        bool bTopFree = true;
        bool bLeftFree = true;
        bool bRightFree = true;

        int x = iPos.x;
        int y = iPos.y;
        int z = iPos.z;

        // Check above
        if (z + 1 < m_maxLayers)
        {
            // All four squares directly above the tile are checked. Any occupant there pins the
            // tile.
            if (m_grid[x    , y    , z + 1] != -1 || 
                m_grid[x + 1, y    , z + 1] != -1 || 
                m_grid[x    , y + 1, z + 1] != -1 || 
                m_grid[x + 1, y + 1, z + 1] != -1)
            {
                bTopFree = false;
            }
        }

        // Check sides
        if (x > 0)
        {
            // Checks the column just left of the tile at both of its rows.
            if (m_grid[x - 1, y, z] != -1 || 
                m_grid[x - 1, y + 1, z] != -1)
            {
                bLeftFree = false;
            }
        }
        // The tile covers x and x+1, so its right neighbour's column is x+2.
        if (x + 2 < m_gridSquareWidth)
        {
            if (m_grid[x + 2, y, z] != -1 || 
                m_grid[x + 2, y + 1, z] != -1)
            {
                bRightFree = false;
            }
        }

        // The left side wins when both sides are open. For example, a tile with empty cells on
        // both sides returns -1.
        if (bTopFree)
        {
            if (bLeftFree)
                return -1;
            if (bRightFree)
                return 1;

            return 0;
        }

        return 0;
    }
    
    /// <summary>
    /// Indexes m_allTiles directly, so removed tiles are returned too.
    /// </summary>
    public tTileObj GetTileFromIndex(int index)
    {
        return m_allTiles[index];
    }

    public tTileObj GetTileFromID(int tileID)
    {
        int tileIndex = GetTileIndexFromID(tileID);
        return m_allTiles[tileIndex];
    }

    /// <summary>
    /// A linear search over every tile, including removed ones. It returns -1 when no tile has the
    /// ID.
    /// </summary>
    public int GetTileIndexFromID(int tileID)
    {
        for (int i = 0; i < m_allTiles.Count; ++i)
        {
            if (m_allTiles[i].GetID() == tileID)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns null when no tile in m_allTiles has that position. Removed tiles are searched as
    /// well.
    /// </summary>
    public tTileObj GetTileFromPos(tIVector3 iPos)
    {
        int index = GetTileIndexFromPos(iPos);
        if (index != -1)
        {
            return m_allTiles[index];
        }
        return null;
    }

    /// <summary>
    /// Returns the first tile in m_allTiles order whose position equals iPos under tIVector3's ==
    /// operator.
    /// </summary>
    public int GetTileIndexFromPos(tIVector3 iPos)
    {
        for (int i = 0; i < m_allTiles.Count; ++i)
        {
            if (m_allTiles[i].GetIPos() == iPos)
            {
                return i;
            }
        }
        return -1;
    }
}
