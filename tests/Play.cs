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
		StandIn.Settings.ParseDataPath = Path.Combine(Folder, "parse");
		StandIn.Settings.SocialPlayerId = player;
		StandIn.Settings.SocialPlayerName = player.Length > 0 ? "Player " + player : string.Empty;
		StandIn.Settings.DeviceLanguage = language;
		StandIn.Settings.DeviceId = "device-test";
		Engine.LogWriter = null;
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

	public void WaitFor(Func<bool> condition, float seconds = 30.0f)
	{
		for (float t = 0; !condition(); t += GameHost.FrameTime)
		{
			Assert.True(t < seconds, "timed out; log:\n" + string.Join("\n", Engine.Log.Skip(Math.Max(0, Engine.Log.Count - 30))));
			Host.Frame();
		}
	}

	public List<GameHost.Item> Screen()
	{
		return Host.Show();
	}

	public List<string> Texts()
	{
		return Screen().Where(i => !i.Tappable).Select(i => i.Text).ToList();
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
		Wait(2.0f);
	}

	public int Coins
	{
		get { return tPlayer.Get().GetCoins(); }
	}
}
