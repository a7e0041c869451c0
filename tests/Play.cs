using System;
using System.IO;
using Native;
using TinyRoar.Framework;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does and plays it: frames, taps and what was printed.</summary>
static class Play
{
	static StringWriter output;

	public static GameManager Gm => GameManager.instance;
	public static CakePiecesSpawner Spawner => Gm.cakePiecesSpawner;
	public static PlayerJump Player => GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerJump>();
	public static string Output => output.ToString();

	/// <summary>Launch, then 2 s of frames: the Game scene is up. data null keeps saves in memory.</summary>
	public static void Launch(bool editor = false, bool autoJump = false, bool tutorialShown = true, string data = null, int seed = 7)
	{
		EndRun();
		output = new StringWriter();
		Console.SetOut(output);
		Console.SetError(output);
		UnityEngine.Random.InitState(seed);
		Scenes.Launch(editor, data, autoJump);
		Host.Run(2f);
		if (tutorialShown) Gm.SetTutorialAsShowned();
	}

	/// <summary>Ends the run: the host logs what a script throws as "[exception]", and a run that did fails its test.</summary>
	public static void EndRun()
	{
		string run = output?.ToString() ?? "";
		output = null;
		Assert.DoesNotContain("[exception]", run);
	}

	public static void Tap(string name)
	{
		Assert.True(Host.Tap(Program.Find(name)), "no active object to tap: " + name);
		Host.Step();
	}

	public static bool Shown(Layer layer) => LayerManager.Instance.GetLayerEntry(layer).GameObject.activeSelf;
	public static GameplayStatus Status => Events.Instance.GameplayStatus;

	/// <summary>Runs frames until the condition holds; fails after the given game seconds.</summary>
	public static void Until(Func<bool> condition, float seconds, string what)
	{
		for (float t = 0; t < seconds && !condition(); t += Host.FrameTime) Host.Step();
		Assert.True(condition(), "timed out waiting for " + what);
	}

	/// <summary>Play tapped and the countdown over: the round is on.</summary>
	public static void StartRound()
	{
		Tap("Play");
		Until(() => Gm.PauseButton.interactable && !Shown(Layer.Main), 3f, "the countdown");
	}

	/// <summary>With autoJump the player climbs by itself (CalcValues).</summary>
	public static void ClimbTo(int score) => Until(() => Gm.currentScore >= score, 60f, "score " + score);

	/// <summary>Stops the auto jumps so that the next cake hits the player.</summary>
	public static void GetHit()
	{
		Spawner.autoJump = false;
		Player.GetComponent<CalcValues>().jumped = true;
		Until(() => Player.pushed, 20f, "a cake to hit the player");
	}
}

/// <summary>A test that plays the game: it fails when its last run logged an exception.</summary>
public abstract class GameTest : IDisposable
{
	public void Dispose() => Play.EndRun();
}
