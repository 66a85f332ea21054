/*
 * Runs the game through Play and checks ads, the offers shown with them, analytics and scheduled
 * reminders. It reads MoPubAndroid, NativeNotification, Engine.Log and the Parse store after taps
 * and waits. StartOn prepares most cases: it writes the server config and a pack list before the
 * start and fills the level list with one six-tile layout. It then waits until the player has
 * loaded and the test's own check on the config holds, and moves the install time back by the
 * given days. Each test runs in a using block, so its Play is disposed when the test ends.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Ads through the MoPub stand-in, the offers that go with them, analytics and notifications.</summary>
public class AdsTests
{
	/// <summary>Starts with a server config (received once the condition holds), an install some days
	/// ago and puzzles of six free tiles.</summary>
	static Play StartOn(int day, string config, Func<bool> received)
	{
		Play play = new Play();
		// The config is written into the folder Parse() returns before the game starts. Callers
		// pass a check on tAdManager or tPlayerGame that holds once the config's values are in.
		File.WriteAllText(Path.Combine(play.Parse(), "config.json"), config);
		// Three packs, 236, 237 and 241, which the tests open or buy by these ids.
		Play.WriteStore(StandIn.Settings.ParseDataPath, "236|Colours and Shapes|1|1|0|0", "237|Colours and Animals|2|1|0|0", "241|Vegetables|2|2|0|0");
		string levels = Path.Combine(StandIn.Settings.PersistentDataPath, "Levels");
		Directory.CreateDirectory(levels);
		// A hundred identical entries, each naming the layout Six, so every entry in the list
		// points at the six-tile layout.
		File.WriteAllText(Path.Combine(levels, "_level_list.txt"), string.Concat(Enumerable.Repeat("0,Six\n", 100)));
		// Tile i sits at GRIDX i * 4, so the six tiles lie at 0, 4, 8, 12, 16 and 20 on row 0 and
		// layer 0.
		File.WriteAllText(Path.Combine(levels, "Six.txt"), string.Concat(Enumerable.Range(0, 6).Select(i => "[TILE" + i + "]\nGRIDX=" + (i * 4) + "\nGRIDY=0\nLAYER=0\n")));
		play.StartAfterTutorial();
		play.WaitFor(() => tPlayer.Get() != null && tPlayer.Get().IsLoaded() && received());
		// For day 3 this sets the install 3.5 days back, and the extra half day keeps the age
		// clear of a whole-day boundary. It comes after the wait because only there is
		// tPlayer.Get() known to be non-null.
		tPlayer.Get().SetInstallTime(DateTime.Now.AddDays(-day - 0.5));
		return play;
	}

	static void Win(Play play)
	{
		// Loops until no tiles remain, with one MatchPair per pass.
		while (play.Tiles().Count > 0)
		{
			play.MatchPair();
		}
	}

	[Fact]
	public void TheBannerShowsInTheGameAndStaysInTheStoreButNotWithNoAds()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.OpenPack(236, 0);
			Assert.True(MoPubAndroid.BannerVisible);
			play.Tap("ButtonStore");
			play.WaitFor(() => play.Scene == "PackStore" && play.Tappable("PackButton").Count > 0);
			Assert.True(MoPubAndroid.BannerVisible);
			// The owned row sits at the top, clear of the banner.
			Assert.True(play.Tappable("PackButton")[0].ScreenPos.y > play.Tappable("StoreItemButton").Max(i => i.ScreenPos.y));

			// Turning no-ads on is expected to hide the banner at once in the store and keep it
			// hidden in the puzzle that follows.
			tPlayer.Get().SetNoAds(true);
			Assert.False(MoPubAndroid.BannerVisible);
			play.TapPack(236);
			play.WaitForPuzzle();
			Assert.False(MoPubAndroid.BannerVisible);
		}
	}

	[Fact]
	public void InterstitialsComeOnTheTriggersTheDaysLevelAndTimeAllow()
	{
		// Day 1 with AdLevel01 2 and AdLevelTime01 20. The 25-second wait below exceeds that 20,
		// while the later 2-second wait does not.
		using (Play play = StartOn(1, "{\"AdLevel01\": 2, \"AdLevelTime01\": 20}", () => tAdManager.Get().m_adLevels[1] == 2))
		{
			play.OpenPack(236, 0);
			// Play itself, frame after frame, brings no ad; a first store visit neither.
			play.Wait(25.0f);
			Assert.Equal(0, MoPubAndroid.InterstitialsShown);

			play.Tap("ButtonStore");
			play.CloseStoreHelp();
			Assert.Equal(0, MoPubAndroid.InterstitialsShown);

			// The second trigger, with enough play since, shows one: here closing the coin dialog.
			play.Tap("ButtonCoins");
			play.WaitFor(() => play.Shows("Get Coins"));
			play.Tap("ButtonClose");
			play.WaitFor(() => MoPubAndroid.InterstitialsShown == 1);

			// The next two, without the play time between: no ad.
			play.TapPack(236);
			play.WaitForPuzzle();
			play.Tap("ButtonStore");
			play.WaitFor(() => play.Scene == "PackStore");
			// Gives an ad time to appear before the count is checked to still be 1.
			play.Wait(2.0f);
			Assert.Equal(1, MoPubAndroid.InterstitialsShown);
		}
	}

	[Fact]
	public void APuzzleWonShowsAnInterstitialOnADayOfOneAdAPuzzle()
	{
		// Day 3 with AdLevelTime03 0. The 6-second wait lets some play pass before the win.
		using (Play play = StartOn(3, "{\"AdLevel03\": 1, \"AdLevelTime03\": 0}", () => tAdManager.Get().m_adTimes[3] == 0))
		{
			play.OpenPack(236, 0);
			play.Wait(6.0f);
			Win(play);
			play.WaitFor(() => MoPubAndroid.InterstitialsShown == 1);
		}
	}

	[Fact]
	public void NoAdsStopsInterstitialsAndTheVideoBeforeAFreePack()
	{
		using (Play play = StartOn(3, "{\"AdLevel03\": 1, \"AdLevelTime03\": 0}", () => tAdManager.Get().m_adTimes[3] == 0))
		{
			tPlayer.Get().SetNoAds(true);
			// The store is treated as ready once Packs.txt exists under PersistentDataPath.
			play.WaitFor(() => play.Scene == "PackStore" && File.Exists(Path.Combine(StandIn.Settings.PersistentDataPath, "Packs", "Packs.txt")));
			play.Wait(1.0f);
			// Keeps tapping the item whose tButton m_ID is 241 until exactly one ButtonGetPack
			// shows, since a single tap may come before the store reacts.
			play.TapUntil(() => play.Tappable("StoreItemButton").First(i => i.Object.GetComponent<tButton>().m_ID == 241).Object, () => play.Tappable("ButtonGetPack").Count == 1);
			play.Tap("ButtonGetPack");
			play.WaitFor(() => play.Scene == "Game" && play.Tappable("ButtonStore").Count == 1);
			play.Tap("ButtonStore");
			play.WaitFor(() => play.Scene == "PackStore");
			play.Wait(3.0f);
			Assert.Equal(0, MoPubAndroid.InterstitialsShown);
			// No ad unit named video-phone may have been requested on the way into the free pack.
			Assert.DoesNotContain("video-phone", MoPubAndroid.RequestedAdUnits);
		}
	}

	[Fact]
	public void TheRateAppQuestionComesWithFourTilesLeftFromItsDayAndPaysTheBribe()
	{
		// Day 3 is past RateAppInitialDay 2, and the start waits for the bribe flag to be set.
		using (Play play = StartOn(3, "{\"RateAppInitialDay\": 2, \"RateAppBribe\": true}", () => tPlayerGame.Get().GetRateAppBribe()))
		{
			// Expert keeps all six tiles of the layout.
			play.OpenPack(236, 3);
			play.MatchPair();
			play.WaitFor(() => play.Shows("Rate it in the store and get 50 coins!"));
			int coins = play.Coins;
			play.Tap("YesButton");
			// The bribe is checked as exactly 50 coins over the count taken before the tap.
			play.WaitFor(() => play.Coins == coins + 50);
			Assert.True(tPlayerGame.Get().HasRatedGame());
		}
	}

	[Fact]
	public void ACoinBoosterIsOfferedBeforeTheDifficultyOnceCoinsFallUnderTheMinimum()
	{
		// Day 3 against CoinBoosterMinDays 2. The condition is true at once, so only the load is
		// waited for.
		using (Play play = StartOn(3, "{\"CoinBoosterMinDays\": 2}", () => true))
		{
			play.OpenPack(236, 0);
			play.MatchPair();
			// Undo followed by ButtonLeft takes the coin count to 40 before the win.
			play.Tap("UndoButton");
			play.WaitFor(() => play.Tappable("ButtonLeft").Count == 1);
			play.Tap("ButtonLeft");
			play.WaitFor(() => play.Coins == 40);
			play.Wait(1.0f);
			Win(play);
			play.WaitFor(() => play.Shows("Get a coin booster now?"));
			// The win takes the count from 40 to 45, and the booster question is already up at
			// that count.
			Assert.Equal(45, play.Coins);
			play.Tap("YesButton");
			play.WaitFor(() => play.Shows("Get Coins"));
		}
	}

	[Fact]
	public void AfterTheSetNumberOfDismissedAdsRemovingThemIsOffered()
	{
		// With RemoveAdsPopUpNumClicks 1, the first interstitial is expected to bring the
		// remove-ads question.
		using (Play play = StartOn(3, "{\"AdLevel03\": 1, \"AdLevelTime03\": 0, \"RemoveAdsEnabled\": true, \"RemoveAdsPopUpNumClicks\": 1}", () => tPlayerGame.Get().GetRemoveAdsEnabled()))
		{
			play.OpenPack(236, 0);
			play.Wait(6.0f);
			play.Tap("ButtonStore");
			play.WaitFor(() => MoPubAndroid.InterstitialsShown == 1);
			play.WaitFor(() => play.Shows("Remove the ads for good?"));
		}
	}

	[Fact]
	public void AnalyticsReachTheLogAndTheParseStandIn()
	{
		using (Play play = new Play())
		{
			// Parse() is called before the start, so its folder is the one that _Analytics.json is
			// checked in below.
			string parse = play.Parse();
			play.StartAfterTutorial();
			play.OpenPack(236, 0);
			play.MatchPair();
			play.WaitFor(() => Engine.Log.Contains("[Flurry] Event PairRemoved"));
			Assert.Contains("[Flurry] Session 1", Engine.Log);
			play.WaitFor(() => File.Exists(Path.Combine(parse, "_Analytics.json")) && File.ReadAllText(Path.Combine(parse, "_Analytics.json")).Contains("AppOpened"));
			// Queries the Error class through the Parse API and blocks on FindAsync until some
			// report mentions StartPuzzle1.
			play.WaitFor(() => Parse.ParseObject.GetQuery("Error").FindAsync().Result.Any(e => e.Get<string>("report").Contains("StartPuzzle1")));
		}
	}

	[Fact]
	public void PausingSchedulesTheRemindersTheTilesLeftFirstAndTheMondayNoteWhichAStartCancels()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.OpenPack(237, 0);
			play.MatchPair();
			int left = play.Tiles().Count;
			// The word is read before pausing, so it belongs to the puzzle in play.
			string word = tPackManager.Get().GetPackZip().GetWordText(tPlayer.Get().GetCurrentPack().GetLevel()).ToUpper();
			play.Host.Pause();
			// Seven notifications: six reminders at the offsets below plus the Monday note.
			Assert.Equal(7, NativeNotification.ScheduledNotifications.Count);
			// The first reminder tells the tiles left in the puzzle in play and the picture they hide.
			Assert.Contains(NativeNotification.ScheduledNotifications[0].text,
				new[] { "Only " + left + " tiles left to find the " + word + "!", left + " tiles stand between you and " + word + "." });
			int first = NativeNotification.ScheduledNotifications[0].seconds;
			int[] days = { 0, 1, 9, 18, 27, 59 };
			// Each reminder follows the first by whole days; the third, for example, comes at
			// first + 9 * 86400 = first + 777600 seconds.
			Assert.Equal(days.Select(d => first + d * 86400), NativeNotification.ScheduledNotifications.Take(6).Select(n => n.seconds));
			// The first reminder's delay plus 30 seconds must land in hour 20 of local time.
			Assert.Equal(20, DateTime.Now.AddSeconds(first + 30).Hour);
			Assert.All(NativeNotification.ScheduledNotifications, n => Assert.Equal("Tile Match", n.title));

			play.Start();
			play.WaitFor(() => play.Scene == "PackStore");
			// Starting again cancels everything that was scheduled.
			Assert.Empty(NativeNotification.ScheduledNotifications);
			// The reminders and the Monday note are not set again before their time.
			play.Host.Pause();
			Assert.Empty(NativeNotification.ScheduledNotifications);
		}
	}
}
