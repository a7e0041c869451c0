using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Renrebex.Game;
using Spine.Unity;
using TinyRoar.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
	#region Game data

	static Clothes NewClothes(int id, string skin)
	{
		var c = (Clothes)RuntimeHelpers.GetUninitializedObject(typeof(Clothes));
		c.clothesId = id;
		c.clothesName = skin;
		c.clothesSprite = Box(1, 1, skin);
		return c;
	}

	/// <summary>5 characters x 5 clothes; clothes 0 is the default skin.</summary>
	static List<Character> Characters() => CharacterNames.Select(n =>
		new Character(n, false, Enumerable.Range(0, 5).Select(k => NewClothes(k, k == 0 ? "default" : n + "Outfit" + k)).ToList())).ToList();

	/// <summary>Characters 1-4, clothes 1-4 of each character, background 1, then the power-ups at 25-27.</summary>
	static List<Reward> Rewards()
	{
		var list = new List<Reward>();
		for (int c = 1; c < 5; c++) list.Add(new Reward { rewardType = RewardType.Character, characterId = (GameCharacter)c });
		for (int c = 0; c < 5; c++)
		{
			for (int k = 1; k < 5; k++) list.Add(new Reward { rewardType = RewardType.Clothes, characterId = (GameCharacter)c, clothesId = k });
		}
		list.Add(new Reward { rewardType = RewardType.Background, backgroundId = 1, rewardIcon = Box(1, 1, "Background1") });
		for (int p = 0; p < 3; p++) list.Add(new Reward { rewardType = RewardType.PowerUp, powerUpId = p, rewardIcon = Box(1, 1, "PowerUp" + p) });
		return list;
	}

	#endregion

	static GameObject Badge(GameObject button, NotificationPopup.NotificationButtonType type, int id = -1)
	{
		var popup = button.Add<NotificationPopup>();
		popup.notificationButtonType = type;
		popup.notificationId = id;
		popup.popupObj = Ui("Badge", button.transform, false);
		return popup.popupObj;
	}

	static Image Heart(GameObject layer)
	{
		var heart = Ui("Heart", layer.transform).Add<Image>();
		var c = new RuntimeAnimatorController("Heart");
		c.State("Countdown", 5f).Curve("Heart", typeof(Image), "fillAmount", AnimationCurve.Linear(0, 1, 5, 0));
		Animate(layer, c);
		return heart;
	}

	static void BuildMenus(GameManager gm, Transform canvas, GameController controller, PlayerJump player, SkeletonData[] skeletons, BackgroundSelector selector)
	{
		gm.unlockedCharacters = Characters();
		gm.characterSkeletonDataAssets = skeletons;
		gm.unlockedBackgrounds = Many(2, i => new Background { backgroundImage = Box(1, 1, "Background" + i) }).ToList();
		gm.availableRewards = Rewards();
		gm.editorMusicEnabled = true;
		gm.editorSoundEnabled = true;
		var notifications = gm.notificationsManager;

		#region Main

		var main = Layer(global::Layer.Main, canvas, true);
		main.Add<MainView>();
		main.Add<ForceMenuGameplayStatus>();
		main.Add<ResetPlayerPos>();
		var menuCharacter = Ui("MenuCharacter", main.transform);
		var environment = menuCharacter.Add<SkeletonAnimator>();
		environment.skeletonDataAsset = skeletons[0].skeletonDataAsset;
		menuCharacter.Add<MeshRenderer>();
		Button("Play", main.transform).gameObject.Add<PlayButton>();
		notifications.customizationButtonNotification = Badge(Button("CustomizeButton", main.transform, Switch(global::Layer.Main, UIAction.Hide), Switch(global::Layer.Customizing, UIAction.Show)).gameObject, NotificationPopup.NotificationButtonType.CustomizationButton);
		notifications.backgroundsButtonNotification = Badge(Button("BackgroundsButton", main.transform, Switch(global::Layer.Main, UIAction.Hide), Switch(global::Layer.BackgroundSelection, UIAction.Show)).gameObject, NotificationPopup.NotificationButtonType.BackgroundsButton);
		var gumballButton = Button("GumballButton", main.transform, Switch(global::Layer.Main, UIAction.Hide), Switch(global::Layer.Gumball, UIAction.Show));
		Set(gm, "gumballNotifier", new List<GameObject> { Ui("Notifier", gumballButton.transform, false) });
		gm.leaderboardButtonObj = Button("LeaderboardButton", main.transform, Call(gm, "ShowLeaderboard")).gameObject;
		Button("SettingsButton", main.transform, Call(controller, "OpenSettings"));
		Button("SoundSettingsButton", main.transform, Call(gm, "ShowSettings"));
		Button("FacebookButton", main.transform, Call(gm, "ShowFacebookPage"));
		Button("RateButton", main.transform, Call(gm, "ShowRateThisApp"));
		gm.removeAdsIAPButtonObj = Button("RemoveAdsButton", main.transform, Switch(global::Layer.Shop, UIAction.Show)).gameObject;
		var debug = Button("DebugButton", main.transform, Call(gm, "UnlockEverything")).gameObject;
		debug.Add<DisableIfRelease>();
		debug.Add<DebugView>();
		var news = Button("NewsButton", main.transform, Call(controller, "OpenNews")).gameObject;
		news.SetActive(false);
		controller.newsButtonObject = new[] { news };
		controller.NewsImages = new List<RawImage> { Ui("NewsImage", news.transform).Add<RawImage>() };
		gm.highScoreText = Ui("HighScoreText", main.transform).Add<TextMeshProUGUI>();

		#endregion

		#region Ingame

		var ingame = Layer(global::Layer.Ingame, canvas, false);
		ingame.Add<IngameView>();
		var countdown = new RuntimeAnimatorController("Ingame");
		countdown.State("Countdown", 1f).Event(1f, "OnCountdownOver").Then("Playing");
		countdown.State("CountdownAfterPause", 1f).Event(1f, "OnCountdownOverAfterPause").Then("Playing");
		countdown.State("Playing", 1f, true);
		Set(gm, "ingameAnimator", Animate(ingame, countdown));
		ingame.Add<CountdownOver>();
		var container = Ui("Container", ingame.transform);
		Label("Tutorial", container.transform, "Tap to jump!").gameObject.SetActive(false);
		var topBar = Ui("TopBarBackground", container.transform);
		topBar.transform.localPosition = new Vector3(0, 900, 0);
		var counter = Ui("CoinCounter", topBar.transform);
		var cc = new RuntimeAnimatorController("CoinCounter");
		cc.State("Idle", 1f, true);
		cc.State("Bump", 0.2f).Then("Idle");
		cc.OnTrigger("CoinCounter", "Bump");
		Animate(counter, cc);
		Set(player.transform.Find("Coin").GetComponent<DisableCoin>(), "targetTransform", Ui("CoinIcon", counter.transform).transform);
		gm.coinsText = Label("CoinsText", counter.transform, "0");
		gm.scoreText = Ui("ScoreText", topBar.transform).Add<TextMeshProUGUI>();
		gm.coinsPerRoundText = Label("CoinsPerRoundText", topBar.transform, "0");
		gm.PauseButton = Button("PauseButton", container.transform, Call(gm, "PauseGame"), Switch(global::Layer.Pause, UIAction.Show));
		gm.bonusButtons = Many(3, i =>
		{
			var b = Button(new[] { "RocketButton", "HelmetButton", "DoubleCoinsButton" }[i], container.transform, Call(gm, "UsePowerUp", i));
			b.onClick.AddPersistentListener(b.gameObject.Add<DisableGameObject>(), "DisableThisGameObject");
			Label("Text", b.transform, "0");
			return b;
		});
		var area = Ui("ClickableArea", ingame.transform).Add<ClickableArea>();
		area.player = player.gameObject;
		area.playerJump = player;

		#endregion

		#region Round end

		var gameOver = Layer(global::Layer.GameOver, canvas, false);
		var panel = Ui("Panel", gameOver.transform);
		Animate(panel, Clips("GameOver", ("FadeIn", 0.3f), ("FadeInNewHighscore", 0.5f)));
		var replay = Button("ReplayButton", panel.transform);
		replay.onClick.AddPersistentListener(replay.gameObject.Add<SceneRestart>(), "RestartScene");
		Button("HomeButton", panel.transform, Switch(global::Layer.GameOver, UIAction.Hide), Switch(global::Layer.Main, UIAction.Show));
		gm.leaderboardButtonObjGameOverScreen = Button("GameOverLeaderboardButton", panel.transform, Call(gm, "ShowLeaderboard")).gameObject;
		gm.removeAdsIAPButtonObjGameOverScreen = Button("GameOverRemoveAdsButton", panel.transform, Switch(global::Layer.Shop, UIAction.Show)).gameObject;

		var pause = Layer(global::Layer.Pause, canvas, false);
		pause.Add<PauseGameToggle>();
		var hidePause = pause.Add<DisableGameObject>();
		Button("ResumeButton", pause.transform, Call(gm, "UnPauseGame"), Call(hidePause, "DisableThisGameObject"));
		Button("RestartButton", pause.transform, Switch(global::Layer.Ingame, UIAction.Hide), Call(gm.mainCamera.GetComponent<CameraFollowPlayer>(), "RestartScene"));

		var second = Layer(global::Layer.SecondChance, canvas, false);
		second.Add<SecondChanceLayer>().hearthImage = Heart(second);
		Button("SecondChanceVideoButton", second.transform, Call(gm, "set_secondChance", true), Call(gm, "SetSecondChanceAvailability", false), Call(gm, "ShowRewardedVideo"));

		var doubleCoins = Layer(global::Layer.DoubleCoins, canvas, false);
		var dcl = doubleCoins.Add<DoubleCoinsLayer>();
		dcl.hearthImage = Heart(doubleCoins);
		Set(dcl, "coinsText", Label("RoundCoinsText", doubleCoins.transform));
		Button("DoubleCoinsVideoButton", doubleCoins.transform, Call(gm, "set_doubleCoins", true), Call(gm, "ShowRewardedVideo"));

		var reward = Layer(global::Layer.DoubleCoinReward, canvas, false);
		gm.doubleCoinsRewardText = Ui("RewardText", reward.transform).Add<TextMeshProUGUI>();
		Button("CollectButton", reward.transform, Call(gm, "GameOver", true));

		#endregion

		BuildGumball(gm, canvas, controller, skeletons);

		#region Customizing and backgrounds

		var customizing = Layer(global::Layer.Customizing, canvas, false);
		Animate(customizing, Clips("Customizing", ("Idle", 1f), ("FadeIn", 0.3f), ("FadeOut", 0.16f)));
		var selection = customizing.Add<CharacterSelection>();
		gm.characterSelection = selection;
		selection.CharacterContainer = Ui("CharacterContainer", customizing.transform).transform;
		selection.CharacterContainer.gameObject.Add<ToggleGroup>();
		selection.gameCharacter = player.GetComponent<SkeletonAnimator>();
		selection.environmentCharacter = environment;
		selection.CharacterTogglePrefab = TogglePrefab("CharacterToggle", true);
		Button("CustomizingBackButton", customizing.transform, Switch(global::Layer.Customizing, UIAction.Hide), Switch(global::Layer.Main, UIAction.Show));
		notifications.clothSelectionLeftArrowButtonNotification = Badge(Button("ClothLeftArrow", customizing.transform).gameObject, NotificationPopup.NotificationButtonType.ClothSelectionLeftArrow);
		notifications.clothSelectionRightArrowButtonNotification = Badge(Button("ClothRightArrow", customizing.transform).gameObject, NotificationPopup.NotificationButtonType.ClothSelectionRightArrow);
		notifications.characterSelectionButtonNotification = Many(5, i =>
			Badge(Button("CharacterTab" + i, customizing.transform, Call(selection, "ShowCharacterSelected", i)).gameObject, NotificationPopup.NotificationButtonType.CharacterAndClothesButton, i));

		var backgrounds = Layer(global::Layer.BackgroundSelection, canvas, false);
		Animate(backgrounds, Clips("Backgrounds", ("Idle", 1f), ("FadeIn", 0.3f), ("FadeOutToMain", 0.16f)));
		var bgSelection = backgrounds.Add<BackgroundSelection>();
		bgSelection.backgroundSelector = selector;
		bgSelection.BackgroundContainer = Ui("BackgroundContainer", backgrounds.transform).transform;
		bgSelection.BackgroundContainer.gameObject.Add<ToggleGroup>();
		bgSelection.BackgroundButtonPrefab = TogglePrefab("BackgroundToggle", false);
		Button("BackgroundsBackButton", backgrounds.transform, Switch(global::Layer.BackgroundSelection, UIAction.Hide), Switch(global::Layer.Main, UIAction.Show));
		notifications.backgroundSelectionLeftArrowButtonNotification = Badge(Button("BackgroundLeftArrow", backgrounds.transform).gameObject, NotificationPopup.NotificationButtonType.BackgroundSelectionLeftArrow);
		notifications.backgroundSelectionRightArrowButtonNotification = Badge(Button("BackgroundRightArrow", backgrounds.transform).gameObject, NotificationPopup.NotificationButtonType.BackgroundSelectionRightArrow);

		#endregion

		#region Offers

		var noMoney = Layer(global::Layer.NoMoney, canvas, false);
		Label("NoMoneyText", noMoney.transform, "Not enough coins");
		Button("NoMoneyCloseButton", noMoney.transform, Switch(global::Layer.NoMoney, UIAction.Hide));

		var shop = Layer(global::Layer.Shop, canvas, false);
		gm.shopManager = shop.Add<ShopManager>();
		var buy = Button("BuyButton", shop.transform, Call(gm, "PurchaseIap"));
		gm.buyRemoveIAPButton = buy.gameObject;
		gm.shopManager.priceText = Label("PriceText", buy.transform, "BUY");
		Button("RestoreButton", shop.transform, Call(gm, "RestoreInAppPurchases"));
		Button("ShopCloseButton", shop.transform, Switch(global::Layer.Shop, UIAction.Hide));

		#endregion
	}

	/// <summary>The toggle prefabs of the customizing and background screens.</summary>
	static GameObject TogglePrefab(string name, bool character)
	{
		var go = Host.CreatePrefab(name, typeof(RectTransform));
		var image = Ui("Image", go.transform).Add<Image>();
		var selected = Ui("Selected", go.transform, false);
		var locked = Ui("Locked", go.transform);
		Button("LockButton", locked.transform);
		Component toggle = character ? go.Add<CharacterToggle>() : go.Add<BackgroundToggle>();
		Set(toggle, "backgroundImage", image);
		Set(toggle, "selectedGameObject", selected);
		Set(toggle, "lockedGameObject", locked);
		if (character)
		{
			Set(toggle, "skeletonGraphic", Ui("Skeleton", go.transform).Add<SkeletonGraphic>());
			Set(toggle, "notificationGameObject", Ui("Notification", go.transform, false));
			Set(toggle, "animation", "happy");
		}
		else
		{
			Set(toggle, "notifications", Ui("Notifications", go.transform, false));
		}
		go.Add<Toggle>();
		return go;
	}

	static void BuildGumball(GameManager gm, Transform canvas, GameController controller, SkeletonData[] skeletons)
	{
		var layer = Layer(global::Layer.Gumball, canvas, false);
		// The capsule is hidden until a paid gumball's Buy clip brings it in.
		var clips = Clips("Gumball", ("Idle", 1f), ("FadeIn", 0.3f), ("FadeOut", 0.16f), ("Buy", 0.5f));
		clips.states["Buy"].Curve("Machine/Capsule", typeof(GameObject), "active", AnimationCurve.Constant(0, 0.5f, 1));
		Animate(layer, clips);
		var machine = Ui("Machine", layer.transform);
		var hand = Ui("TutorialHand", machine.transform, false);
		var one = Ui("GumballOne", machine.transform).Add<Image>();
		var two = Ui("GumballTwo", machine.transform).Add<Image>();

		var capsuleObj = Ui("Capsule", machine.transform, false);
		capsuleObj.Add<Image>();
		var button = capsuleObj.Add<Button>();
		var gumball = capsuleObj.Add<Gumball>();
		gumball.tutorialHand = hand;
		button.onClick.AddPersistentListener(gumball, "HideTutorialHand");

		var container = Ui("RewardContainer", capsuleObj.transform, false);
		var rewardContainer = container.Add<GetRewardContainer>();
		rewardContainer.rewardIcon = Ui("RewardIcon", container.transform).Add<Image>();
		rewardContainer.skeletonGraphic = Ui("RewardSkeleton", container.transform).Add<SkeletonGraphic>();
		rewardContainer.skeletonGraphic.skeletonDataAsset = skeletons[0].skeletonDataAsset;
		rewardContainer.GumBallOneImage = one;
		rewardContainer.GumBallTwoImage = two;
		rewardContainer.CharacterColor = new Color(1f, 0.4f, 0.7f);
		rewardContainer.BackgroundColor = new Color(0.3f, 0.6f, 1f);
		rewardContainer.PowerUpColor = new Color(1f, 0.8f, 0.2f);
		rewardContainer.Tutorial = hand;

		// The capsule cracks in quarters; the open clip shows the reward container and calls Gumball.
		var c = new RuntimeAnimatorController("Capsule");
		var stages = new List<string> { "CapsuleStage0", "CapsuleStage1", "CapsuleStage2", "CapsuleStage3", "CapsuleOpen" };
		foreach (var stage in stages.Take(4)) c.State(stage, 0.2f).Curve("RewardContainer", typeof(GameObject), "active", AnimationCurve.Constant(0, 1, 0));
		c.State("CapsuleTap", 0.1f);
		c.State("CapsuleOpen", 1f).Curve("RewardContainer", typeof(GameObject), "active", Step(0.3f, 0, 1))
			.Event(0.5f, "UpdateGumballPrice").Event(1f, "GoToCharacterScreen");
		var capsule = capsuleObj.Add<Capsule>();
		capsule.gumball = gumball;
		Set(capsule, "animator", Animate(capsuleObj, c));
		Set(capsule, "counterText", Label("CounterText", machine.transform));
		Set(capsule, "animations", stages);
		controller.capsule = capsule;

		gumball.showAdsButton = Button("AdButton", machine.transform, Call(gm, "set_gumballClicker", true), Call(gm, "ShowRewardedVideo")).gameObject;
		gumball.showAdsButton.SetActive(false);
		var pay = Button("PayButton", layer.transform, Call(rewardContainer, "PayForReward"));
		gm.gumballPriceText = Label("PriceText", pay.transform);
		Button("GumballBackButton", layer.transform, Switch(global::Layer.Gumball, UIAction.Hide), Switch(global::Layer.Main, UIAction.Show));
	}

	#region Settings

	static void BuildSettings()
	{
		var root = Ui("Settings", null);
		var canvas = root.Add<Canvas>();
		var settings = root.Add<SettingsController>();
		Set(settings, "Canvas", canvas);
		Set(settings, "UdidText", Label("UdidText", root.transform));

		var popup = Host.CreatePrefab("Popup", typeof(RectTransform));
		var popupController = popup.Add<PopupController>();
		Set(popupController, "Content", Label("Content", popup.transform));
		Button("ClosePopupButton", popup.transform, Call(popupController, "ClosePopup"));
		Set(settings, "PopupPrefab", popup);

		foreach (var method in new[] { "CloseSettings", "ShowRateThisApp", "ShowSettings", "PurchaseIap", "ShowAdBanner", "HideAdBanner", "ShowInterstitial", "FetchRewardedVideo", "ShowRewardedVideo", "ShowLeaderboard", "RestoreInAppPurchases" })
		{
			Button(method + "Button", root.transform, Call(settings, method));
		}
	}

	#endregion
}
