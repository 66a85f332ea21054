using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// A player at the game started by the host, with data folders of its own: waits, reads the screen,
/// taps. Quit and start again keeps the folders.
/// </summary>
public class Play : IDisposable
{
	public readonly string Folder = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
	public GameHost Host;

	public Play(string language = "English", string player = "")
	{
		StandIn.Settings.PersistentDataPath = Path.Combine(Folder, "data");
		StandIn.Settings.ParseDataPath = null;
		StandIn.Settings.SocialPlayerId = player;
		StandIn.Settings.SocialPlayerName = player.Length > 0 ? "Player " + player : string.Empty;
		StandIn.Settings.SocialPlayerPicture = null;
		StandIn.Settings.FacebookDataPath = null;
		StandIn.Settings.BuildStore = "Google";
		StandIn.Settings.DeviceLanguage = language;
		StandIn.Settings.DeviceId = "device-test";
		Engine.LogWriter = System.Environment.GetEnvironmentVariable("TEST_LOG") == null ? null : System.Console.Out;
	}

	/// <summary>The Parse stand-in's folder for this test: the server is reachable from now on.</summary>
	public string Parse()
	{
		StandIn.Settings.ParseDataPath = Path.Combine(Folder, "parse");
		Directory.CreateDirectory(StandIn.Settings.ParseDataPath);
		return StandIn.Settings.ParseDataPath;
	}

	/// <summary>Store rows with their files, as a tester would put them in the Parse folder.</summary>
	public static void WriteStore(string parse, params string[] rows)
	{
		List<string> json = new List<string>();
		for (int i = 0; i < rows.Length; i++)
		{
			// id|title|row|col|purchaseType|coins|extra fields
			string[] f = rows[i].Split('|');
			File.Copy(Resource("Packs/" + (f[0] == "236" ? "236" : "237") + ".bytes"), Path.Combine(parse, f[0] + ".zip"), true);
			File.Copy(Resource("StorePics/240.png"), Path.Combine(parse, f[0] + "_preview.png"), true);
			json.Add("{\"objectId\":\"s" + f[0] + "\",\"createdAt\":\"2026-01-01T00:00:00.000Z\",\"updatedAt\":\"2026-01-0" + (1 + i % 9) + "T00:00:00.000Z\"," +
				"\"packId\":" + f[0] + ",\"title\":\"" + f[1] + "\",\"description\":\"First line|Second|Third\",\"rowNum\":" + f[2] + ",\"colNum\":" + f[3] +
				",\"purchaseType\":" + f[4] + ",\"coins\":" + f[5] + ",\"languageAvailable\":\"en,fr,\",\"regionPublishAvailable\":\"any\"" + (f.Length > 6 ? "," + f[6] : string.Empty) +
				",\"packfile\":{\"__type\":\"File\",\"name\":\"" + f[0] + ".zip\"},\"packPreviewImage\":{\"__type\":\"File\",\"name\":\"" + f[0] + "_preview.png\"}}");
		}
		File.WriteAllText(Path.Combine(parse, "Store.json"), "[" + string.Join(",\n", json) + "]");
	}

	public static string Resource(string path)
	{
		return Path.Combine(AppContext.BaseDirectory, "Resources", path);
	}

	/// <summary>Starts (or quits and starts again) from the splash screen.</summary>
	public Play Start(string scene = "Splash")
	{
		Host = new GameHost(scene);
		return this;
	}

	/// <summary>Starts with the tutorial already played.</summary>
	public Play StartAfterTutorial()
	{
		Start();
		PreviewLabs.PlayerPrefs.SetInt("TutorialStage", 6);
		PreviewLabs.PlayerPrefs.Flush();
		return this;
	}

	public void Dispose()
	{
		try
		{
			Directory.Delete(Folder, true);
		}
		catch (IOException)
		{
		}
	}

	public void Wait(float seconds)
	{
		Host.Wait(seconds);
	}

