/*
 * Runs the social and cloud features through the sign-in test classes: the settings toggles,
 * logging in and out on each network, leaderboards, achievements, sharing, cloud pack saves and
 * the server config. The helpers build on each other: LogIn opens settings, taps a network button
 * and waits for the login to finish; ConnectButtons lists the sorted tappable buttons under
 * PanelConnect; and PictureHash hashes a resource image the same way the screen reports pictures.
 * Many tests write files into the folder from Parse() or into StandIn.Settings before starting,
 * because the game reads them at start.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>Settings, social log-in through the sign-in stand-ins, leaderboards and achievements,
/// cloud saves and the server config.</summary>
public class SocialTests
{
	static void OpenSettings(Play play)
	{
		play.WaitFor(() => play.Tappable("ButtonSettings").Count == 1);
		play.Tap("ButtonSettings");
		play.WaitFor(() => play.Shows("Settings"));
	}

	static void LogIn(Play play, string button)
	{
		OpenSettings(play);
		play.Tap(button);
		// The wait covers all three conditions together, so a test never goes on while a message
		// box still covers the screen.
		play.WaitFor(() => tSocialManager.Get().LoginFinished() && tPlayer.Get().GetSocialID() != null && !tMessageBox.Get().gameObject.activeSelf);
	}

	static string[] ConnectButtons(Play play)
	{
		// Names are sorted, so the expected arrays list them alphabetically.
		return play.Screen().Where(i => i.Tappable && i.Object.transform.parent.name == "PanelConnect").Select(i => i.Object.name).OrderBy(n => n).ToArray();
	}

	/// <summary>The hash by which `show` gives a picture of the test's resources.</summary>
	static string PictureHash(string resource)
	{
		return GameHost.Hash(File.ReadAllBytes(Play.Resource(resource)));
	}

	static UnityEngine.SocialPlatforms.Local Google
	{
		// Activate returns the Google platform object whose counters and Reports the tests read.
		get { return GooglePlayGames.PlayGamesPlatform.Activate(); }
	}

	[Fact]
	public void SoundIsSwitchedInTheSettingsAndKeptAcrossStarts()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			OpenSettings(play);
			Assert.True(play.Shows("Sound: On"));
			// The default build offers Facebook and Google.
			Assert.Equal(new[] { "ButtonFacebook", "ButtonGoogle" }, ConnectButtons(play));
			play.Tap("ButtonSound");
			play.WaitFor(() => play.Shows("Sound: Off"));

			// Sound stays off after a restart, which shows the setting is saved.
			play.Start();
			play.WaitFor(() => play.Scene == "PackStore");
			Assert.False(tPlayer.Get().GetSfxOn());
		}
	}

	[Fact]
	public void EachProviderLogsInTheLocalPlayerAndLogOutAsksThenClears()
	{
		// player: "42" gives a local player with the ID 42, named Player 42.
		using (Play play = new Play(player: "42").StartAfterTutorial())
		{
			string[] buttons = { "ButtonFacebook", "ButtonGoogle" };
			// The two arrays are parallel: a button's index gives the network it must record.
			tSocialManager.eSocialNetwork[] networks = { tSocialManager.eSocialNetwork.Facebook, tSocialManager.eSocialNetwork.GooglePlus };
			for (int i = 0; i < buttons.Length; i++)
			{
				LogIn(play, buttons[i]);
				Assert.Equal("42", tPlayer.Get().GetSocialID());
				Assert.Equal("Player 42", tPlayer.Get().GetPlayerName());
				Assert.Equal(networks[i], tPlayer.Get().GetLoginMethod());
				play.WaitFor(() => play.Shows("Player 42"));

				play.Tap("ButtonLogout");
				play.WaitFor(() => play.Shows("Log out? Your progress stays saved online."));
				play.Tap("YesButton");
				play.WaitFor(() => tSocialManager.Get().GetCurrentNetwork() == tSocialManager.eSocialNetwork.None);
				Assert.Null(tPlayer.Get().GetSocialID());
				Assert.Equal(tSocialManager.eSocialNetwork.None, tPlayer.Get().GetLoginMethod());
				play.Wait(1.5f);
				play.Tap("ButtonClose");
				play.Wait(0.5f);
			}
		}
	}

	[Fact]
	public void TheAmazonBuildSignsInWithGameCircleWithItsAvatarAndShowsItsLeaderboard()
	{
		using (Play play = new Play(player: "42"))
		{
			// The Amazon build swaps Google for Amazon in the connect panel; the avatar file set
			// here is the picture the profile must show.
			StandIn.Settings.BuildStore = "Amazon";
			StandIn.Settings.SocialPlayerPicture = Play.Resource("StorePics/241.png");
			play.StartAfterTutorial();
			OpenSettings(play);
			Assert.Equal(new[] { "ButtonAmazon", "ButtonFacebook" }, ConnectButtons(play));
			LogIn(play, "ButtonAmazon");
			Assert.Equal(tSocialManager.eSocialNetwork.GameCircle, tPlayer.Get().GetLoginMethod());
			play.WaitFor(() => play.Screen().Any(i => i.Object.name == "ProfilePic" && i.Pictures == PictureHash("StorePics/241.png")));

			play.Tap("ButtonLeaderboard");
			play.WaitFor(() => GameCircleSocial.Instance.LeaderboardsShown == 1);
		}
	}

	[Fact]
	public void AGameCircleAvatarThatGivesNoPictureStillEndsTheLogIn()
	{
		using (Play play = new Play(player: "42"))
		{
			StandIn.Settings.BuildStore = "Amazon";
			// A path with no file gives no avatar, and the login must still finish.
			StandIn.Settings.SocialPlayerPicture = Path.Combine(play.Folder, "missing.png");
			play.StartAfterTutorial();
			LogIn(play, "ButtonAmazon");
			Assert.Equal(tSocialManager.eSocialNetwork.GameCircle, tPlayer.Get().GetLoginMethod());
		}
	}

	[Fact]
	public void WithoutALocalPlayerLoggingInFails()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			OpenSettings(play);
			// Without a local player, the login fails with a message and no network is set.
			play.Tap("ButtonGoogle");
			play.WaitFor(() => play.Shows("Logging in failed. Please try again."));
			Assert.Equal(tSocialManager.eSocialNetwork.None, tSocialManager.Get().GetCurrentNetwork());
			Assert.Null(tPlayer.Get().GetSocialID());
		}
	}

	[Fact]
	public void TheScoreButtonLogsInWithThePrimaryNetworkThenShowsItsLeaderboard()
	{
		using (Play play = new Play(player: "42"))
		{
			// The config turns on the leaderboard button and makes Google the primary network; the
			// first start waits until that network reads GooglePlus.
			File.WriteAllText(Path.Combine(play.Parse(), "config.json"), "{\"ShowLeaderboardButton\": true, \"PrimaryNetworkGoogle\": \"GooglePlus\"}");
			play.StartAfterTutorial();
			play.WaitFor(() => play.Scene == "PackStore" && tSocialManager.Get().GetPrimaryNetwork() == tSocialManager.eSocialNetwork.GooglePlus);
			// The score button shows from the next start on, with the config that start has cached.
			play.Host.Pause();
			play.Start();
			play.WaitFor(() => play.Scene == "PackStore" && play.Tappable("ButtonScore").Count == 1);
			play.Wait(1.0f);
			// While not logged in, the first ButtonScore tap logs in with the primary network;
			// only the second tap shows the leaderboard.
			play.Tap("ButtonScore");
			play.WaitFor(() => tSocialManager.Get().LoginFinished() && !tMessageBox.Get().gameObject.activeSelf);
			Assert.Equal(tSocialManager.eSocialNetwork.GooglePlus, tPlayer.Get().GetLoginMethod());

			play.Wait(0.5f);
			play.Tap("ButtonScore");
			play.WaitFor(() => Google.LeaderboardsShown == 1);
			OpenSettings(play);
			play.Tap("ButtonAchievements");
			play.WaitFor(() => Google.AchievementsShown == 1);
		}
	}

	[Fact]
	public void AFacebookPlayersScoreIsReportedGoingToTheStoreAndListedWithTheOtherPlayersAndPictures()
	{
		using (Play play = new Play(player: "42"))
		{
			StandIn.Settings.FacebookDataPath = Path.Combine(play.Folder, "facebook");
			Directory.CreateDirectory(StandIn.Settings.FacebookDataPath);
			File.Copy(Play.Resource("StorePics/242.png"), Path.Combine(StandIn.Settings.FacebookDataPath, "bo.png"));
			// Three friends with scores 0, 3 and 5: one picture given as a file URI, one relative
			// to the data folder, and one with none.
			File.WriteAllText(Path.Combine(StandIn.Settings.FacebookDataPath, "users.json"),
				"[{\"id\": \"7\", \"name\": \"Ann\", \"score\": 0, \"picture\": \"" + new System.Uri(Play.Resource("StorePics/243.png")).AbsoluteUri + "\"}," +
				" {\"id\": \"8\", \"name\": \"Bo\", \"score\": 3, \"picture\": \"bo.png\"}, {\"id\": \"9\", \"name\": \"Cy\", \"score\": 5}]");
			StandIn.Settings.SocialPlayerPicture = Play.Resource("StorePics/241.png");
			play.StartAfterTutorial();
			LogIn(play, "ButtonFacebook");
			play.WaitFor(() => play.Screen().Any(i => i.Object.name == "ProfilePic" && i.Pictures == PictureHash("StorePics/241.png")));
			play.Tap("ButtonClose");
			play.OpenPack(236, 0);
			play.MatchPair();
			// Going to the store reports the player's score, which is 1 after one matched pair.
			play.Tap("ButtonStore");
			play.WaitFor(() => Facebook.Unity.FB.Scores.ContainsKey("42"));
			Assert.Equal(1, Facebook.Unity.FB.Scores["42"]);

			play.CloseStoreHelp();
			tTopPanel.Get().ShowLeaderboard();
			// Four cards by score; Cy, at the top, has no picture, and each one below still gets its
			// player's picture; the player's own card is marked.
			play.WaitFor(() => play.Screen().Count(i => i.Pictures.Length > 0 && i.Object.name == "Pic") == 3);
			// These are the three cards that have pictures, top to bottom; the player's score of 1
			// places that card between the scores of 3 and 0.
			string[] order = { "Bo", "Player 42", "Ann" };
			string[] pictures = { "StorePics/242.png", "StorePics/241.png", "StorePics/243.png" };
			List<GameHost.Item> pics = play.Screen().Where(i => i.Pictures.Length > 0 && i.Object.name == "Pic").ToList();
			for (int i = 0; i < 3; i++)
			{
				tLeaderboardCard card = pics[i].Object.transform.parent.GetComponent<tLeaderboardCard>();
				Assert.Equal(order[i], card.m_nameText.GetComponent<TextMesh>().text);
				Assert.Equal(PictureHash(pictures[i]), pics[i].Pictures);
				// Index 1 is the player's card, the only one with its background shown.
				Assert.Equal(i == 1, card.m_background.activeSelf);
			}
		}
	}

	[Fact]
	public void AFacebookPlayerSharesAPackFromThePreview()
	{
		using (Play play = new Play(player: "42"))
		{
			// Pack 241 is written into the store rows so it can be got and then shared.
			Play.WriteStore(play.Parse(), "236|Colours and Shapes|1|1|0|0", "237|Colours and Animals|2|1|0|0", "241|Vegetables|2|2|0|0");
			play.StartAfterTutorial();
			LogIn(play, "ButtonFacebook");
			play.Tap("ButtonClose");
			play.WaitFor(() => File.Exists(Path.Combine(StandIn.Settings.PersistentDataPath, "Packs", "Packs.txt")));
			play.Wait(1.0f);
			// TapUntil repeats the tap on pack 241's store item until the preview offers
			// ButtonGetPack.
			play.TapUntil(() => play.Tappable("StoreItemButton").First(i => i.Object.GetComponent<tButton>().m_ID == 241).Object, () => play.Tappable("ButtonGetPack").Count == 1);
			play.Tap("ButtonGetPack");
			play.WaitFor(() => play.Tappable("ButtonShare").Count == 1);
			play.Tap("ButtonShare");
			play.WaitFor(() => Facebook.Unity.FB.Shared.Contains("Vegetables"));
		}
	}

	[Fact]
	public void GoogleGetsTheAchievementsOfTheLevelsReached()
	{
		using (Play play = new Play(player: "42").StartAfterTutorial())
		{
			// A free hint lets the loop clear the board without spending coins.
			PreviewLabs.PlayerPrefs.SetInt("HintNextMoveCost", 0);
			LogIn(play, "ButtonGoogle");
			play.Tap("ButtonClose");
			play.OpenPack(236, 0);
			while (play.Tiles().Count > 0)
			{
				int before = play.Tiles().Count;
				play.Tap("ShowFreeButton");
				play.WaitFor(() => play.Tiles().Count < before && !tFruitNinja.Get().Busy());
			}
			// Finishing the first level reports achievement 1 at 100, but not achievement 5.
			play.WaitFor(() => Google.Reports.Contains("achievement ACHIEVEMENT_ID_1 100"));
			Assert.DoesNotContain("achievement ACHIEVEMENT_ID_5 100", Google.Reports);
		}
	}

	[Fact]
	public void ACloudSaveComesBackOnAnotherDeviceWithItsDuplicatePacksDeleted()
	{
		string parse;
		using (Play first = new Play(player: "42"))
		{
			parse = first.Parse();
			Play.WriteStore(parse, "236|Colours and Shapes|1|1|0|0", "237|Colours and Animals|2|1|0|0");
			first.StartAfterTutorial();
			LogIn(first, "ButtonGoogle");
			first.Tap("ButtonClose");
			first.OpenPack(237, 0);
			first.Host.Gui("Debug Buttons");
			for (int i = 0; i < 3; i++)
			{
				first.Tap("ButtonLevelRight");
				first.WaitForPuzzle();
			}
			// The first device saves pack 237 at level 3 as a Pack row; an older row for the same
			// pack at level 1 is added after it.
			first.WaitFor(() => ParseObject.GetQuery("Pack").WhereEqualTo("packId", 237).FindAsync().Result.Any(p => p.Get<int>("level") == 3));

			// An older copy of the same pack's row.
			ParseObject old = new ParseObject("Pack");
			old["facebookId"] = "42";
			old["packId"] = 237;
			old["level"] = 1;
			old.SaveAsync().Wait();

			using (Play second = new Play(player: "42"))
			{
				// The second device reads the first one's server data under another device ID, so
				// pack 237 must reach it through the cloud save.
				StandIn.Settings.ParseDataPath = parse;
				StandIn.Settings.DeviceId = "device-other";
				second.StartAfterTutorial();
				LogIn(second, "ButtonGoogle");
				second.WaitFor(() => tPlayer.Get().GetPackFromID(237) != null && tPlayer.Get().GetPackFromID(237).GetLevel() == 3);
				// After login, the level-3 copy is kept and the older duplicate row is deleted,
				// leaving one Pack row for 237.
				second.WaitFor(() => ParseObject.GetQuery("Pack").WhereEqualTo("packId", 237).FindAsync().Result.Count() == 1);
			}
		}
	}

	[Fact]
	public void TheDevicesParseUserGivesLevelsCoinsByTheSaveCounterAndGiftCoinsOnce()
	{
		using (Play play = new Play())
		{
			play.Parse();
			ParseUser user = new ParseUser();
			user.Username = "device-test";
			user.Password = "PARSE_USER_PASSWORD";
			user["packs"] = "236-+7-0,237-4-0";
			user["coins"] = 500;
			user["saveCounter"] = 100;
			user["giftCoins"] = 25;
			// The user is signed up before the start, so the game finds its packs, coins, save
			// counter and gift coins.
			user.SignUpAsync().Wait();

			play.StartAfterTutorial();
			// 525 is the 500 coins plus the 25 gift coins, and the packs string sets pack 236 to
			// level 7.
			play.WaitFor(() => play.Coins == 525 && tPlayer.Get().GetPackFromID(236).GetLevel() == 7);
			Assert.Equal(4, tPlayer.Get().GetPackFromID(237).GetLevel());
			play.Wait(1.0f);
			play.Host.Pause();

			ParseUser cloud = ParseUser.LogInAsync("device-test", "PARSE_USER_PASSWORD").Result;
			// The gift coins are zeroed on the server once they are given.
			Assert.Equal(0, cloud.Get<int>("giftCoins"));
			cloud["packs"] = "236-+1-0,237-2-0";
			cloud.SaveAsync().Wait();

			play.Start();
			// After the cloud packs change and the game restarts, only pack 236's level follows
			// the new value; 237 stays at 4 and the gift is not paid a second time.
			play.WaitFor(() => tPlayer.Get() != null && tPlayer.Get().IsLoaded() && tPlayer.Get().GetPackFromID(236).GetLevel() == 1);
			play.Wait(1.0f);
			Assert.Equal(4, tPlayer.Get().GetPackFromID(237).GetLevel());
			Assert.Equal(525, play.Coins);
		}
	}

	[Fact]
	public void TheServerConfigIsUsedAndKeptForAnOfflineStart()
	{
		using (Play play = new Play())
		{
			// PuzzleCoins gives the coins for difficulties 0 to 3; the config also sets the undo
			// price and turns the tutorial off.
			File.WriteAllText(Path.Combine(play.Parse(), "config.json"), "{\"PuzzleCoins\": \"7,11,16,21\", \"HintUndoCost\": 12, \"PlayTutorial\": false}");
			play.Start();
			play.WaitFor(() => tPlayerGame.Get() != null && tPlayerGame.Get().GetPuzzleCoins(3) == 21);
			play.Host.Pause();

			// Offline, with the tutorial not played: the cached config skips it.
			StandIn.Settings.ParseDataPath = null;
			play.Start();
			play.WaitFor(() => play.Scene == "PackStore");
			Assert.Equal(0, tPlayerGame.Get().GetTutorialStage());
			// The undo price and the first puzzle reward also come from the cached config.
			Assert.Equal(12, tPlayerGame.Get().GetHintUndoPrice());
			Assert.Equal(7, tPlayerGame.Get().GetPuzzleCoins(0));
		}
	}
}
