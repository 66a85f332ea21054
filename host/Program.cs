// The start: `dotnet run --project host [TwitterSNSTest]`. Reads commands from standard input and prints
// the game's log as it runs (README.md, "Start").
using System;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Runs the game as a console loop driven by GameHost. It picks the first scene from the
	/// arguments and steps one frame, then reads one command per line. Each command becomes a host
	/// call: waiting, taps, holds, back, pause and resume, notifications or GUI buttons. The loop
	/// ends when the game sets Quit, input runs out, or "quit" arrives.
	/// </summary>
	public static class Program
	{
		const string Help = "commands: wait S | show | tap N | hold N | back | pause | resume | notification ID | gui LABEL | quit";

		public static int Main(string[] args)
		{
			// Any argument other than exactly "TwitterSNSTest" starts the game at Splash.
			string first = args.Length > 0 && args[0] == "TwitterSNSTest" ? "TwitterSNSTest" : "Splash";
			GameHost host = new GameHost(first, Environment.TickCount);
			Console.WriteLine(Help);
			// One frame is stepped before the first command is read, so the first scene's objects
			// already exist when "show" is used.
			host.Wait(GameHost.FrameTime);
			string line;
			while (!host.Quit && (line = Console.ReadLine()) != null)
			{
				// The line is split into at most two pieces, so a GUI label after "gui" keeps its
				// inner spaces.
				string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
				{
					continue;
				}
				string arg = words.Length > 1 ? words[1] : string.Empty;
				try
				{
					switch (words[0])
					{
						// Invariant culture makes "0.5" parse the same way on every locale.
						case "wait": host.Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
						case "show":
							foreach (GameHost.Item item in host.Show())
							{
								Console.WriteLine(item);
							}
							foreach (string label in Engine.GuiButtons)
							{
								// Newlines are printed as the two characters \n, and "gui" turns
								// them back, so a label shown here can be typed back as it is.
								Console.WriteLine("    gui    \"" + label.Replace("\n", "\\n") + "\"");
							}
							break;
						case "tap": host.Tap(int.Parse(arg)); break;
						case "hold": host.Hold(int.Parse(arg)); break;
						case "back": host.Back(); break;
						case "pause": host.Pause(); break;
						case "resume": host.Resume(); break;
						case "notification": host.Notification(int.Parse(arg)); break;
						case "gui": host.Gui(arg.Replace("\\n", "\n")); break;
						case "quit":
							// As a phone closes an app: from the background, where the game saves.
							host.Pause();
							return 0;
						default: Console.WriteLine(Help); break;
					}
				}
				catch (Exception e) when (e is FormatException || e is ArgumentException)
				{
					Console.WriteLine(e.Message);
				}
			}
			if (host.Quit)
			{
				Console.WriteLine("The game quit.");
			}
			return 0;
		}
	}
}
