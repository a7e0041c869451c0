/*
 * Drives whole rounds of the game through its UI and host loop and checks what they lead to: the
 * start, timed landings, the tutorial stop, hits, second chance, double coins, pickups, bought
 * power-ups, pause, replay and the debug helpers. Each test begins with Launch. It then presses
 * named objects with Tap, advances play time with Host.Run and waits with Until, which takes a
 * condition, a time limit in seconds and a description. Gm, Spawner, Player and PlayerJump are
 * read and sometimes set directly to steer a round, for example autoJump or
 * forceSpawnSpecialObject.
 */
using System.Collections.Generic;
using System.Linq;
using Native;
using Spine.Unity;
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class RoundTests : GameTest
{
	[Fact]
	public void J3_PlayStartsARoundWhoseCakesComeFromAlternatingSides()
	{
		Launch(autoJump: true);
		Tap("Play");

		Assert.True(Shown(Layer.Ingame));
		// With nothing bought, every bonus button is shown but disabled and shows a count of "0".
		Assert.All(Gm.bonusButtons, b => Assert.True(b.gameObject.activeSelf && !b.interactable && b.transform.Find("Text").GetComponent<Text>().text == "0"));
		Host.Run(1f);
		// The main layer is checked only after a second of play, not straight after the tap.
		Assert.False(Shown(Layer.Main));
		Assert.Equal(GameplayStatus.Game, Status);
		Assert.Equal(0, Gm.currentScore);

		var sides = new List<CakePiece.Direction>();
		Until(() =>
		{
			var last = Spawner.lastSpawnedCakePieceObj?.GetComponent<CakePiece>();
			// A cake is recorded only when its spawnedNumber equals the count already recorded.
			// Cake 0 goes in while the list is empty, cake 1 once it holds one entry, and so on,
			// so each cake is taken once and in spawn order however often the condition is polled.
			if (last && last.spawnedNumber == sides.Count)
			{
				sides.Add(last.currentDirection);
				// Every one of the first three cakes must move within this speed band.
				Assert.InRange(last.speed, 2.2f, 2.52f);
			}
			return sides.Count == 3;
		}, 20f, "three cakes");
		Assert.Equal(new[] { CakePiece.Direction.left, CakePiece.Direction.right, CakePiece.Direction.left }, sides);
	}

	[Fact]
	public void J4_TimedTapsLandPerfectlyOrOnTheEdgeAndRaiseTheHighScore()
	{
		Launch();
		StartRound();
		// The tap is made while the newest cake is within 2 units of the centre, which this test
		// expects to give a centred landing.
		Until(() => Spawner.lastSpawnedCakePieceObj && Mathf.Abs(Spawner.lastSpawnedCakePieceObj.transform.position.x) < 2f, 10f, "a cake close enough");
		Tap("ClickableArea");

		Until(() => Gm.currentScore == 1 && PlayerJump.grounded, 3f, "the landing");
		// The first child of the fixed container is the cake just landed on.
		var cake = Spawner.fixedCakesContainer.GetChild(0);
		Assert.True(cake.GetComponent<CakePiece>().reachedDestination, "centred: a perfect landing");
		Assert.True(cake.Find("Perfect").gameObject.activeSelf);

		// The next cake caught before it reaches the centre: the player staggers on its edge.
		Until(() => Spawner.lastSpawnedCakePieceObj != cake.gameObject && Mathf.Abs(Spawner.lastSpawnedCakePieceObj.transform.position.x) < 2.55f, 10f, "the next cake, just in");
		Tap("ClickableArea");
		Until(() => Gm.currentScore == 2 && PlayerJump.grounded, 3f, "the edge landing");
		var animator = Player.GetComponent<Animator>();
		// An edge landing plays one of the two stagger animations rather than pushing the player
		// off.
		Assert.True(animator.GetBool("StaggerLeft") || animator.GetBool("StaggerRight"), "a stagger on the edge");
		Assert.Equal(21, Gm.currentCoins);
		// Only the perfect landing earns a round coin, so after two landings the round has 1.
		Assert.Equal(1, Gm.currentCoinsPerRound);
		// The high score follows the current score as soon as it is passed, in both the value and
		// its text.
		Assert.Equal(2, Gm.highScore);
		Assert.Equal("2", Gm.highScoreText.text);
		Assert.False(Player.pushed);
	}

	[Fact]
	public void J5_TheFirstCakeStopsForTheTutorialUntilATap()
	{
		// Seed 10 rolls a first cake near the top of the slow speeds, which stops closest to the player.
		Launch(tutorialShown: false, seed: 10);
		StartRound();
		var tutorial = GameObject.Find("Ingame").transform.Find("Container/Tutorial").gameObject;
		Until(() => tutorial.activeSelf, 10f, "the tutorial");

		// While the tutorial waits, the status drops to Menu.
		Assert.Equal(GameplayStatus.Menu, Status);
		Assert.False(Player.pushed, "the cake stopped before it touched the player");
		// The tutorial flag is saved as soon as the tutorial is shown, before any tap.
		Assert.Equal(1, PlayerPrefs.GetInt("CakeJump_TutorialShowned"));
		Host.Run(1f);
		// A second later the cake still sits 0.7 to 1 units from the centre, so it has stopped
		// rather than slowed.
		Assert.InRange(Mathf.Abs(Spawner.lastSpawnedCakePieceObj.transform.position.x), 0.7f, 1f);

		Tap("ClickableArea");
		// One tap both hides the tutorial and returns the status to Game, and it also counts as
		// the jump that lands for score 1.
		Assert.False(tutorial.activeSelf);
		Assert.Equal(GameplayStatus.Game, Status);
		Until(() => Gm.currentScore == 1, 3f, "the landing after the tutorial tap");
		Assert.False(ClickableArea.clickDisabled);
	}

	[Fact]
	public void J6_AHitEndsInGameOverWithTheStateCommittedAndTheStackReset()
	{
		Launch();
		StartRound();
		// With no autoJump and no taps, the first cake that arrives hits the player.
		Until(() => Player.pushed, 20f, "the hit");

		Assert.Equal(GameplayStatus.Menu, Status);
		// The second-chance offer comes first, and it times out into game over without input.
		Assert.True(Shown(Layer.SecondChance), "a video is loaded and the chance is left");
		Until(() => Shown(Layer.GameOver), 8f, "the game over screen once the heart ran out");
		Assert.False(Gm.secondChanceAvailable);
		Host.Run(1f);
		Assert.Equal(1, Gm.currentGameOverCounter);
		Assert.Contains("\"c\":20", NativePlugin.ReadUserState());
		// Both the fixed and the moving cake containers are emptied after game over.
		Assert.Equal(0, Spawner.fixedCakesContainer.childCount + Spawner.movingCakesContainer.childCount);
		// The player is put back at its start height, compared to 3 decimal places.
		Assert.Equal(Player.startPosition.y, Player.transform.position.y, 3);
		Assert.Contains("[native] interstitial", Output);
		// The rewarded video is loaded again after the interstitial.
		Assert.True(NativePlugin.RewardedVideoLoaded, "fetched again");
	}

	[Fact]
	public void J7_AnEarlyClosedVideoEndsTheGameAndAWatchedOneContinuesOnceAboveTheStack()
	{
		Launch(autoJump: true);
		StartRound();
		GetHit();
		Until(() => Shown(Layer.SecondChance), 2f, "the second chance");
		Tap("SecondChanceVideoButton");
		Host.Run(1f);
		// Closing the video before it ends gives no continue, only game over.
		NativePlugin.CloseVideoEarly();
		Until(() => Shown(Layer.GameOver), 3f, "game over after a video closed early");

		Tap("ReplayButton");
		// autoJump is set again after each replay, before climbing.
		Spawner.autoJump = true;
		ClimbTo(2);
		GetHit();
		Until(() => Shown(Layer.SecondChance), 2f, "the second chance of the new round");
		int stack = Spawner.fixedCakesContainer.childCount;
		// The stack size and its highest cake are taken before the video, so the continue can be
		// checked to keep the stack and to put the player above it.
		float top = Enumerable.Range(0, stack).Max(i => Spawner.fixedCakesContainer.GetChild(i).position.y);

		Tap("SecondChanceVideoButton");
		// The continue waits for both the video and the countdown.
		Until(() => Status == GameplayStatus.Game, 8f, "the continue after the video and the countdown");
		Assert.Contains("CONTINUE GAME", Output);
		Assert.Equal(stack, Spawner.fixedCakesContainer.childCount);
		Assert.True(Player.transform.position.y > top);
		Assert.Equal(2, Gm.currentScore);

		GetHit();
		// With the second chance used, the next hit goes straight to double coins or game over.
		Until(() => Shown(Layer.DoubleCoins) || Shown(Layer.GameOver), 3f, "the end of the round, with its second chance used");
		Assert.False(Shown(Layer.SecondChance));
	}

	[Fact]
	public void J8_DoubleCoinsAddsTheRoundsCoinsOnceMoreOrEndsTheGameWhenTheHeartRunsOut()
	{
		Launch(autoJump: true);
		// The platform is set to iPhone for the interstitial timing awaited below.
		Application.platform = RuntimePlatform.IPhonePlayer;
		StartRound();
		Until(() => Gm.currentCoinsPerRound >= 2, 60f, "two perfect landings");
		GetHit();
		Until(() => Shown(Layer.DoubleCoins), 10f, "the double coins offer after the second chance");
		// Balance and round coins are taken before the video so the reward can be traced.
		int coins = Gm.currentCoins, round = Gm.currentCoinsPerRound;

		Tap("DoubleCoinsVideoButton");
		Until(() => Shown(Layer.DoubleCoinReward), 5f, "the reward");
		Assert.Equal(coins + round, Gm.currentCoins);
		Assert.Equal((coins + round).ToString(), Gm.coinsText.text);
		// The reward adds the round's coins once more, and the reward text shows the doubled round
		// total. With 2 round coins, the balance rises by 2 and the text reads "4".
		Assert.Equal((2 * round).ToString(), Gm.doubleCoinsRewardText.text);
		Tap("CollectButton");
		Until(() => Shown(Layer.GameOver), 3f, "game over");
		Until(() => Output.Contains("[native] interstitial shown"), 3f, "the interstitial, which iOS holds while the coins are doubled");

		Tap("ReplayButton");
		Spawner.autoJump = true;
		Until(() => Gm.currentCoinsPerRound >= 1, 60f, "a perfect landing");
		GetHit();
		Until(() => Shown(Layer.DoubleCoins), 10f, "the offer");
		// Left untouched, the offer times out into game over.
		Until(() => Shown(Layer.GameOver), 7f, "game over when the heart ran out");
		Assert.False(Shown(Layer.DoubleCoins));
	}

	/// <summary>The spawner sends a pickup (its Inspector's force flag); a tap jumps into its path.</summary>
	static void CatchPickup(float helmetVsRocketRatio)
	{
		// The ratio on the first difficulty entry picks the pickup: J9 passes 101 to get a rocket
		// and 0 to get a helmet.
		Gm.gameData.difficultiesList[0].HelmetVsRocketRatio = helmetVsRocketRatio;
		Spawner.forceSpawnSpecialObject = true;
		// Waits for exactly one pickup within 1 unit of the centre before tapping into it.
		Until(() => Spawner.powerUpsContainer.childCount == 1 && Mathf.Abs(Spawner.powerUpsContainer.GetChild(0).position.x) < 1f, 10f, "a pickup close to the player");
		Tap("ClickableArea");
	}

	[Fact]
	public void J9_ARocketFliesUpTheStackAndAHelmetTakesOneHit()
	{
		Launch(autoJump: true);
		StartRound();
		ClimbTo(1);
		int score = Gm.currentScore;
		CatchPickup(101);
		Until(() => PlayerJump.superJumping, 1f, "the rocket pickup");
		// The rocket adds 5 to the score at once.
		Assert.Equal(score + 5, Gm.currentScore);
		Until(() => !PlayerJump.superJumping && PlayerJump.grounded, 10f, "the landing on the flight's cakes");
		// The stack holds at least one cake for each point gained during the flight.
		Assert.True(Spawner.fixedCakesContainer.childCount >= score + 5, "cakes spawned for the flight");
		Until(() => Spawner._spawning, 1f, "spawning to resume");

		CatchPickup(0);
		Until(() => Player.Invincible, 1f, "the helmet pickup");
		Assert.Equal("ITEM_Helmet", Player.GetComponent<SkeletonAnimator>().Skeleton.Skin.Name);
		// With autoJump off, a cake is left to reach the player while the helmet is on.
		Spawner.autoJump = false;
		Player.GetComponent<CalcValues>().jumped = true;
		Until(() => !Player.Invincible, 20f, "a cake to break the helmet");
		Assert.True(Player.transform.Find("Helmet").gameObject.activeSelf, "the helmet breaks away");
		// The helmet takes the hit instead of a push, and the round goes on.
		Assert.False(Player.pushed);
		Assert.Equal(GameplayStatus.Game, Status);
		Assert.Equal("default", Player.GetComponent<SkeletonAnimator>().Skeleton.Skin.Name);
		Until(() => Player.pushed, 20f, "the next hit, without a helmet");
	}

	[Fact]
	public void J10_BoughtPowerUpsAreSpentAtTheStartOfARound()
	{
		Launch(editor: true);
		Tap("Play");
		// Without the debug helper, no bonus button can be pressed.
		Assert.All(Gm.bonusButtons, b => Assert.False(b.interactable));

		Launch(editor: true);
		Tap("DebugButton");
		Tap("Play");
		// After a relaunch and the debug helper, every bonus button can be pressed.
		Assert.All(Gm.bonusButtons, b => Assert.True(b.interactable));
		Tap("RocketButton");
		Tap("HelmetButton");
		Tap("DoubleCoinsButton");
		// One tap on each button leaves 9 of each power-up, both in the game and in PlayerPrefs.
		Assert.Equal(9, Gm.rocketPowerUpCount);
		Assert.Equal(9, PlayerPrefs.GetInt("CakeJump_PowerUpOne"));
		Assert.Equal(9, PlayerPrefs.GetInt("CakeJump_PowerUpThree"));
		Assert.Equal("9", Gm.bonusButtons[1].transform.Find("Text").GetComponent<Text>().text);
		// Button 0 is hidden after the taps while button 1 still shows its count.
		Assert.False(Gm.bonusButtons[0].gameObject.activeSelf);
		Assert.True(Player.Invincible, "the helmet at once");
		Assert.True(Gm.doubleCoinsEnabled);
		// The helmet and double coins apply at once, but the rocket waits for the countdown.
		Assert.False(PlayerJump.superJumping, "the rocket waits for the countdown");
		Until(() => PlayerJump.superJumping, 2f, "the rocket after the countdown");
		Assert.Equal(3, Gm.currentScore);
	}

	[Fact]
	public void J11_PauseFreezesTheRoundAndResumeCountsDownBackIntoIt()
	{
		Launch();
		StartRound();
		Tap("PauseButton");

		Assert.True(Shown(Layer.Pause));
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(GameplayStatus.Menu, Status);
		// Pause stops time, drops the status to Menu and removes the player's gravity.
		Assert.Equal(0f, Player.GetComponent<Rigidbody2D>().gravityScale);
		Tap("ResumeButton");
		Assert.False(Shown(Layer.Pause));
		Assert.Equal(1f, Time.timeScale);
		// Resume restores time at once, but the status stays Menu until the countdown ends within
		// 1.5 seconds.
		Assert.Equal(GameplayStatus.Menu, Status);
		Until(() => Status == GameplayStatus.Game, 1.5f, "the countdown after the pause");
		// Gravity comes back to the player's configured gravityScale.
		Assert.Equal(Player.gravityScale, Player.GetComponent<Rigidbody2D>().gravityScale);

		Host.SetApplicationPause(true);
		Assert.True(Shown(Layer.Pause));
		Assert.Equal(GameplayStatus.Menu, Status);
		Host.SetApplicationPause(false);
		// Pausing the application shows the pause layer, and unpausing it leaves that layer up.
		Assert.True(Shown(Layer.Pause));
	}

	[Fact]
	public void J12_AfterARecordReplayStartsANewRoundWithTheRibbonAtTheLastHighScore()
	{
		Launch(autoJump: true);
		StartRound();
		ClimbTo(2);
		// Clearing the second chance sends the hit on to the double-coins offer and then to game
		// over.
		Gm.secondChanceAvailable = false;
		GetHit();
		Until(() => Shown(Layer.GameOver), 8f, "game over after the double coins offer");
		Assert.True(GameObject.Find("Panel").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FadeInNewHighscore"));
		Assert.Contains("[native] leaderboard YOUR_ANDROID_LEADERBOARD_ID: score 2 submitted", Output);
		Host.Run(1f);

		Tap("ReplayButton");
		Assert.False(Shown(Layer.GameOver));
		Assert.True(Shown(Layer.Ingame));
		// A replay gives back the second chance.
		Assert.True(Gm.secondChanceAvailable);
		var ribbon = Spawner.highScoreLineObj;
		// The ribbon is placed at the height of cake 2, the high score just set.
		Assert.Equal(Spawner.GetCakeYPos(2), ribbon.transform.position.y, 3);
		Spawner.autoJump = true;
		// The countdown of the new round resets the score to 0.
		Until(() => Gm.currentScore == 0, 2f, "the countdown's score reset");
		ClimbTo(2);
		Until(() => ribbon.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("RibbonPlay"), 1f, "the ribbon on passing the last high score");

		Tap("PauseButton");
		Tap("RestartButton");
		// Restarting from the pause menu also counts down from score 0 and enables the pause
		// button again.
		Until(() => Gm.currentScore == 0 && Gm.PauseButton.interactable, 2f, "the countdown of the round restarted from the pause");
	}

	[Fact]
	public void J21_DebugHelpersUnlockEverythingAndAutoJumpClimbs()
	{
		Launch(autoJump: true);
		Tap("DebugButton");

		// The debug helper sets 9999 coins and 10 helmets and unlocks every character, cloth and
		// background.
		Assert.Equal(9999, Gm.currentCoins);
		Assert.Equal(10, Gm.helmetPowerUpCount);
		Assert.True(Gm.unlockedCharacters.All(c => c.unlocked && c.availableClothes.All(k => k.unlocked)));
		Assert.True(Gm.unlockedBackgrounds.All(b => b.unlocked));
		StartRound();
		ClimbTo(3);
		Assert.Equal(3, Spawner.fixedCakesContainer.childCount);
		Assert.True(Camera.main.transform.position.y > -0.7f, "the camera follows the stack up from -1");
		// The camera's field of view changes away from 60 as the stack grows.
		Assert.NotEqual(60f, Camera.main.fieldOfView);
	}
}
