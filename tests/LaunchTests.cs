/*
 * Launch tests. The first reads the printed log to follow the splash's progress and checks which
 * scene the launch ends in. The other two start the game once as a device and once in the editor,
 * and check which save store, native calls, buttons and start values each start-up gives.
 */
using Native;
using Renrebex.Game;
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class LaunchTests : GameTest
{
	[Fact]
	public void J1_LaunchReportsTheSplashLoadsMainAndGameAndHidesTheSplash()
	{
		Launch();

		Assert.Contains("[native] splash progress 100%", Output);
		Assert.Contains("StartupController OnLoadingFinished", Output);
		Assert.Equal("Game", Host.ActiveScene);
		Assert.True(Main.NativeInterface, "Main creates the native interface, kept across the Game load");
		Assert.True(Gm.Timer >= 0.3f);
		// Between the first "100%" line and the hide line, the log must hold a progress value in
		// the 70s and a later "100%" line, so the bar reaches 100% more than once before the
		// splash hides.
		int startup = Output.IndexOf("[native] splash progress 100%"), hidden = Output.IndexOf("[native] splash hidden");
		Assert.Matches(@"splash progress 7\d%", Output.Substring(startup, hidden - startup));
		// The is-pattern only names the last index, so that both of its bounds can be checked in
		// one assert.
		Assert.True(Output.LastIndexOf("[native] splash progress 100%") is int last && last > startup && last < hidden);
	}

	[Fact]
	public void J2_DeviceStartUpUsesTheCloudStateTheNativeFlagsAndTheSdk()
	{
		// With tutorialShown false, Launch skips SetTutorialAsShowned, so the tutorial is still
		// pending, which is why clicks stay disabled below.
		Launch(tutorialShown: false);

		Assert.False(Gm.usePlayerPrefs);
		Assert.True(SoundManager.Instance.AllowMusic);
		Assert.NotNull(SoundManager.Instance.transform.Find("Audio: BGMMain"));
		Assert.Equal(1, PlayerPrefs.GetInt("CakeJump_GameSessionsCounter"));
		Assert.True(NativePlugin.BannerShown);
		Assert.True(Gm.leaderboardButtonObj.activeSelf, "age gate passed");
		Assert.True(Gm.removeAdsIAPButtonObj.activeSelf, "shown once the prices came");
		Assert.True(NativePlugin.RewardedVideoLoaded);
		Assert.True(ClickableArea.clickDisabled, "clicks wait for the tutorial");
		Assert.Equal(25, Gm.characterSelection.CharacterContainer.childCount);
		Assert.Equal(2, Object.FindObjectOfType<BackgroundSelection>(true).BackgroundContainer.childCount);
		Assert.Equal(10, Gm.CurrentGumballCost);
		Assert.Equal("10", Gm.gumballPriceText.text);
	}

	[Fact]
	public void J2_EditorStartUpUsesPlayerPrefsAndLeavesTheSdkAlone()
	{
		Launch(editor: true);

		Assert.True(Gm.usePlayerPrefs);
		Assert.Equal(20, Gm.currentCoins);
		Assert.False(Gm.leaderboardButtonObj.activeSelf);
		Assert.False(Gm.removeAdsIAPButtonObj.activeSelf);
		Assert.False(NativePlugin.BannerShown);
		Assert.True(Gm.unlockedCharacters[0].unlocked && Gm.unlockedCharacters[0].availableClothes[0].unlocked);
		Assert.False(Gm.unlockedCharacters[1].unlocked);
		Assert.True(Gm.characterSelection.CharacterContainer.GetChild(0).GetComponent<Toggle>().isOn);
	}
}
