// Console player: the engine's main loop (stands in for the Unity player). Starts scene 0, runs ~60 frames a second,
// applies one typed command a line between frames; end of input, `quit` or Application.Quit ends it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace PishtiPlayer
{
	public static class Program
	{
		public static int Main()
		{
			var lines = new BlockingCollection<string>();
			new Thread(() =>
			{
				string l;
				while ((l = Console.ReadLine()) != null) lines.Add(l);
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();
			Runner.RealTime = true;
			Runner.Boot();
			while (!Runner.Quit && !Engine.QuitRequested)
			{
				if (lines.TryTake(out string line))
				{
					Console.WriteLine("> " + line);
					string o = Runner.Exec(line);
					if (o.Length > 0) Console.WriteLine(o);
				}
				else if (lines.IsCompleted) break;
				Runner.Frame();
			}
			Console.Out.Flush();
			return 0;
		}
	}
}
