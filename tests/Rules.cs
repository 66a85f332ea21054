/*
 * Checks rules of the localisation table, the pack zip reader and the tween without loading any
 * game scene. Localization resets Engine, registers a one-object scene holding a tLocalization fed
 * the given CSV, loads it and returns the singleton; the other tests build their inputs directly.
 * The assembly attribute turns off parallel test runs, since all tests share Engine and the game
 * singletons.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Rules of the first commit's classes that need no scene of the game.</summary>
public class Rules
{
	static tLocalization Localization(string csv)
	{
		// Reset comes before the scene is registered, so nothing from an earlier test remains;
		// English makes that column the starting language.
		Engine.Reset(1);
		Engine.LogWriter = null;
		StandIn.Settings.DeviceLanguage = "English";
		Engine.RegisterScene("Rules", () =>
		{
			tLocalization loc = new GameObject("Localization").AddComponent<tLocalization>();
			loc.m_csv = new TextAsset(csv);
		});
		Engine.LoadFirstScene("Rules");
		return tLocalization.Get();
	}

	[Fact]
	public void CsvRowsNeedAnIdAndNineColumnsAndKeepQuotedCommas()
	{
		// The rows cover a quoted comma that is kept, an escaped \n that becomes a newline, a
		// three-column row that is dropped, and a row with an empty ID; a dropped ID comes back
		// wrapped in four asterisks on each side.
		tLocalization loc = Localization(
			"ID,English,Description,French,Italian,German,Spanish,Swedish,Norweign\r\n" +
			"Hello,\"Hi, you\",d,Salut,Ciao,Hallo,Hola,Hej,Hei\r\n" +
			"Two,Line1\\nLine2,d,f,i,g,s,sv,nb\r\n" +
			"Short,only,three\r\n" +
			",no,id,f,i,g,s,sv,nb\r\n");

		Assert.Equal("Hi, you", loc.GetLocalizedString("Hello"));
		Assert.Equal("Line1\nLine2", loc.GetLocalizedString("Two"));
		Assert.Equal("****Short****", loc.GetLocalizedString("Short"));
		Assert.Equal(string.Empty, loc.GetLocalizedString(string.Empty));
		loc.SetLanguage(tLocalization.eAppLang.French);
		Assert.Equal("Salut", loc.GetLocalizedString("Hello"));
	}

	[Fact]
	public void PackZipFindsAnEntryByFileNameInAnyFolder()
	{
		// A unique temp name keeps runs apart, and the entries sit in two folders so that lookup
		// by bare file name is tested.
		string zip = Path.Combine(Path.GetTempPath(), "rules-" + System.Guid.NewGuid() + ".zip");
		using (ZipOutputStream s = new ZipOutputStream(File.Create(zip)))
		{
			foreach (string name in new[] { "pics/a.png", "words/pack.json" })
			{
				s.PutNextEntry(new ZipEntry(name));
				byte[] data = System.Text.Encoding.ASCII.GetBytes("data of " + name);
				s.Write(data, 0, data.Length);
			}
		}
		tPackZip pz = new tPackZip();

		Assert.Equal("data of words/pack.json", System.Text.Encoding.ASCII.GetString(pz.LoadFromZip(zip, "pack.json")));
		Assert.Null(pz.LoadFromZip(zip, "missing.png"));
		File.Delete(zip);
	}

	[Fact]
	public void TweenReachesItsTargetExactlyFromEitherSide()
	{
		Engine.Reset(1);
		foreach (float target in new[] { 10.0f, -10.0f })
		{
			tTween tween = new tTween();
			tween.Init(0.0f, 20.0f, -20.0f);
			tween.SetTarget(target, false);
			Assert.True(tween.Busy());
			int frames = 0;
			float last = 0.0f;
			// On the way the value's magnitude must never shrink, it must arrive within 1000
			// frames of 0.02 s, and it must end exactly on the target.
			while (!tween.Update())
			{
				Engine.RunFrame(0.02f);
				Assert.True(System.Math.Abs(tween.GetCurrentValue()) >= System.Math.Abs(last));
				last = tween.GetCurrentValue();
				Assert.True(++frames < 1000);
			}
			Assert.Equal(target, tween.GetCurrentValue());
			Assert.False(tween.Busy());
		}
	}
}
