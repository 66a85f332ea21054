/*
 * Drives the game through Play to check puzzle play end to end. Each test starts a fresh game,
 * either a first launch or one past the tutorial, opens a pack at a difficulty, taps tiles or
 * buttons, and then polls the scene, the tile list, the coins and the game's singletons until the
 * expected state shows. Covered supplies the geometry for finding a tile that a higher tile
 * overlaps. Solve clears a board by repeatedly taking the show-move hint, and Describe reduces a
 * tile to its position and picture so two boards can be compared. WaitFor is used throughout
 * because matches, animations and scene loads finish over several frames.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Puzzle play: the tutorial, the difficulty choice, matching, winning, the no-move prompt,
/// leaving and coming back.</summary>
public class PuzzleTests
{
	[Fact]
	public void TheTutorialPuzzleGuidesThreePairsThenWinsAndGoesToTheStore()
	{
		// Start runs as a first launch, so the tutorial puzzle is dealt instead of the store
		// opening.
		using (Play play = new Play().Start())
		{
			play.WaitFor(() => play.Scene == "Game");
			play.WaitForPuzzle();
			// Each pair is matched only after its prompt shows and the grid accepts input, so no
			// match is sent while the previous one is still animating.
			string[] texts = { "Tap two free tiles with the same picture.", "Well done! Now match these two.", "Last pair: match them to finish." };
			foreach (string text in texts)
			{
				play.WaitFor(() => play.Shows(text) && tGridControl.Get().InputEnabled());
				// SelectMany flattens the three lookups, so finding any one hint button tappable
				// during the tutorial fails Assert.Empty.
				Assert.Empty(new[] { "UndoButton", "ShuffleButton", "ShowFreeButton" }.SelectMany(play.Tappable));
				play.MatchPair();
			}

			// Clearing the third pair wins the tutorial and goes straight to the store rather than
			// to a difficulty choice.
			play.WaitFor(() => play.Scene == "PackStore");
			Assert.Equal(55, play.Coins);
			// The stage reaches 6 and pack 236 stays at level 0, so the tutorial win does not
			// count as a level of the pack.
			Assert.Equal(6, tPlayerGame.Get().GetTutorialStage());
			Assert.Equal(0, tPlayer.Get().GetPackFromID(236).GetLevel());
		}
	}

	[Fact]
	public void AnOwnedPackAsksForADifficultyThenDealsATrimmedLevelThatFitsTheView()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.TapPack(237);
			// Four ButtonSize choices mean the difficulty panel is up; the extra second lets its
			// texts settle before they are read.
			play.WaitFor(() => play.Tappable("ButtonSize").Count == 4);
			play.Wait(1.0f);
			List<string> texts = play.Texts();
			foreach (string t in new[] { "Easy", "Medium", "Hard", "Expert", "5", "10", "15", "20" })
			{
				Assert.Contains(t, texts);
			}

			// Index 2 is the third size button, which the next assert ties to m_difficulty 2.
			play.Tap(play.Tappable("ButtonSize")[2].Object);
			play.WaitForPuzzle();

			Assert.Equal(2, tPlayerGame.Get().m_difficulty);
			int tiles = play.Tiles().Count;
			// The dealt board must hold an even number of tiles and at least twice what
			// GetMinimumPairs(0, 2) returns; for example, a minimum of 10 pairs needs 20 tiles or
			// more.
			Assert.True(tiles % 2 == 0 && tiles >= 2 * tLevelManager.Get().GetMinimumPairs(0, 2), "tiles: " + tiles);
			Camera cam = Camera.main;
			// Every tile centre, projected by the main camera, must lie inside the screen
			// rectangle, which shows the board fits the view.
			foreach (GameHost.Item tile in play.Tiles())
			{
				Vector3 p = cam.WorldToScreenPoint(tile.Object.transform.position);
				Assert.InRange(p.x, 0, UnityEngine.Screen.width);
				Assert.InRange(p.y, 0, UnityEngine.Screen.height);
			}
		}
	}

	[Fact]
	public void TapsSelectDeselectRefuseBlockedTilesAndRemoveMatchingPairs()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.OpenPack(236, 1);
			// FreePair gives two free tiles with the same picture; only pair[0] is used until
			// MatchPair.
			GameObject[] pair = play.FreePair();

			play.Tap(pair[0]);
			Assert.Equal(pair[0].GetComponent<tTileObj>().GetID(), tGridControl.Get().GetSelectedTileID());
			// A second tap on the selected tile clears the selection, which reads as -1.
			play.Tap(pair[0]);
			Assert.Equal(-1, tGridControl.Get().GetSelectedTileID());

			// The blocked tile is chosen so that no higher tile covers its centre, so the tap
			// reaches it rather than a tile above; because it is not free, it must not become
			// selected.
			GameHost.Item blocked = play.Tiles().First(t => !Play.Free(t) && !Covered(t, play.Tiles()));
			play.Tap(blocked.Object);
			Assert.Equal(-1, tGridControl.Get().GetSelectedTileID());

			// A free tile with a different picture: tapping it after pair[0] moves the selection
			// to it instead of matching.
			GameHost.Item other = play.Tiles().First(t => Play.Free(t) && t.Pictures != play.Tiles().First(p => p.Object == pair[0]).Pictures);
			play.Tap(pair[0]);
			play.Tap(other.Object);
			Assert.Equal(other.Object.GetComponent<tTileObj>().GetID(), tGridControl.Get().GetSelectedTileID());
			// This tap deselects it again, so MatchPair starts with nothing selected.
			play.Tap(other.Object);

			int tiles = play.Tiles().Count;
			int score = tPlayer.Get().GetScore();
			// One matched pair removes two tiles and adds one point to the score.
			play.MatchPair();
			Assert.Equal(tiles - 2, play.Tiles().Count);
			Assert.Equal(score + 1, tPlayer.Get().GetScore());
		}
	}

	[Fact]
	public void AFreeTileWhoseMiddleATileOfAHigherLayerReachesIsSelectedByATapOnWhatShowsOfIt()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.OpenPack(236, 3);
			// The debug GUI must be opened first, or the level buttons are not there; eight steps
			// right then lead to the level searched below.
			play.Host.Gui("Debug Buttons");
			for (int i = 0; i < 8; i++)
			{
				play.Tap("ButtonLevelRight");
				play.WaitForPuzzle();
			}
			GameHost.Item overlapped;
			// Pairs are matched until some free tile has a tile of a higher layer over its centre.
			while ((overlapped = play.Tiles().FirstOrDefault(t => Play.Free(t) && Covered(t, play.Tiles()))) == null)
			{
				play.MatchPair();
			}

			// Whatever point Tap uses, the selection must go to the overlapped free tile and not
			// to the tile above it.
			play.Tap(overlapped.Object);
			Assert.Equal(overlapped.Object.GetComponent<tTileObj>().GetID(), tGridControl.Get().GetSelectedTileID());
		}
	}

	// Whether a tile of a layer above reaches over this one's centre (it would take a tap there).
	static bool Covered(GameHost.Item tile, List<GameHost.Item> tiles)
	{
		Vector3 p = tile.Object.transform.position;
		return tiles.Any(o =>
		{
			Vector3 q = o.Object.transform.position;
			// Half-extents of the other tile in world units, from its collider size times its
			// lossy scale, halved; a 1×1.4 collider at scale 2 gives 1×1.4.
			Vector3 half = Vector3.Scale(o.Object.GetComponent<BoxCollider>().size, o.Object.transform.lossyScale) * 0.5f;
			// Only a tile with a greater grid z counts, and it covers when the tested centre lies
			// within its half-extents on both x and y; the tile itself has equal z and so never
			// matches.
			return o.Object.GetComponent<tTileObj>().GetIPos().z > tile.Object.GetComponent<tTileObj>().GetIPos().z &&
				System.Math.Abs(q.x - p.x) <= half.x && System.Math.Abs(q.y - p.y) <= half.y;
		});
	}

	/// <summary>Solves the puzzle with the show-move hint, made free for the test through the cached price.</summary>
	static void Solve(Play play)
	{
		// Each round taps the hint, waits for the tile count to drop, then waits for tFruitNinja
		// to go idle plus half a second, so the next tap is not lost while tiles are still moving.
		while (play.Tiles().Count > 0)
		{
			int before = play.Tiles().Count;
			play.Tap("ShowFreeButton");
			play.WaitFor(() => play.Tiles().Count < before);
			play.WaitFor(() => !tFruitNinja.Get().Busy());
			play.Wait(0.5f);
		}
	}

	[Fact]
	public void AWinPaysTheCoinsRaisesTheLevelAndLevel100CompletesThePack()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			// With the hint cost at zero, Solve spends nothing, so the coin checks below count
			// only rewards.
			PreviewLabs.PlayerPrefs.SetInt("HintNextMoveCost", 0);
			play.OpenPack(236, 1);
			Solve(play);
			play.WaitFor(() => play.Tappable("ButtonSize").Count == 4);
			// The starting 50 coins plus 10 for this win at difficulty 1.
			Assert.Equal(50 + 10, play.Coins);
			// Level index 1 shows on screen as "Level 2": levels count from 0 in code and from 1
			// on screen.
			Assert.Equal(1, tPlayer.Get().GetPackFromID(236).GetLevel());
			Assert.Contains("Level 2", play.Texts());

			// The debug menu's auto-complete takes the pack to its last level.
			play.Host.Gui("Auto Complete Pack");
			play.ChooseDifficulty(0);
			Solve(play);
			play.WaitFor(() => play.Tappable("ButtonSize").Count == 4);
			// After auto-complete, a win leaves the pack at level index 99.
			Assert.Equal(99, tPlayer.Get().GetPackFromID(236).GetLevel());

			play.Host.Gui("Auto Complete Pack");
			// Coins are read before the last win, which pays 5 at difficulty 0, while completing
			// the pack adds 100.
			int coins = play.Coins;
			play.ChooseDifficulty(0);
			Solve(play);
			// Completing the pack goes to the store instead of the difficulty panel; the 60-second
			// limit allows for the longer finish.
			play.WaitFor(() => play.Scene == "PackStore", 60.0f);
			Assert.True(tPlayer.Get().GetPackFromID(236).IsCompleted());
			Assert.Equal(coins + 5 + 100, play.Coins);
		}
	}

	[Fact]
	public void NoMoreMovesShowsTheTutorialHintsOnceThenTheRestartPrompt()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.OpenPack(236, 0);
			// The N key forces the no-move path at the next check.
			Input.SetKey(KeyCode.N, true);
			// This match reaches the no-move check, and with N held it first shows the Show Move
			// tutorial hint.
			play.MatchPair();
			play.WaitFor(() => play.Shows("Show Move finds a pair for you. Try one now, it is free!"));
			int coins = play.Coins;
			int before = play.Tiles().Count;
			// The hinted pair is taken for free: coins are unchanged and the tutorial stage moves
			// on to 7.
			play.Tap("ShowFreeButton");
			play.WaitFor(() => play.Tiles().Count == before - 2 && !tFruitNinja.Get().Busy());
			Assert.Equal(coins, play.Coins);
			Assert.Equal(7, tPlayerGame.Get().GetTutorialStage());

			// The restart prompt follows, and Back closes it without making a choice.
			play.WaitFor(() => play.Shows("There are no more moves. Try a hint, or start again."));
			play.Host.Back();
			play.Wait(0.5f);
			Assert.False(play.Shows("There are no more moves. Try a hint, or start again."));

			// With N still held, the next match brings the prompt back as a Yes dialog; N is
			// released before Yes, so the check after the new deal is no longer forced.
			play.MatchPair();
			play.WaitFor(() => play.Tappable("ButtonYes").Count == 1);
			Input.SetKey(KeyCode.N, false);
			// The count is read before the restart, and the re-deal must bring back that many
			// tiles.
			int dealt = tGridControl.Get().GetNumTiles();
			play.Tap("ButtonYes");
			play.WaitFor(() => play.Tiles().Count == dealt);
		}
	}

	[Fact]
	public void APuzzleLeftMidwayIsResumedWithItsRemovedTilesGone()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			// Difficulty 1 lets the resumed game be recognised through m_difficulty.
			play.OpenPack(237, 1);
			play.MatchPair();
			play.Host.Pause();
			// Descriptions are sorted so the comparison ignores the order of the tile list.
			List<string> before = play.Tiles().Select(Describe).OrderBy(s => s).ToList();
			// The pack state's JSON must be valid: Parse throws otherwise, and Dispose frees the
			// parsed document.
			System.Text.Json.JsonDocument.Parse(tPlayerGame.Get().GetCurrentPackState().GetJSON()).Dispose();

			play.Start();
			// WaitForPuzzle follows the tap directly, so tapping the pack again must resume the
			// puzzle rather than ask for a difficulty.
			play.TapPack(237);
			play.WaitForPuzzle();

			Assert.Equal(1, tPlayerGame.Get().m_difficulty);
			Assert.Equal(before, play.Tiles().Select(Describe).OrderBy(s => s).ToList());
		}
	}

	static string Describe(GameHost.Item tile)
	{
		// Grid x, y, z and the picture hash give a key that is equal for the same tile on two
		// boards, such as "3,4,1:" followed by the hash.
		tIVector3 p = tile.Object.GetComponent<tTileObj>().GetIPos();
		return p.x + "," + p.y + "," + p.z + ":" + tile.Pictures;
	}

	[Fact]
	public void ALevelListInTheDataFolderSkipsALevelWhoseFileIsMissing()
	{
		using (Play play = new Play())
		{
			string levels = System.IO.Path.Combine(play.Folder, "data", "Levels");
			System.IO.Directory.CreateDirectory(levels);
			System.IO.File.Copy(Play.Resource("Levels/Cross.txt"), System.IO.Path.Combine(levels, "Cross.txt"));
			// The list names 99 levels called Gone that have no file, then Cross as the hundredth;
			// opening level 0 must skip to Cross.
			System.IO.File.WriteAllText(System.IO.Path.Combine(levels, "_level_list.txt"), string.Concat(Enumerable.Repeat("0,Gone\n", 99)) + "0,Cross\n");
			// The files must exist before the start loads the level list.
			play.StartAfterTutorial().OpenPack(236, 0);
			Assert.Equal("Cross", tLevelManager.Get().GetLevelName());
		}
	}

	[Fact]
	public void BackDuringPlayGoesToTheStore()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.OpenPack(236, 0);
			play.Host.Back();
			play.WaitFor(() => play.Scene == "PackStore");
		}
	}

	[Fact]
	public void TheDebugLevelButtonsStepTheLevelAndDealAgain()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.OpenPack(236, 0);
			// The level buttons stay hidden until the debug GUI turns them on.
			Assert.Empty(play.Tappable("ButtonLevelRight"));
			play.Host.Gui("Debug Buttons");
			play.Tap("ButtonLevelRight");
			play.WaitForPuzzle();
			Assert.Equal(1, tPlayer.Get().GetPackFromID(236).GetLevel());
			Assert.Contains("Level 2", play.Texts());
			// Two taps left from level index 1 end at 0, not at the last level.
			play.Tap("ButtonLevelLeft");
			play.Tap("ButtonLevelLeft");
			play.WaitForPuzzle();
			Assert.Equal(0, tPlayer.Get().GetPackFromID(236).GetLevel());
		}
	}

	[Fact]
	public void EachTileShowsThePacksPictureOfItsNumber()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.OpenPack(237, 0);
			tPackZip zip = tPackManager.Get().GetPackZip();
			foreach (GameHost.Item tile in play.Tiles())
			{
				int pic = tile.Object.GetComponent<tTileObj>().GetPicNum();
				// Each tile's picture number selects a word of the loaded pack; that word's image
				// is read from pack 237's zip, and its hash must equal what the tile shows.
				byte[] image = zip.LoadFromZip(tPackZip.GetZipName(237), zip.GetWord(pic).GetImageFile());
				Assert.Equal(GameHost.Hash(image), tile.Pictures);
			}
		}
	}
}
