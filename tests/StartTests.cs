/*
 * Checks what a start brings up: a first run deals the tutorial puzzle of pack 236, later starts
 * open the pack store, texts follow the device language through the CSV, and Back in the store
 * quits.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start: splash, the common scenes, then the tutorial puzzle or the store.</summary>
public class StartTests
{
	[Fact]
	public void FirstStartDealsTheTutorialPuzzleOfPack236()
	{
		using (Play play = new Play().Start())
		{
			play.WaitFor(() => play.Scene == "Game");
			play.WaitForPuzzle();

			Assert.NotNull(tStoreCommonScene.Get());
			Assert.NotNull(tProjectSettings.Get());
			Assert.Equal(236, tPlayer.Get().GetCurrentPackID());
			Assert.Equal(0, tPlayerGame.Get().GetTutorialStage());
			// The tutorial board has six tiles, two of them free at the start.
			Assert.Equal(6, play.Tiles().Count);
			Assert.Equal(2, play.Tiles().Count(Play.Free));
			Assert.False(tDifficultySelect.Get().Finished());
			play.WaitFor(() => play.Shows("Tap two free tiles with the same picture."));
		}
	}

	[Fact]
	public void AStartAfterTheTutorialOpensTheStoreWithItsRows()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.WaitFor(() => play.Scene == "PackStore");
			play.Wait(1.0f);

			// Five store items and two pack buttons, with the starting coin count of 50 on screen.
			Assert.Equal(5, play.Tappable("StoreItemButton").Count);
			Assert.Equal(2, play.Tappable("PackButton").Count);
			Assert.Contains("PACK STORE", play.Texts());
			Assert.Contains("50", play.Texts());
			Assert.Contains("FRUIT", play.Texts().Select(t => t.ToUpper()));
		}
	}

	[Fact]
	public void TextsComeFromTheCsvInTheDevicesLanguage()
	{
		// French as the device language selects the French column.
		using (Play play = new Play("French").StartAfterTutorial())
		{
			play.WaitFor(() => play.Scene == "PackStore");
			play.Wait(1.0f);

			Assert.Contains("BOUTIQUE", play.Texts());
			Assert.Contains("Couleurs et formes", play.Texts());
			// An unknown key comes back wrapped in asterisks.
			Assert.Equal("****NoSuchText****", tLocalization.Get().GetLocalizedString("NoSuchText"));
		}
	}

	[Fact]
	public void BackInTheStoreQuits()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.WaitFor(() => play.Scene == "PackStore");
			play.Wait(1.0f);
			play.Host.Back();
			// Quit must be set within two seconds.
			play.WaitFor(() => play.Host.Quit, 2.0f);
		}
	}
}
