using System.IO;
using System.Linq;
using System.Text;
using Host;
using Xunit;

/// <summary>The rules the puzzle rests on, on layouts of the test's own (the game reads a level list
/// from its data folder when there is one).</summary>
public class LayoutTests
{
	static Play PlayLayout(string layout, int difficulty)
	{
		Play play = new Play();
		string levels = Path.Combine(StandIn.Settings.PersistentDataPath, "Levels");
		Directory.CreateDirectory(levels);
		File.WriteAllText(Path.Combine(levels, "_level_list.txt"), string.Concat(Enumerable.Repeat("0,Rules\n", 100)));
		File.WriteAllText(Path.Combine(levels, "Rules.txt"), layout);
		play.StartAfterTutorial();
		play.OpenPack(236, difficulty);
		return play;
	}

	static string Layout(params int[] xyz)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < xyz.Length / 3; i++)
		{
			sb.Append("[TILE" + i + "]\nGRIDX=" + xyz[i * 3] + "\nGRIDY=" + xyz[i * 3 + 1] + "\nLAYER=" + xyz[i * 3 + 2] + "\n");
		}
		return sb.ToString();
	}

	static string Pos(GameHost.Item tile)
	{
		tIVector3 p = tile.Object.GetComponent<tTileObj>().GetIPos();
		return p.x + "," + p.y + "," + p.z;
	}

	[Fact]
	public void ATileIsFreeWithNothingOnTopAndOneSideOpen()
	{
		using (Play play = PlayLayout(Layout(0, 0, 0, 2, 0, 0, 4, 0, 0, 4, 0, 1, 10, 0, 0, 14, 0, 0), 3))
		{
			string[] free = play.Tiles().Where(Play.Free).Select(Pos).OrderBy(p => p).ToArray();
			Assert.Equal(new[] { "0,0,0", "10,0,0", "14,0,0", "4,0,1" }, free);
		}
	}

	[Fact]
	public void TheDealPairsTilesThatAreFreeTogether()
	{
		// In one row only the two ends are free, so each dealt pair is the row's two ends.
		using (Play play = PlayLayout(Layout(Enumerable.Range(0, 12).SelectMany(i => new[] { i * 2, 0, 0 }).ToArray()), 3))
		{
			string[] pictures = play.Tiles().OrderBy(t => t.Object.GetComponent<tTileObj>().GetIPos().x).Select(t => t.Pictures).ToArray();
			Assert.Equal(12, pictures.Length);
			Assert.Equal(pictures.Reverse(), pictures);
		}
	}

	[Fact]
	public void TrimmingKeepsTheCentreAndAnOddTileGoesFromTheTopLayer()
	{
		// Medium at level 1 wants 10 pairs: the 12-tile row is cut to its centre (widening until it
		// can), and the eleventh tile, on top, is dropped to make the count even.
		using (Play play = PlayLayout(Layout(Enumerable.Range(0, 12).SelectMany(i => new[] { i * 2, 0, 0 }).Concat(new[] { 10, 0, 1 }).ToArray()), 1))
		{
			string[] tiles = play.Tiles().Select(Pos).OrderBy(p => p).ToArray();
			Assert.Equal(Enumerable.Range(1, 10).Select(i => (i * 2) + ",0,0").OrderBy(p => p).ToArray(), tiles);
		}
	}
}
