// The start of the program: boots the game in the engine stand-in (Host) and plays the user's part from a
// step file, printing the engine log, each text the screens set and each scene load.
//   dotnet run --project example -- <step file> [data folder] [new]   (new: a new player, who plays the tutorial first)
// Step lines: wait <frames> | until <scene> [frames] | tap <button> | type <text> | back | load <scene> | # comment
using System;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		if (args.Length < 1) {
			Console.Error.WriteLine("usage: Example <step file> [data folder] [new]");
			return 2;
		}
		var steps = File.ReadAllLines(args[0]);
		LWFObject.textSet += (o, name, text) => Console.WriteLine("[text] " + Root(o.transform) + "/" + o.name + " " + name + " = " + text);
		Host.sceneLoaded += name => Console.WriteLine("[scene] " + name);
		Host.Boot(args.Length > 1 ? Path.GetFullPath(args[1]) : null, null, args.Length > 2 && args[2] == "new");

		foreach (var raw in steps) {
			var line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			bool ok = true;
			switch (cmd) {
			case "wait":
				Host.RunFrames(int.Parse(arg));
				break;
			case "until":
				var a = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				ok = Host.RunUntilScene(a[0], a.Length > 1 ? int.Parse(a[1]) : Host.MaxFrames);
				break;
			case "tap":
				ok = Host.Tap(arg);
				break;
			case "type":
				Host.Type(arg.Replace("\\b", "\b"));
				break;
			case "back":
				Host.Back();
				break;
			case "load":
				SceneManager.Load(arg);
				break;
			default:
				Console.Error.WriteLine("unknown step: " + line);
				return 2;
			}
			if (!ok) {
				Console.Error.WriteLine("step failed: " + line + " (scene: " + Host.scene + ")");
				return 1;
			}
		}
		return 0;
	}

	static string Root(Transform t)
	{
		while (t.parent != null) t = t.parent;
		return t.name;
	}
}
