/*
 * Checks game rules one at a time without playing a round: the gumball's weighted reward rolls,
 * the gumball price and click growth, how unlock flags are saved and restored, notification
 * badges, the in-app price callback and the spawner's difficulty and side sequence. Each test
 * starts from Launch. It calls the game's own methods or sends messages to its objects, then reads
 * the results from Gm, Spawner, PlayerPrefs or the UI texts.
 */
using System.Collections.Generic;
using System.Linq;
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class RuleTests : GameTest
{
	/// <summary>
	/// Pays for the given number of gumball rewards and collects each one from
	/// GetRewardContainer.tempReward after its payment.
	/// </summary>
	static List<Reward> Roll(int times)
	{
		var container = Object.FindObjectOfType<GetRewardContainer>(true);
		var rolled = new List<Reward>();
		for (int i = 0; i < times; i++)
		{
			// The balance is reset to 100 before every roll, well above the cost of 15 set by the
			// caller.
			Gm.currentCoins = 100;
			container.PayForReward();
			rolled.Add(GetRewardContainer.tempReward);
		}
		return rolled;
	}

	[Fact]
	public void RewardsAreRolledAmongWhatIsStillLockedWeightedByType()
	{
		Launch(editor: true);
		Gm.CurrentGumballCost = 15;
		var rolled = Roll(1000);

		// Characters are rolled only as Angela and clothes only for Tom, as the only ones still
		// locked.
		Assert.All(rolled.Where(r => r.rewardType == RewardType.Character), r => Assert.Equal(GameCharacter.Angela, r.characterId));
		Assert.All(rolled.Where(r => r.rewardType == RewardType.Clothes), r => Assert.Equal(GameCharacter.Tom, r.characterId));
		var count = rolled.GroupBy(r => r.rewardType).ToDictionary(g => g.Key, g => g.Count());
		// Over 1000 rolls the type counts must fall in the order power-up, clothes, background,
		// character, and the counts are printed if they do not.
		Assert.True(count[RewardType.PowerUp] > count[RewardType.Clothes] && count[RewardType.Clothes] > count[RewardType.Background]
			&& count[RewardType.Background] > count[RewardType.Character], string.Join(", ", count));

		Gm.UnlockEverything();
		// Once everything is unlocked, only power-ups remain to be rolled.
		Assert.All(Roll(50), r => Assert.Equal(RewardType.PowerUp, r.rewardType));
	}

	[Theory]
	[InlineData(0, 10, 18)]
	[InlineData(3, 25, 130)]
	[InlineData(4, 30, 250)]
	[InlineData(60, 250, 250)]
	public void GumballPriceAndClicksGrowWithTheRewardsUpToTheirCaps(int rewards, int cost, int clicks)
	{
		Launch(editor: true);
		Gm.rewardsObtainedCounter = rewards;
		Object.FindObjectOfType<Gumball>(true).UpdateGumballPrice();

		Assert.Equal(cost, Gm.CurrentGumballCost);
		Assert.Equal(clicks, Gm.CurrentGumballClicks);
		Assert.Equal(cost.ToString(), Gm.gumballPriceText.text);
		// The click count is also saved to PlayerPrefs.
		Assert.Equal(clicks, PlayerPrefs.GetInt("GumballClicks"));
	}

	[Fact]
	public void UnlocksTravelAsFlagStringsInPlayerPrefsAndInTheUserState()
	{
		Launch(editor: true);
		Gm.unlockedCharacters[0].availableClothes[2].unlocked = true;
		Gm.SaveClothesStatus(0);
		// Each cloth is saved as one flag followed by a comma. Tom's five clothes give
		// "1,0,1,0,0,", with cloth 2 set just before.
		Assert.Equal("1,0,1,0,0,", PlayerPrefs.GetString("CakeJump_Tom_Clothes"));
		Gm.unlockedCharacters[0].availableClothes[2].unlocked = false;
		// Reading back from PlayerPrefs restores the flag cleared on the line before.
		Gm.GetUnlockedClothesPerCharacter(0);
		Assert.True(Gm.unlockedCharacters[0].availableClothes[2].unlocked);
		// A character with no saved clothes gives null.
		Assert.Null(Gm.GetClothesStatusString(1));
		Gm.SetUnlockedBackgroundsFromString("0,1");
		Assert.Equal("0,1,", Gm.GetUnlockedBackgroundsString());

		Gm.unlockedCharacters[2].unlocked = true;
		Gm.rewardsObtainedCounter = 2;
		string json = GameUserData.CreateUserDataJson();
		Launch(editor: true);
		// The user state is taken from the first launch and applied after a fresh one, so unlocks
		// and the reward counter carry over through JSON alone.
		GameUserData.SetUserDataFromJson(json);
		Assert.True(Gm.unlockedCharacters[0].availableClothes[2].unlocked);
		Assert.False(Gm.unlockedCharacters[0].availableClothes[1].unlocked);
		Assert.True(Gm.unlockedCharacters[2].unlocked);
		Assert.True(Gm.unlockedBackgrounds[1].unlocked && !Gm.unlockedBackgrounds[0].unlocked);
		// Two rewards obtained give a price of 20, between the 10 for none and the 25 for three.
		Assert.Equal(20, Gm.CurrentGumballCost);
	}

	[Fact]
	public void BadgesShowOnlyOnTheButtonsTheirNotificationBelongsTo()
	{
		Launch();
		var popups = Object.FindObjectsOfType<NotificationPopup>(true);
		// The id defaults to -1 for buttons that hold no character id.
		NotificationPopup Popup(NotificationPopup.NotificationButtonType type, int id = -1) =>
			popups.First(p => p.notificationButtonType == type && p.notificationId == id);
		bool Shows(NotificationPopup.NotificationButtonType type, int id = -1) => Popup(type, id).ThereIsAnUnviewedNotification(type);

		Gm.notificationsManager.AddNewClothOnCharacterNotification(2, 3);
		Assert.True(Shows(NotificationPopup.NotificationButtonType.CustomizationButton));
		Assert.True(Shows(NotificationPopup.NotificationButtonType.CharacterAndClothesButton, 2));
		Assert.False(Shows(NotificationPopup.NotificationButtonType.CharacterAndClothesButton, 1));
		Assert.False(Shows(NotificationPopup.NotificationButtonType.BackgroundsButton));
		Assert.False(Shows(NotificationPopup.NotificationButtonType.ClothSelectionLeftArrow), "the arrows hold no character id");

		// The cloth notification is removed first, so the badges checked next come only from the
		// new background.
		Gm.notificationsManager.RemoveNotificationAndSave(NotificationsManager.NotificationType.NewCloth, 2);
		Gm.notificationsManager.AddNewBackgroundNotification(1);
		Assert.True(Shows(NotificationPopup.NotificationButtonType.BackgroundsButton));
		Assert.True(Shows(NotificationPopup.NotificationButtonType.BackgroundSelectionRightArrow));
		Assert.False(Shows(NotificationPopup.NotificationButtonType.CharacterAndClothesButton, 1));

		// Marking the list's first entry as viewed is enough to clear the customization badge.
		Gm.notificationsManager.GetWrapper().notificationsList[0].viewed = true;
		Assert.False(Shows(NotificationPopup.NotificationButtonType.CustomizationButton));
	}

	[Fact]
	public void AnIapPriceOfNullHidesTheOfferAndARealPriceShowsIt()
	{
		Launch();
		var native = GameObject.Find("NativeInterface");
		Tap("RemoveAdsButton");

		// The prices come as "sku:price" pairs separated by semicolons. A null price for the
		// remove-ads item hides its button, disables the buy button and closes the shop opened by
		// the tap.
		native.SendMessage("OnIapPricesRetrieved", "other.sku:$1.00;com.renrebex.talkingtomcakejump.removeads:null");
		Assert.False(Gm.removeAdsIAPButtonObj.activeSelf);
		Assert.False(Shown(Layer.Shop));
		Assert.False(Gm.buyRemoveIAPButton.GetComponent<Button>().interactable);

		native.SendMessage("OnIapPricesRetrieved", "com.renrebex.talkingtomcakejump.removeads:4,99 €");
		Assert.True(Gm.removeAdsIAPButtonObj.activeSelf);
		Assert.True(Gm.buyRemoveIAPButton.GetComponent<Button>().interactable);
		// The price text is shown exactly as received, with its decimal comma and currency sign.
		Assert.Equal("4,99 €", Gm.shopManager.priceText.text);
	}

	[Fact]
	public void TheSpawnerRaisesTheDifficultyAtItsThresholdAndFollowsItsSequence()
	{
		Launch(autoJump: true);
		StartRound();
		var cakes = new List<CakePiece>();
		var speeds = new List<float>();
		Until(() =>
		{
			var last = Spawner.lastSpawnedCakePieceObj?.GetComponent<CakePiece>();
			// A cake is recorded once, the first time it is the newest, and its speed with it.
			if (last && !cakes.Contains(last))
			{
				cakes.Add(last);
				speeds.Add(last.speed);
			}
			// The wait also ends on a hit, so a push fails the assertion below instead of timing
			// out.
			return cakes.Count == 15 || Player.pushed;
		}, 90f, "fifteen cakes");
		Assert.False(Player.pushed);

		Assert.Equal(2, Gm.currentDifficulty);
		Assert.All(speeds, v => Assert.InRange(v, 2.2f, Gm.gameData.GlobalMaxCakeSpeed));
		// Zip pairs each speed with the one before it. For speeds 2.3 then 3.1, the pair gives 3.1
		// − 2.3 = 0.8, within the allowed 1.
		Assert.All(speeds.Skip(1).Zip(speeds), p => Assert.True(p.First - p.Second <= 1f, "at most the spawn timer faster than the last"));
		var sides = cakes.Select(c => c.currentDirection == CakePiece.Direction.left ? "L" : "R");
		// The first ten cakes alternate sides, and the later ones follow the difficulty's own
		// sequence.
		Assert.Equal("LRLRLRLRLRRRLLL", string.Concat(sides));

		// Past the last entry's threshold the difficulty stays at the last entry.
		Spawner.spawnedCounter = 1000;
		// Setting the counter to 1000 jumps past every threshold, and three more spawns let the
		// difficulty be worked out again.
		Until(() => Spawner.spawnedCounter >= 1003, 20f, "three more cakes");
		Assert.Equal(Gm.gameData.difficultiesList.Count, Gm.currentDifficulty);
	}
}