	/// <summary>Runs frames until the condition holds; fails after that many seconds of game time once
	/// ten seconds of real time have passed too (work in the background takes real time).</summary>
	public void WaitFor(Func<bool> condition, float seconds = 30.0f)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		for (float t = 0; !condition(); t += GameHost.FrameTime)
		{
			Assert.True(t < seconds || clock.ElapsedMilliseconds < 10000, "timed out; log:\n" + string.Join("\n", Engine.Log.Skip(Math.Max(0, Engine.Log.Count - 30))));
			Host.Frame();
		}
	}

	public List<GameHost.Item> Screen()
	{
		return Host.Show();
	}

	public List<string> Texts()
	{
		return Screen().Where(i => i.Text != null).Select(i => i.Text).ToList();
	}

	/// <summary>Whether a text on screen reads so (wrapped lines joined).</summary>
	public bool Shows(string text)
	{
		return Texts().Any(t => t.Replace("\n", " ") == text);
	}

	public List<GameHost.Item> Tappable(string name)
	{
		return Screen().Where(i => i.Tappable && i.Object.name == name).ToList();
	}

	public void Tap(string name)
	{
		List<GameHost.Item> found = Tappable(name);
		Assert.True(found.Count > 0, "nothing to tap named " + name);
		Host.Tap(found[0].Object);
	}

	public void Tap(GameObject target)
	{
		Host.Tap(target);
	}

	/// <summary>Taps until the tap has its effect: a screen that rebuilds its buttons (the store, when
	/// its catalogue arrives) may take the first one away under the finger.</summary>
	public void TapUntil(Func<GameObject> target, Func<bool> done)
	{
		for (int i = 0; i < 5 && !done(); i++)
		{
			Host.Tap(target());
			Wait(0.5f);
		}
		Assert.True(done());
	}

	public string Scene
	{
		get { return Engine.LoadedLevel; }
	}

	/// <summary>The tiles still in the puzzle, with what the screen shows of them.</summary>
	public List<GameHost.Item> Tiles()
	{
		return Tappable("Tile").Where(i => i.Object.GetComponent<tTileObj>().IsInPlay()).ToList();
	}

	public static bool Free(GameHost.Item tile)
	{
		return tile.Materials.StartsWith("Tile") && !tile.Materials.StartsWith("TileBlocked");
	}

	/// <summary>Two free tiles with one picture, or null.</summary>
	public GameObject[] FreePair()
	{
		List<GameHost.Item> free = Tiles().Where(Free).ToList();
		foreach (GameHost.Item a in free)
		{
			foreach (GameHost.Item b in free)
			{
				if (a != b && a.Pictures == b.Pictures)
				{
					return new[] { a.Object, b.Object };
				}
			}
		}
		return null;
	}

	/// <summary>Waits until the puzzle is in play and the tiles have settled (dealt, flickers over).</summary>
	public void WaitForPuzzle()
	{
		WaitFor(() => tGameScreen.Get() != null && tGameScreen.Get().PuzzleActive() && tGridControl.Get().InputEnabled());
		WaitFor(() =>
		{
			List<GameHost.Item> tiles = Tiles();
			return tiles.Count == tGridControl.Get().GetNumActiveTiles() && tiles.All(t => !t.Object.GetComponent<tTileObj>().Busy());
		});
	}

	public int Coins
	{
		get { return tPlayer.Get().GetCoins(); }
	}
}

/// <summary>Steps of play that several tests share.</summary>
public static class Steps
{
	/// <summary>From the store, opens an owned pack and chooses a difficulty; the puzzle is dealt.</summary>
	public static void OpenPack(this Play play, int packID, int difficulty)
	{
		play.TapPack(packID);
		play.ChooseDifficulty(difficulty);
	}

	/// <summary>Waits for the store and closes the help box of a second visit.</summary>
	public static void CloseStoreHelp(this Play play)
	{
		play.WaitFor(() => play.Scene == "PackStore" && (play.Tappable("PackButton").Count > 0 || play.Tappable("OkButton").Count > 0));
		play.Wait(1.0f);
		if (play.Tappable("OkButton").Count > 0)
		{
			play.Tap("OkButton");
			play.Wait(1.5f);
		}
	}

	/// <summary>Taps an owned pack in the store, once the help box of a second visit is closed.</summary>
	public static void TapPack(this Play play, int packID)
	{
		play.CloseStoreHelp();
		play.Tap(play.Tappable("PackButton").First(i => i.Object.GetComponent<tButton>().m_ID == packID).Object);
	}

	public static void ChooseDifficulty(this Play play, int difficulty)
	{
		play.WaitFor(() => play.Tappable("ButtonSize").Count == 4);
		play.Wait(1.0f);
		play.Tap(play.Tappable("ButtonSize")[difficulty].Object);
		play.WaitForPuzzle();
	}

	/// <summary>Matches a free pair by tapping both tiles and waits for the pair to go.</summary>
	public static void MatchPair(this Play play)
	{
		GameObject[] pair = play.FreePair();
		Assert.NotNull(pair);
		int before = play.Tiles().Count;
		play.Tap(pair[0]);
		play.Tap(pair[1]);
		play.WaitFor(() => play.Tiles().Count == before - 2 && !tFruitNinja.Get().Busy());
		play.Wait(1.5f);
	}
}
