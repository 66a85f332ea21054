/*
 * Store behaviour is tested end to end through the Play harness. Each test writes catalogue, image
 * or colour records into the Parse data folder before the game starts, so the first sync sees
 * them. It then drives the scenes with taps, holds and pointer drags, waiting on scene names,
 * screen text or files on disk. Finally it asserts on coins, the current pack and the pack zips.
 * SyncedStore, StoreItem and Button are shared helpers that give every test the same starting
 * store and find on-screen buttons by pack ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The pack store: rows, tutorial and help, previews, getting and downloading packs, and the
/// catalogue, icons and colours synced from the Parse stand-in.</summary>
public class StoreTests
{
	/// <summary>A store synced from a server that sells the bundled catalogue's packs.</summary>
	static Play SyncedStore()
	{
		Play play = new Play();
		// The records must be written before StartAfterTutorial so the first sync reads them;
		// later tests rely on 244 costing 50, 242 costing more than the 50 starting coins and 241
		// being free.
		Play.WriteStore(play.Parse(), "236|Colours and Shapes|1|1|0|0", "237|Colours and Animals|2|1|0|0", "240|Fruit|1|2|1|100",
			"241|Vegetables|2|2|0|0", "242|Flags|3|1|1|200", "244|Boats|3|2|1|50");
		play.StartAfterTutorial();
		// Packs.txt appearing in persistent data marks the synced catalogue as saved, and the
		// extra second lets the rows finish laying out before anything is tapped.
		play.WaitFor(() => play.Scene == "PackStore" && File.Exists(Path.Combine(StandIn.Settings.PersistentDataPath, "Packs", "Packs.txt")));
		play.Wait(1.0f);
		return play;
	}

	static GameObject StoreItem(Play play, int packID)
	{
		return Button(play, "StoreItemButton", packID);
	}

	static GameObject Button(Play play, string name, int packID)
	{
		// Only tappable objects are searched; if none has the pack ID, the assertion message lists
		// the whole screen so a failing test shows what was there instead.
		GameHost.Item item = play.Tappable(name).FirstOrDefault(i => i.Object.GetComponent<tButton>().m_ID == packID);
		Assert.True(item != null, "no " + name + " " + packID + " on screen:\n" + string.Join("\n", play.Screen()));
		return item.Object;
	}

	[Fact]
	public void TheStoreShowsItsRowsByColumnTheOwnedRowTheTutorialThenTheHelpBoxWhichTakesTheTapsBehindIt()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.WaitFor(() => play.Scene == "PackStore");
			play.Wait(1.0f);
			Assert.True(play.Shows("Tap a pack to see what is in it."));
			Assert.True(play.Shows("Your packs are down here. Tap one to play."));
			// Row centres start at y 5.3 and step down 3.1, so index 2, the third row, sits at 5.3
			// - 6.2 = -0.9, with a 0.1 tolerance.
			List<GameHost.Item> row3 = play.Tappable("StoreItemButton").Where(i => Math.Abs(i.Object.transform.position.y - (5.3f - 3.1f * 2)) < 0.1f).ToList();
			Assert.Equal(new[] { 242, 244 }, row3.OrderBy(i => i.ScreenPos.x).Select(i => i.Object.GetComponent<tButton>().m_ID));
			// The owned packs 236 and 237 appear as PackButtons in the bottom row rather than as
			// store items.
			Assert.Equal(new[] { 236, 237 }, play.Tappable("PackButton").Select(i => i.Object.GetComponent<tButton>().m_ID).OrderBy(id => id));

			play.OpenPack(236, 0);
			play.Tap("ButtonStore");
			// Opening a pack and coming back to the store brings up the second help message.
			play.WaitFor(() => play.Scene == "PackStore" && play.Shows("Get new packs with your coins. Packs you own are at the bottom."));
			play.Wait(1.0f);
			// While the help box is up, OkButton is the only tappable object.
			Assert.Equal(new[] { "OkButton" }, play.Screen().Where(i => i.Tappable).Select(i => i.Object.name));
			// The PackButton is found among all tButtons rather than the tappable ones, so the tap
			// reaches the covered button; the scene staying PackStore shows the box swallowed it.
			play.Tap(UnityEngine.Object.FindObjectsOfType(typeof(tButton)).OfType<tButton>().First(b => b.name == "PackButton").gameObject);
			play.Wait(1.0f);
			Assert.Equal("PackStore", play.Scene);
			play.Tap("OkButton");
			play.Wait(1.5f);
			Assert.False(play.Shows("Get new packs with your coins. Packs you own are at the bottom."));
			Assert.False(play.Shows("Tap a pack to see what is in it."));
			play.TapPack(237);
			// Four ButtonSize buttons mean the game screen for the pack has loaded.
			play.WaitFor(() => play.Tappable("ButtonSize").Count == 4);
			Assert.Empty(play.Tappable("OkButton"));
		}
	}

	[Fact]
	public void ARowFollowsADragKeepsItsPlaceWhenTheStoreIsRebuiltAndIdleRowsWobble()
	{
		using (Play play = new Play())
		{
			Play.WriteStore(play.Parse(), "240|Fruit|1|1|0|0", "241|Vegetables|1|2|0|0", "242|Flags|1|3|0|0", "243|Birds|1|4|0|0", "244|Boats|1|5|0|0");
			play.StartAfterTutorial();
			play.WaitFor(() => play.Scene == "PackStore" && tStoreScene.Get().m_scrollRow[0].m_listItems.Length == 5);
			play.Wait(1.0f);
			// An idle row starts its Wobble animation; up to 10 seconds are allowed for it.
			play.WaitFor(() => tStoreScene.Get().m_scrollRow[0].GetComponent<Animator>().State == "Wobble", 10.0f);

			tScrollList row = tStoreScene.Get().m_scrollRow[0];
			float before = row.m_scrollObject.transform.localPosition.x;
			Vector3 pos = Camera.main.WorldToScreenPoint(StoreItem(play, 241).transform.position);
			// Eleven frames move the held pointer 8 pixels left each, ending 80 pixels left of the
			// 241 item, where it is released.
			for (int i = 0; i <= 10; i++)
			{
				Input.SetPointer(true, new Vector3(pos.x - 8 * i, pos.y, 0));
				play.Host.Frame();
			}
			Input.SetPointer(false, new Vector3(pos.x - 80, pos.y, 0));
			play.Wait(1.0f);
			float x = row.m_scrollObject.transform.localPosition.x;
			// The row must have followed the drag leftwards by more than half a unit.
			Assert.True(x < before - 0.5f);
			// Marking the store items dirty rebuilds the rows; after one frame the scroll position
			// must be exactly unchanged.
			tStoreScene.Get().StoreItemsDirty(true);
			play.Host.Frame();
			Assert.Equal(x, row.m_scrollObject.transform.localPosition.x);
		}
	}

	[Fact]
	public void APreviewShowsThePackAndGetChargesDownloadsAndOpensIt()
	{
		using (Play play = SyncedStore())
		{
			// Taps repeat until the preview's Get button appears, since a tap can land before the
			// item is ready.
			play.TapUntil(() => StoreItem(play, 244), () => play.Tappable("ButtonGetPack").Count == 1);
			play.WaitFor(() => play.Shows("Boats") && play.Shows("First line") && play.Shows("Second Third"));
			Assert.Contains("50", play.Texts());
			play.WaitFor(() => tPackManager.Get().GetStoreItemFromID(244).GetPreview() != null);
			Texture2D preview = tPackManager.Get().GetStoreItemFromID(244).GetPreview();
			// The preview's raw data must hash the same as StorePics/240.png.
			Assert.Equal(GameHost.Hash(File.ReadAllBytes(Play.Resource("StorePics/240.png"))), GameHost.Hash(preview.GetRawTextureData()));

			play.Tap("ButtonGetPack");
			play.WaitFor(() => play.Shows("Log in to keep your packs on every device."));
			play.WaitFor(() => play.Scene == "Game");
			// Buying 244 costs all 50 starting coins.
			Assert.Equal(0, play.Coins);
			Assert.Equal(244, tPlayer.Get().GetCurrentPackID());
			Assert.True(File.Exists(tPackZip.GetZipName(244)));
			play.WaitFor(() => play.Tappable("ButtonSize").Count == 4);
			// Coins are checked again once the game has loaded, so a second charge during loading
			// would also fail.
			Assert.Equal(0, play.Coins);
		}
	}

	[Fact]
	public void TooFewCoinsForAPackShowTheMessageThenTheCoinDialog()
	{
		using (Play play = SyncedStore())
		{
			play.TapUntil(() => StoreItem(play, 242), () => play.Tappable("ButtonGetPack").Count == 1);
			play.Tap("ButtonGetPack");
			play.WaitFor(() => play.Shows("You do not have enough coins."));
			play.Tap("OkButton");
			play.WaitFor(() => play.Shows("Get Coins"));
			// Coins stay at 50 and the pack is not added to the player.
			Assert.Equal(50, play.Coins);
			Assert.Null(tPlayer.Get().GetPackFromID(242));
		}
	}

	[Fact]
	public void AFreePackPlaysAnAdBeforeItOpens()
	{
		using (Play play = SyncedStore())
		{
			play.TapUntil(() => StoreItem(play, 241), () => play.Tappable("ButtonGetPack").Count == 1);
			Assert.True(play.Shows("FREE"));
			play.Tap("ButtonGetPack");
			play.WaitFor(() => play.Scene == "Game");
			// The interstitial counter rising shows an ad played before the free pack opened.
			Assert.True(MoPubAndroid.InterstitialsShown > 0);
			Assert.Equal(241, tPlayer.Get().GetCurrentPackID());
			Assert.Equal(50, play.Coins);
		}
	}

	[Fact]
	public void AFailedReDownloadKeepsThePackAndAnOwnedPackWithoutItsZipIsDownloadedAgain()
	{
		using (Play play = SyncedStore())
		{
			// Removing 236.zip from the server folder makes the re-download fail.
			File.Delete(Path.Combine(StandIn.Settings.ParseDataPath, "236.zip"));
			// Holding a PackButton brings up the re-download prompt; up to five half-second holds
			// are tried.
			for (int i = 0; i < 5 && !play.Shows("Download this pack again?"); i++)
			{
				play.Host.Hold(Button(play, "PackButton", 236));
				play.Wait(0.5f);
			}
			Assert.True(play.Shows("Download this pack again?"));
			play.Tap("YesButton");
			play.WaitFor(() => play.Scene == "Game" && play.Tappable("ButtonStore").Count == 1);
			// After the failed download the local zip still matches the bundled pack bytes, and
			// the pack still opens.
			Assert.Equal(File.ReadAllBytes(Play.Resource("Packs/236.bytes")), File.ReadAllBytes(tPackZip.GetZipName(236)));
			play.Tap("ButtonStore");
			play.CloseStoreHelp();

			// Deleting the local zip of an owned pack makes tapping it ask to download it again.
			File.Delete(tPackZip.GetZipName(237));
			play.TapUntil(() => Button(play, "PackButton", 237), () => play.Shows("This pack needs downloading, do it now?"));
			play.Tap("YesButton");
			play.WaitFor(() => play.Scene == "Game");
			Assert.True(File.Exists(tPackZip.GetZipName(237)));
			Assert.Equal(237, tPlayer.Get().GetCurrentPackID());
			Assert.Equal(50, play.Coins);
		}
	}

	[Fact]
	public void TheSyncedCatalogueIsFilteredKeptForTheNextStartAndGetsItsIcons()
	{
		using (Play play = new Play())
		{
			string parse = play.Parse();
			Play.WriteStore(parse, "236|Colours and Shapes|1|1|0|0", "237|Colours and Animals|2|1|0|0", "250|Steam \\\"Trains\\\"|1|2|0|0",
				"251|Only French|1|3|0|0|\"languageAvailable\":\"fr,\"", "252|Not Here|1|4|0|0|\"regionPublishDenied\":\"en\"");
			// WriteStore leaves two languageAvailable keys on 251; this replacement keeps only
			// "fr,", so the language filter sees French alone.
			string store = File.ReadAllText(Path.Combine(parse, "Store.json")).Replace("\"languageAvailable\":\"en,fr,\",\"regionPublishAvailable\":\"any\",\"languageAvailable\":\"fr,\"", "\"regionPublishAvailable\":\"any\",\"languageAvailable\":\"fr,\"");
			File.WriteAllText(Path.Combine(parse, "Store.json"), store);
			string icon = Convert.ToBase64String(File.ReadAllBytes(Play.Resource("StorePics/243.png")));
			// The single image record carries 243.png as base64 for pack 250; its updatedAt
			// becomes the stored image timestamp checked below.
			File.WriteAllText(Path.Combine(parse, "StoreImage.json"), "[{\"objectId\":\"i250\",\"createdAt\":\"2026-02-01T00:00:00.000Z\",\"updatedAt\":\"2026-02-01T00:00:00.000Z\",\"packId\":250,\"packImageData\":{\"__type\":\"Bytes\",\"base64\":\"" + icon + "\"}}]");

			play.StartAfterTutorial();
			// Only 250 is left to buy: 236 and 237 are already owned, and the language and region
			// fields keep 251 and 252 off the screen.
			play.WaitFor(() => play.Scene == "PackStore" && play.Tappable("StoreItemButton").Count == 1);
			Assert.Equal(250, play.Tappable("StoreItemButton")[0].Object.GetComponent<tButton>().m_ID);
			// The escaped quotes in the record must reach the screen as plain quote marks.
			Assert.True(play.Shows("Steam \"Trains\""));
			Assert.Equal(GameHost.Hash(File.ReadAllBytes(Play.Resource("StorePics/243.png"))), play.Tappable("StoreItemButton")[0].Pictures);
			Assert.True(File.Exists(Path.Combine(tPackManager.Get().GetPackPicsPath(), "250.png")));
			play.WaitFor(() => tPlayer.Get().GetStoreImagesTimeStamp() == new DateTime(2026, 2, 1));
			// The count of 4 is checked again after the offline restart to show the kept catalogue
			// is complete.
			Assert.Equal(4, tPackManager.Get().GetNumStoreItems());

			// The next start, offline, reads the catalogue it kept.
			StandIn.Settings.ParseDataPath = null;
			play.Start();
			play.WaitFor(() => play.Scene == "PackStore");
			play.Wait(1.0f);
			Assert.True(play.Shows("Steam \"Trains\""), string.Join("\n", play.Screen()));
			Assert.True(play.Shows("Colours and Shapes"));
			Assert.Equal(4, tPackManager.Get().GetNumStoreItems());
		}
	}

	[Fact]
	public void StoreColoursComeFromTheServerAndAreCached()
	{
		using (Play play = new Play())
		{
			File.WriteAllText(Path.Combine(play.Parse(), "PackStoreColors.json"),
				"[{\"objectId\":\"c1\",\"createdAt\":\"2026-01-01T00:00:00.000Z\",\"updatedAt\":\"2026-01-01T00:00:00.000Z\",\"appName\":\"PackStore\",\"StoreTopBarBG\":\"255,0,0,255\"}]");
			play.StartAfterTutorial();
			tColorManager.tMaterialEntry topBar = null;
			// topBar is assigned inside the wait; colours are compared through ToString rather
			// than by float equality.
			play.WaitFor(() => tColorManager.Get() != null && (topBar = tColorManager.Get().m_materials.First(m => m.m_eColor == tColorManager.eColors.StoreTopBarBG)).m_material.GetColor("_Color").ToString() == new Color(1, 0, 0, 1).ToString());
			// The synced colours are cached in Colors.txt, which the offline start below reads.
			Assert.Contains("\"StoreTopBarBG\": \"255,0,0,255\"", File.ReadAllText(Path.Combine(StandIn.Settings.PersistentDataPath, "Colors.txt")));

			StandIn.Settings.ParseDataPath = null;
			play.Start();
			play.WaitFor(() => play.Scene == "PackStore");
			topBar = tColorManager.Get().m_materials.First(m => m.m_eColor == tColorManager.eColors.StoreTopBarBG);
			Assert.Equal(new Color(1, 0, 0, 1).ToString(), topBar.m_material.GetColor("_Color").ToString());
			// The cloud load (2 s into the store) fails offline and ends, so a save asked for then still runs.
			play.Wait(3.0f);
			// Waiting for the flag to clear shows the save request is still handled after the
			// failed load.
			tColorManager.Get().m_bSaveToParse = true;
			play.WaitFor(() => !tColorManager.Get().m_bSaveToParse);
		}
	}
}
