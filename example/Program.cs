/*
 * Starts the scenes once through Scenes.Launch, then reads standard input line by line, echoes
 * each line with "> " and turns it into a call on Host. The first word picks the command and the
 * rest of the line is its argument. tap resolves a name through Find, and state prints the
 * snapshot that State builds from the loaded scenes. The loop stops on quit, which returns at
 * once, or at end of input, after which Host.Quit is still called.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TinyRoar.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part (player settings, scenes, frames, taps) and reads typed input:
/// wait SECONDS, tap NAME, state, pause, resume, quit.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		bool editor = args.Contains("--editor");
		bool autoJump = args.Contains("--autojump");
		// When "--data" is the last argument no path follows it, so the local application data
		// folder is used as if the flag were absent. "--data ./save" gives the full path of
		// ./save.
		int data = Array.IndexOf(args, "--data");
		string dataPath = data >= 0 && data + 1 < args.Length
			? Path.GetFullPath(args[data + 1])
			: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CakeJump");

		Console.WriteLine($"[host] {(editor ? "editor" : "device (Android)")} run, data in {dataPath}");
		Scenes.Launch(editor, dataPath, autoJump);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// The line splits into at most two pieces, so "tap Play Button" gives the command
			// "tap" and the argument "Play Button" with its inner space kept.
			var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
			Console.WriteLine("> " + line.Trim());
			switch (words[0])
			{
				case "wait":
					// Seconds are parsed with the invariant culture, so "0.5" reads the same under
					// any locale. A missing or unparsable number waits 1 second.
					Host.Run(float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : 1f);
					break;
				case "tap":
					Console.WriteLine(Host.Tap(Find(arg)) ? "[host] tapped " + arg : "[host] no active object to tap: " + arg);
					Host.Step();
					break;
				case "state":
					Console.WriteLine(State());
					break;
				case "pause":
					Host.SetApplicationPause(true);
					Host.Step();
					break;
				case "resume":
					Host.SetApplicationPause(false);
					Host.Step();
					break;
				case "quit":
					Host.Quit();
					return 0;
				default:
					Console.WriteLine("[host] commands: wait SECONDS, tap NAME, state, pause, resume, quit");
					break;
			}
		}
		Host.Quit();
		return 0;
	}

	/// <summary>The active object of that name; NAME#N is the N-th of several (toggles made from one prefab).</summary>
	public static GameObject Find(string name)
	{
		// A trailing "#N" with an integer N picks by position. "Toggle#2" is the third object
		// named "Toggle" in FindObjectsOfType order, or null when there are fewer. A name whose
		// text after "#" is not an integer goes whole to GameObject.Find.
		int hash = name.LastIndexOf('#');
		if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out int index)) return GameObject.Find(name);
		string n = name.Substring(0, hash);
		return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == n).Skip(index).FirstOrDefault();
	}

	/// <summary>Scene, gameplay status, shown layers, score, high score, coins and the texts on screen.</summary>
	public static string State()
	{
		var gm = GameManager.instance;
		var layers = UnityEngine.Object.FindObjectsOfType<LayerConfig>().Select(l => l.Layer.ToString());
		var texts = UnityEngine.Object.FindObjectsOfType<Text>().Select(t => (t.name, t.text))
			.Concat(UnityEngine.Object.FindObjectsOfType<TMP_Text>().Select(t => (t.name, t.text)))
			.Where(t => !string.IsNullOrEmpty(t.text))
			.Select(t => $"{t.name}={t.text}");
		// One counter serves every group, so locked toggles are numbered across the whole list. If
		// the second and fifth entries are locked, they read LockButton#0 and LockButton#1. ToList
		// runs the query once, which fixes those numbers.
		int locks = 0;
		var toggles = UnityEngine.Object.FindObjectsOfType<Toggle>().GroupBy(t => t.name)
			.SelectMany(g => g.Select((t, i) => $"{t.name}#{i}{(t.isOn ? " on" : "")}{(t.interactable ? "" : $" locked (LockButton#{locks++})")}")).ToList();
		var badges = UnityEngine.Object.FindObjectsOfType<Transform>()
			.Where(t => new[] { "Badge", "Notifier", "Notification", "Notifications" }.Contains(t.name)).Select(t => t.parent.name);
		return $"[state] scene: {Host.ActiveScene}, status: {Events.Instance.GameplayStatus}, time: {Time.time:F2}\n" +
			$"[state] layers shown: {string.Join(", ", layers)}\n" +
			(gm ? $"[state] score: {gm.currentScore}, high score: {gm.highScore}, coins: {gm.currentCoins}, round coins: {gm.currentCoinsPerRound}\n" : "") +
			$"[state] texts: {string.Join(", ", texts)}" +
			(toggles.Any() ? $"\n[state] toggles: {string.Join(", ", toggles)}" : "") +
			(badges.Any() ? $"\n[state] badges on: {string.Join(", ", badges)}" : "");
	}
}
