using System;
using UnityEngine;

/// <summary>
/// The start: registers the levels, loads level 0, then reads typed lines. Each line names what is
/// held (keys w a s d r, mouse0, mouse1, axes as mousex=2 or mousey=-1) and for how many frames, e.g.
/// "w mouse0 30"; after each line one status line is printed.
/// </summary>
public static class Program {

	public static void Main () {
		Levels.Register();
		Application.LoadLevel(0);
		Engine.Frame();
		Console.WriteLine(Levels.Status());
		string line;
		while ((line = Console.ReadLine()) != null) {
			if (line.TrimStart().StartsWith("#")) continue;
			Engine.Frames(Levels.Hold(line));
			Console.WriteLine(Levels.Status());
		}
	}
}
