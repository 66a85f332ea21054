/*
 * Exercises the paid helpers and the coin store. Hint buttons open a price prompt, unticking
 * show-again skips that prompt until the server raises the price, too few coins open the Get Coins
 * dialog, and purchases run through OpenIAB's test lists. StoreWithSkus writes a server config
 * with three SKUs before the start and waits for them to load. Purchasing reads tIAPManager's
 * private state through reflection to tell when a buy is over.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Hints at their prices, the coin dialog and purchases (unpaid unless a test says so).</summary>
public class ShopTests
{
	static bool InPlay(GameObject tile)
	{
		return tile.GetComponent<tTileObj>().IsInPlay();
	}

	[Fact]
	public void HintsAskAtTheirPricesAndTooFewCoinsOpenTheCoinDialog()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.OpenPack(236, 0);
			// Undo with nothing matched yet asks nothing, so no ButtonLeft appears.
			play.Tap("UndoButton");
			play.Wait(0.5f);
			Assert.Empty(play.Tappable("ButtonLeft"));

			play.MatchPair();
			GameObject[] pair = play.FreePair();
			play.Tap(pair[0]);
			// With a tile selected, the show-move prompt asks 40; accepting leaves 10 of the 50
			// coins and takes pair[0]'s pair.
			play.Tap("ShowFreeButton");
			play.WaitFor(() => play.Shows("Show a pair you can take?"));
			Assert.Contains("40", play.Texts());
			play.Tap("ButtonLeft");
			play.WaitFor(() => !InPlay(pair[0]) && !tFruitNinja.Get().Busy());
			Assert.Equal(10, play.Coins);
			play.Wait(1.0f);

			int tiles = play.Tiles().Count;
			// Undo then costs the last 10 coins and puts the pair back, adding two tiles.
			play.Tap("UndoButton");
			play.WaitFor(() => play.Shows("Take back your last pair?"));
			play.Tap("ButtonLeft");
			play.WaitFor(() => InPlay(pair[0]));
			Assert.Equal(0, play.Coins);
			play.Wait(1.0f);
			Assert.Equal(tiles + 2, play.Tiles().Count);

			// At 0 coins the shuffle cannot be paid, so accepting opens Get Coins and coins stay
			// at 0.
			play.Tap("ShuffleButton");
			play.WaitFor(() => play.Shows("Shuffle the tiles that are left?"));
			play.Tap("ButtonLeft");
			play.WaitFor(() => play.Shows("Get Coins"));
			Assert.Equal(0, play.Coins);
		}
	}

	[Fact]
	public void AnUntickedHintIsNotAskedAgainUntilTheServerRaisesItsPrice()
	{
		using (Play play = new Play())
		{
			// Parse() gives the server folder, which is kept so a config can be written there
			// later.
			string parse = play.Parse();
			play.StartAfterTutorial();
			play.OpenPack(236, 0);
			string[] before = play.Tiles().Select(t => t.Pictures).OrderBy(p => p).ToArray();

			play.Tap("ShuffleButton");
			play.WaitFor(() => play.Shows("Shuffle the tiles that are left?"));
			// Show-again is unticked before accepting; the shuffle costs 20 (50 to 30) and keeps
			// the same set of pictures, and the next shuffle charges another 20 without asking.
			play.Tap("ButtonShowAgain");
			play.Tap("ButtonLeft");
			play.WaitFor(() => play.Coins == 30);
			play.WaitForPuzzle();
			Assert.Equal(before, play.Tiles().Select(t => t.Pictures).OrderBy(p => p).ToArray());

			play.Tap("ShuffleButton");
			play.WaitFor(() => play.Coins == 10);
			Assert.Empty(play.Tappable("ButtonLeft"));
			play.Host.Pause();

			// Raising HintShuffleCost to 30 brings the prompt back at the new price.
			File.WriteAllText(Path.Combine(parse, "config.json"), "{\"HintShuffleCost\": 30}");
			play.Start();
			play.WaitFor(() => play.Scene == "PackStore" && tPlayerGame.Get().GetHintShufflePrice() == 30);
			play.TapPack(236);
			play.WaitForPuzzle();
			play.Tap("ShuffleButton");
			play.WaitFor(() => play.Shows("Shuffle the tiles that are left?"));
			Assert.Contains("30", play.Texts());
		}
	}

	static Play StoreWithSkus()
	{
		Play play = new Play();
		// Three SKUs are loaded from this config, yet the coin dialog below shows only two buy
		// buttons.
		File.WriteAllText(Path.Combine(play.Parse(), "config.json"),
			"{\"IAP0\": \"350coins,1,coins,350,1\", \"IAP1\": \"noads,1,noads,0,0\", \"IAP2\": \"1000coins,0,coins,1000,1\"}");
		play.StartAfterTutorial();
		play.WaitFor(() => play.Scene == "PackStore" && tIAPManager.Get().GetNumSkus() == 3);
		play.Wait(1.0f);
		return play;
	}

	[Fact]
	public void TheCoinDialogShowsTheServersSkusAndABuyIsUnpaid()
	{
		using (Play play = StoreWithSkus())
		{
			play.Tap("ButtonCoins");
			play.WaitFor(() => play.Shows("Get Coins"));
			Assert.Equal(2, play.Tappable("BuyButton").Count);
			Assert.Contains("350 Coins", play.Texts());
			Assert.Contains("No Ads", play.Texts());
			Assert.Empty(play.Tappable("ButtonRestore"));

			// 350coins is not in TestPurchasableSkus, so the buy is asked but never paid: coins
			// stay 50, no-ads stays off and the dialog closes.
			play.Tap(play.Tappable("BuyButton")[0].Object);
			play.WaitFor(() => OnePF.OpenIAB.PurchasesAsked.Contains("350coins"));
			play.WaitFor(() => !Purchasing());
			Assert.Equal(50, play.Coins);
			Assert.False(tPlayer.Get().GetNoAds());
			Assert.False(play.Shows("Get Coins"));
		}
	}

	static bool Purchasing()
	{
		tState state = (tState)typeof(tIAPManager).GetField("m_state", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(tIAPManager.Get());
		return state.GetMain() == (int)tIAPManager.eState.Purchase;
	}

	[Fact]
	public void ABoughtOrRestoredSkuIsGivenToThePlayer()
	{
		using (Play play = StoreWithSkus())
		{
			// Restoring with noads owned turns no-ads on without touching coins; adding 350coins
			// to the purchasable list makes the next buy pay 350, taking coins from 50 to 400.
			OnePF.OpenIAB.TestOwnedSkus.Add("noads");
			tIAPManager.Get().RestorePurchases();
			play.WaitFor(() => tPlayer.Get().GetNoAds());
			Assert.Equal(50, play.Coins);

			OnePF.OpenIAB.TestPurchasableSkus.Add("350coins");
			play.Tap("ButtonCoins");
			play.WaitFor(() => play.Tappable("BuyButton").Count == 2);
			play.Tap(play.Tappable("BuyButton")[0].Object);
			play.WaitFor(() => play.Coins == 400);
		}
	}
}
