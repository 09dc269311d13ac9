// The start of the program: boots the game in the engine stand-in (Host) and plays the user's part from a
// step file, printing the engine log, each text, number and gauge the screens show, the OnGUI texts, each scene load,
// the state of each avatar of a friend room's hall (where it stands, whether its name plate shows) and each chat line a
// HUD's balloon shows.
//   dotnet run --project example -- <step file> [data folder] [new]   (new: a new player, who plays the tutorial first)
// Step lines: wait <frames> | until <scene> [frames] | tap <button> [n] | touch <class or button> [n] [hold | <dx> <dy>]
// | link <link> | click <GUI text> | send <class> <method> [argument] | type <text> | back | load <scene> | # comment
using System;
using System.Collections.Generic;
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
		var numbers = new Dictionary<(LWFObject, string), int>();	// a number is printed when it changes
		LWFObject.numberSet += (o, movie, n) => {
			if (numbers.TryGetValue((o, movie), out int old) && old == n) return;
			numbers[(o, movie)] = n;
			Console.WriteLine("[number] " + Root(o.transform) + "/" + o.name + " " + movie + " = " + n);
		};
		Host.gaugeShown += (g, ratio) => Console.WriteLine("[gauge] " + Root(g.transform) + "/" + g.name + " = " + ratio);
		Host.hallAvatarState += (a, state) => {
			HUD plate = HUDManager.GetHUD(a.memberData.userID);
			Console.WriteLine("[avatar] " + a.name + " " + state + " " + a.transform.position + (plate != null && plate.gameObject.activeInHierarchy ? ", name plate shown" : ", name plate hidden"));
		};
		Host.balloonShown += (b, user, text) => Console.WriteLine("[balloon] " + Root(b.transform) + "/" + b.transform.parent.name + " " + user + " = " + text.Replace("\n", "\\n"));
		Host.guiShown += texts => { foreach (var t in texts) Console.WriteLine("[gui] " + t.Replace("\n", "\\n")); };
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
				a = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				ok = Host.Tap(a[0], Host.MaxFrames, a.Length > 1 ? int.Parse(a[1]) : 0);
				break;
			case "touch":
				var t = new List<string>(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries));
				bool hold = t.Remove("hold");
				var drag = t.Count > 2 ? new Vector2(int.Parse(t[t.Count - 2]), int.Parse(t[t.Count - 1])) : Vector2.zero;
				ok = Host.Touch(t[0], t.Count == 2 || t.Count == 4 ? int.Parse(t[1]) : 0, hold ? 20 : 2, drag);
				break;
			case "link":
				ok = Host.FollowLink(arg);
				break;
			case "click":
				ok = Host.ClickGUI(arg.Replace("\\n", "\n"));
				break;
			case "send":
				a = arg.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
				ok = Host.Send(a[0], a[1], a.Length < 3 ? null : int.TryParse(a[2], out int i) ? (object)i : a[2]);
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
