/*
 * Menu tests that tap through the gumball machine, the character and background pickers,
 * notification badges, saved progress, the remove-ads store flow, the native buttons and the
 * settings scene. They check game state, PlayerPrefs and the lines the native side prints. Two
 * shared helpers buy and open a gumball and find the character it unlocked. Each test launches the
 * game, and several launch it more than once: to start a fresh run, or, with the same data folder,
 * to reload what the last run saved.
 */
using System.IO;
using System.Linq;
using Native;
using Renrebex.Game;
using Spine.Unity;
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class MenuTests : GameTest
{
	/// <summary>
	/// Store product id that J18 marks as owned, so that Restore finds a purchase.
	/// </summary>
	const string RemoveAdsSku = "com.renrebex.talkingtomcakejump.removeads";

	/// <summary>
	/// The true argument includes inactive objects: the container stays inactive until a capsule
	/// opens, so a search of active objects alone would miss it.
	/// </summary>
	static GetRewardContainer Container => Object.FindObjectOfType<GetRewardContainer>(true);

	/// <summary>Pays for a gumball and taps the capsule open.</summary>
	static void BuyAndOpenGumball()
	{
		Tap("GumballButton");
		Tap("PayButton");
		// The count is read after paying, because it changes with each reward (10 taps for the
		// first gumball, 34 after one reward), and exactly that many Capsule taps open the
		// capsule.
		int clicks = Gm.CurrentGumballClicks;
		for (int i = 0; i < clicks; i++) Tap("Capsule");
		Until(() => Container.gameObject.activeSelf, 1f, "the capsule to open");
	}

	/// <summary>
	/// Single over characters 1 to 4 throws unless exactly one of them is unlocked, so it both
	/// finds the gumball's character and checks that only one was unlocked; character 0 is left
	/// out.
	/// </summary>
	static int UnlockedCharacter => Enumerable.Range(1, 4).Single(i => Gm.unlockedCharacters[i].unlocked);

	[Fact]
	public void J13_TheGumballMachineSellsARewardThatOpensAfterTheTaps()
	{
		Launch();
		Tap("GumballButton");
		// Host.Tap returns false when the object is not active to tap, so the capsule only appears
		// once the gumball is paid for.
		Assert.False(Host.Tap(GameObject.Find("Capsule")), "no capsule before paying");
		Tap("PayButton");

		Assert.Equal(10, Gm.currentCoins);
		Assert.Equal(RewardType.Character, GetRewardContainer.tempReward.rewardType);
		Assert.Equal(Container.CharacterColor, Container.GumBallOneImage.color);
		Assert.True(Container.Tutorial.activeSelf, "the first gumball shows the hand");
		// Nine of the ten taps the first gumball needs: the counter reads 9/10 and the container
		// stays shut until the tenth tap.
		for (int i = 0; i < 9; i++) Tap("Capsule");
		Assert.Equal("9/10", GameObject.Find("CounterText").GetComponent<Text>().text);
		Assert.False(Container.gameObject.activeSelf);
		Tap("Capsule");
		Until(() => Container.gameObject.activeSelf, 1f, "the capsule to open");

		Assert.Equal(1, Gm.rewardsObtainedCounter);
		Assert.True(Gm.unlockedCharacters[UnlockedCharacter].availableClothes[0].unlocked);
		// The native user state is JSON-style text, with the reward count saved under rC.
		Assert.Contains("\"rC\":1", NativePlugin.ReadUserState());
		Until(() => Shown(Layer.Customizing), 2f, "the customizing screen for a character");
		Assert.Equal(15, Gm.CurrentGumballCost);
		Assert.Equal(34, Gm.CurrentGumballClicks);

		Tap("CustomizingBackButton");
		Tap("GumballButton");
		Tap("PayButton");
		Assert.True(Shown(Layer.NoMoney), "10 coins do not cover 15");
		// With 20 coins the next gumball (15) is affordable again, so the Main layer's gumball
		// button shows its notifier. The button is reached through LayerManager and
		// Transform.Find, which reach it whether or not Main is shown.
		Gm.currentCoins = 20;
		Assert.True(LayerManager.Instance.GetLayerEntry(Layer.Main).GameObject.transform.Find("GumballButton/Notifier").gameObject.activeSelf);
	}

	[Fact]
	public void J13_AfterFiveRewardsAWatchedVideoOpensTheCapsuleAtOnce()
	{
		Launch();
		// Five earlier rewards make this gumball the sixth, the case in which the test name gives
		// the video its shortcut.
		Gm.rewardsObtainedCounter = 5;
		Tap("GumballButton");
		Tap("PayButton");
		for (int i = 0; i < 6; i++) Tap("Capsule");

		Tap("AdButton");
		Until(() => Container.gameObject.activeSelf, 5f, "the capsule opened by the video");
		Assert.Equal(6, Gm.rewardsObtainedCounter);
		Assert.False(Gm.gumballClicker);
	}

	[Fact]
	public void J14_ATogglePicksTheCharacterAndClothesAndALockedOneLeadsToTheGumball()
	{
		Launch();
		Tap("CustomizeButton");
		// A lock button leads to the Gumball layer when the coins cover a gumball, and to NoMoney
		// when they do not (the last part of this test).
		Tap("LockButton#0");
		Assert.True(Shown(Layer.Gumball), "20 coins cover a gumball");

		Launch();
		Tap("DebugButton");
		Tap("CustomizeButton");
		Tap("CharacterToggle(Clone)#6");
		var player = Player.GetComponent<SkeletonAnimator>();
		Assert.Equal(1, Gm.selectedCharacter);
		Assert.Equal(1, Gm.selectedCloth);
		Assert.Equal(1, PlayerPrefs.GetInt("CakeJump_selectedChar"));
		Assert.Same(Gm.characterSkeletonDataAssets[1].skeletonDataAsset, player.skeletonDataAsset);
		Assert.Equal("AngelaOutfit1", player.Skeleton.Skin.Name);
		Assert.NotNull(SoundManager.Instance.transform.Cast<Transform>().FirstOrDefault(t => t.name.StartsWith("Audio: AngelaHappy0")));
		Assert.False(Gm.characterSelection.CharacterContainer.GetChild(0).GetComponent<Toggle>().isOn);

		Gm.currentCoins = 0;
		Launch();
		Tap("CustomizeButton");
		// Coins are zeroed both before and after Launch, so the lock tap meets zero coins whatever
		// the launch loads.
		Gm.currentCoins = 0;
		Tap("LockButton#0");
		Assert.True(Shown(Layer.NoMoney));
	}

	[Fact]
	public void J15_ABackgroundToggleShowsAndSavesTheBackground()
	{
		Launch();
		Tap("BackgroundsButton");
		Tap("LockButton#0");
		Assert.True(Shown(Layer.Gumball));

		Launch();
		Tap("DebugButton");
		Tap("BackgroundsButton");
		Tap("BackgroundToggle(Clone)#1");
		// GameObject.Find needs Backgrounds to be active, while its children are reached with
		// Transform.Find, so the hidden Background0 can still be checked.
		var backgrounds = GameObject.Find("Backgrounds").transform;
		Assert.True(backgrounds.Find("Background1").gameObject.activeSelf);
		Assert.False(backgrounds.Find("Background0").gameObject.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("CakeJump_selectedBackground"));
	}

	[Fact]
	public void J16_UnlocksRaiseBadgesThatSelectionClearsAndASyncDropsInvalidOnes()
	{
		Launch();
		BuyAndOpenGumball();
		int character = UnlockedCharacter;
		Until(() => Shown(Layer.Customizing), 2f, "the customizing screen");

		// Notifications are kept as JSON-style text in PlayerPrefs; type 1 with the character's
		// index is the entry for the new character.
		Assert.Contains("\"notificationType\":1,\"notificationId\":" + character, PlayerPrefs.GetString("CakeJump_Notifications"));
		Assert.True(GameObject.Find("CharacterTab" + character).transform.Find("Badge").gameObject.activeSelf);
		Assert.True(Gm.characterSelection.CharacterContainer.GetChild(character).Find("Notification").gameObject.activeSelf);
		Tap("CustomizingBackButton");
		Assert.True(GameObject.Find("CustomizeButton").transform.Find("Badge").gameObject.activeSelf);
		Tap("CustomizeButton");
		Tap("CharacterToggle(Clone)#" + character);
		Assert.False(GameObject.Find("CharacterTab" + character).transform.Find("Badge").gameObject.activeSelf);
		Assert.DoesNotContain("\"notificationId\":" + character, PlayerPrefs.GetString("CakeJump_Notifications"));
		// A cloth notification for character 0 is cleared by opening that character's tab, which
		// leaves the list empty.
		Gm.notificationsManager.AddNewClothOnCharacterNotification(0, 0);
		Tap("CharacterTab0");
		Assert.Empty(Gm.notificationsManager.GetWrapper().notificationsList);

		// Background 1 was never unlocked in this run, so the sync, given 0.5 s of frames, is
		// expected to drop its notification as invalid.
		Gm.notificationsManager.AddNewBackgroundNotification(1);
		Gm.OnlySyncUserData();
		Host.Run(0.5f);
		Assert.Empty(Gm.notificationsManager.GetWrapper().notificationsList);
	}

	[Fact]
	public void J17_ProgressIsKeptInTheNativeStateOnADeviceAndInPlayerPrefsInTheEditor()
	{
		string data = Path.Combine(Path.GetTempPath(), "cakejump-test-" + System.Guid.NewGuid().ToString("N"));
		Launch(data: data);
		BuyAndOpenGumball();
		int character = UnlockedCharacter;
		Host.Run(2f);
		Host.Quit();

		Launch(data: data);
		// The second device launch sees the first run's progress, and the session count is 2 for
		// the two launches.
		Assert.Equal(10, Gm.currentCoins);
		Assert.True(Gm.unlockedCharacters[character].unlocked);
		Assert.Equal(1, Gm.rewardsObtainedCounter);
		Assert.Equal(15, Gm.CurrentGumballCost);
		Assert.Equal(2, PlayerPrefs.GetInt("CakeJump_GameSessionsCounter"));

		// The editor keeps its progress in PlayerPrefs: the coins set by the debug button survive
		// a quit and relaunch as 9999.
		Launch(editor: true, data: data);
		Tap("DebugButton");
		Host.Quit();
		Launch(editor: true, data: data);
		Assert.Equal(9999, Gm.currentCoins);
		Directory.Delete(data, true);
	}

	[Fact]
	public void J18_RemoveAdsShowsItsPriceAndBillingGrantsOnlyWhatIsOwned()
	{
		Launch();
		Assert.True(Gm.removeAdsIAPButtonObj.activeSelf);
		Tap("RemoveAdsButton");
		Assert.Equal("$2.99", Gm.shopManager.priceText.text);
		Assert.True(Gm.buyRemoveIAPButton.GetComponent<Button>().interactable);

		Tap("BuyButton");
		Host.Run(0.5f);
		Assert.Contains("not paid, nothing granted", Output);
		Assert.True(Gm.removeAdsIAPButtonObj.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("CakeJump_IAP"));
		Assert.True(NativePlugin.BannerShown);

		// Once the store reports the item as owned, Restore grants it: both remove-ads buttons
		// hide, CakeJump_IAP becomes 1 and the banner is hidden.
		NativePlugin.MarkOwned(RemoveAdsSku);
		Tap("RestoreButton");
		Host.Run(0.5f);
		Assert.False(Gm.removeAdsIAPButtonObj.activeSelf);
		Assert.False(Gm.removeAdsIAPButtonObjGameOverScreen.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("CakeJump_IAP"));
		Assert.False(NativePlugin.BannerShown);
	}

	[Fact]
	public void J19_TheGamesNativeButtonsReachThePhone()
	{
		Launch();
		var news = GameObject.Find("NewsButton");
		Assert.Equal(2, news.GetComponentInChildren<RawImage>().texture.width);
		Tap("NewsButton");
		Tap("LeaderboardButton");
		Tap("FacebookButton");
		Tap("RateButton");
		Tap("SoundSettingsButton");
		// Turning music off on the native side takes effect within the 1.5 s run: AllowMusic turns
		// false and the BGM audio source is removed.
		NativePlugin.MusicEnabled = false;
		Host.Run(1.5f);

		foreach (var line in new[] { "news opened", "leaderboard YOUR_ANDROID_LEADERBOARD_ID shown", "Facebook page opened", "rate this app dialog shown", "settings menu closed" })
		{
			Assert.Contains("[native] " + line, Output);
		}
		Assert.False(SoundManager.Instance.AllowMusic);
		Assert.Null(SoundManager.Instance.transform.Find("Audio: BGMMain"));
		// On iPhone the leaderboard button uses the iOS leaderboard id instead of the Android one.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Tap("LeaderboardButton");
		Assert.Contains("[native] leaderboard YOUR_IOS_LEADERBOARD_ID shown", Output);
		NativePlugin.MusicEnabled = true;
		Host.Run(5.1f);
		Assert.NotNull(SoundManager.Instance.transform.Find("Audio: BGMMain"));

		GameObject.Find("NativeInterface").SendMessage("OnManualNewsReady", "/no/such/news.png");
		Assert.False(news.activeSelf, "no image: no news buttons");
	}

	[Fact]
	public void J20_TheSettingsSceneReachesTheNativeSideAndReturnsToAWorkingGame()
	{
		Launch();
		Tap("SettingsButton");
		Host.Step();
		Assert.Equal("Settings", Host.ActiveScene);
		Assert.Matches("^[0-9a-f]{40}$", GameObject.Find("UdidText").GetComponent<Text>().text);

		foreach (var button in new[] { "ShowRateThisApp", "ShowSettings", "PurchaseIap", "HideAdBanner", "ShowInterstitial", "ShowLeaderboard", "RestoreInAppPurchases", "ShowRewardedVideo" })
		{
			// Each settings button is tapped once, and the native replies print during the 4 s run
			// that follows.
			Tap(button + "Button");
		}
		Host.Run(4f);
		// The first round of taps used up the rewarded video, so a second show is skipped until
		// FetchRewardedVideo loads another.
		Tap("ShowRewardedVideoButton");
		Assert.Contains("Rewarded video is not loaded. Skipping", Output);
		Tap("FetchRewardedVideoButton");
		// ShowAdBanner undoes the earlier HideAdBanner, so after 1.5 s the banner is shown and a
		// video is loaded.
		Tap("ShowAdBannerButton");
		Host.Run(1.5f);
		Assert.True(NativePlugin.BannerShown);
		Assert.True(NativePlugin.RewardedVideoLoaded);
		foreach (var line in new[] { "rate this app dialog shown", "settings menu closed", "store: buy remove ads for $2.99 - not paid", "banner hidden", "interstitial closed", "leaderboard LEADERBOARD_ID shown", "store: nothing to restore", "rewarded video watched to the end" })
		{
			Assert.Contains("[native] " + line, Output);
		}
		var popups = GameObject.Find("Settings").GetComponentsInChildren<PopupController>();
		Assert.Contains(popups, p => p.GetComponentInChildren<Text>().text == "_OnSettingsMenuClosed");
		Tap("ClosePopupButton");
		Assert.Equal(popups.Length - 1, GameObject.Find("Settings").GetComponentsInChildren<PopupController>().Length);

		Tap("CloseSettingsButton");
		Assert.Equal("Game", Host.ActiveScene);
		Host.Run(1f);
		// Returning from Settings does not start a new session, so the counter stays at 1.
		Assert.Equal(1, PlayerPrefs.GetInt("CakeJump_GameSessionsCounter"));
		Tap("BackgroundsButton");
		Tap("BackgroundToggle(Clone)#0");
		Tap("BackgroundsBackButton");
		StartRound();
		// A round started after the trip to Settings must spawn a moving cake within 10 s, which
		// shows that the Game scene still works.
		Until(() => Spawner.movingCakesContainer.childCount == 1, 10f, "cakes in the game after the settings");
	}
}
