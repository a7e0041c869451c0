/*
 * Abstract base for scene behaviours that react to events from the native interface and apply
 * their results to the game's UI and state. In Awake it attaches its handlers to the application,
 * news, store and video events, and in OnDestroy it detaches the same handlers under the same
 * guard. Each handler first shows a popup naming the event, then mostly updates GameManager
 * fields, UI layers or stored preferences. It reads Main.NativeInterface, which Main creates in
 * its own Awake, so handlers attach only if that has already run.
 */
using System.Collections.Generic;
using Renrebex.Sdk;
using TMPro;
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Renrebex.Game
{
	public abstract class SceneController : MonoBehaviour
	{
		/// <summary>
		/// Parent canvas for the popups that ShowPopup creates.
		/// </summary>
		[SerializeField] private Canvas Canvas;
		public Capsule capsule;
		/// <summary>
		/// Optional popup prefab; if it is left unassigned, ShowPopup does nothing.
		/// </summary>
		[SerializeField] private GameObject PopupPrefab;

		protected virtual void Awake()
		{
			// Nothing is attached in the editor or while the interface does not exist yet, for
			// example if this Awake runs before Main's.
			if (Application.isEditor || !Main.NativeInterface)
				return;

			Main.NativeInterface.Application.OnConfigurationStateChanged += OnConfigurationStateChanged;
			Main.NativeInterface.Application.OnUserStateSynced += OnUserStateSynced;
			Main.NativeInterface.Application.OnIapPricesRetrieved += OnIapPricesRetrieved;
			Main.NativeInterface.Application.OnSettingsMenuClosed += OnSettingsMenuClosed;
			Main.NativeInterface.News.OnManualNewsReady += OnManualNewsReady;
			Main.NativeInterface.Store.OnHideRemoveAdsInAppPurchaseButton += OnHideRemoveAdsInAppPurchaseButton;
			Main.NativeInterface.Video.OnFullpageAdvertClosed += OnFullpageAdvertClosed;
			Main.NativeInterface.Video.OnRewardedVideoStateChanged += OnRewardedVideoStateChanged;
		}

		protected virtual void OnDestroy()
		{
			// Uses the same guard as Awake so that only handlers that could have been attached are
			// detached.
			if (Application.isEditor || !Main.NativeInterface)
				return;

		    Main.NativeInterface.Application.OnConfigurationStateChanged -= OnConfigurationStateChanged;
			Main.NativeInterface.Application.OnUserStateSynced -= OnUserStateSynced;
			Main.NativeInterface.Application.OnIapPricesRetrieved -= OnIapPricesRetrieved;
			Main.NativeInterface.Application.OnSettingsMenuClosed -= OnSettingsMenuClosed;
			Main.NativeInterface.News.OnManualNewsReady -= OnManualNewsReady;
			Main.NativeInterface.Store.OnHideRemoveAdsInAppPurchaseButton -= OnHideRemoveAdsInAppPurchaseButton;
			Main.NativeInterface.Video.OnFullpageAdvertClosed -= OnFullpageAdvertClosed;
			Main.NativeInterface.Video.OnRewardedVideoStateChanged -= OnRewardedVideoStateChanged;
		}

		public void ShowPopup(string content)
		{
			if (!PopupPrefab)
				return;

			var popup = Instantiate(PopupPrefab);
			// Passing false keeps the prefab's local layout relative to the canvas instead of its
			// world position.
			popup.transform.SetParent(Canvas.transform, false);
			popup.GetComponent<PopupController>().Init(content);
		}
		
		protected virtual void OnConfigurationStateChanged(bool configurationIsAvailable)
		{
			ShowPopup("OnConfigurationStateChanged");
			DebugPrint.Print(">>> OnConfigurationStateChanged ");
			GameManager.instance.UpdateUserDataUIText();
		}

		protected virtual void OnUserStateSynced(string userStateWithoutCommonParams)
		{
			ShowPopup("OnUserStateSynced");
			DebugPrint.Print(">>> OnUserStateSynced " + userStateWithoutCommonParams);

			// On iPhone the event argument is ignored and the stored user state is read instead.
			if (Application.platform.Equals(RuntimePlatform.IPhonePlayer))
			{
				GameUserData.SetUserDataFromJson(GameUserData.ReadUserState());
			}
			else
			{
				GameUserData.SetUserDataFromJson(userStateWithoutCommonParams);
			}

			GameManager.instance.notificationsManager.RemoveAllInvalidNotifications();
			GameManager.instance.UpdateUserDataUIText();

			// The tutorial counts as shown if the stored flag is 1 or a high score exists. For
			// example, a stored 0 with a high score of 5 gives true, and 1 is then written back.
			GameManager.instance.tutorialShowned = PlayerPrefs.GetInt(Application.productName + "_TutorialShowned",
			                                                          0) == 1 || GameManager.instance.highScore > 0;
			PlayerPrefs.SetInt(Application.productName + "_TutorialShowned", GameManager.instance.tutorialShowned ? 1 : 0);

			if (GameManager.instance.tutorialShowned)
			{
				GameManager.instance.SetTutorialAsShowned();
			}
		}

		protected virtual void OnIapPricesRetrieved(string iapPrices)
		{
			ShowPopup("OnIapPricesRetrieved");
			DebugPrint.Print(">>> OnIapPricesRetrieved " + iapPrices);

			// Example: 'OnIapPricesRetrieved sku1:$0.99;sku2:$4.89;sku3:$5.99;sku4:$9.99'
			var skuPricePairs = iapPrices.Split(';');
			var skuPriceDict = new Dictionary<string, string>();

			for (int i = 0; i < skuPricePairs.Length; i++)
			{
				var skuPrice = skuPricePairs[i].Split(':');
				skuPriceDict.Add(skuPrice[0], skuPrice[1]);

				// Only the remove-ads SKU changes the UI; other pairs are just collected.
				if (skuPrice[0].Equals("com.renrebex.talkingtomcakejump.removeads"))
				{
					// A price counts only if it is non-empty and not the literal text "null". The
					// remove-ads buttons then follow showRemoveAdsIAPButton.
					if (skuPrice[1] != null && skuPrice[1].Length > 0 && !skuPrice[1].Equals("null"))
					{
						GameManager.instance.iapPrice = skuPrice[1];
						GameManager.instance.removeAdsIAPButtonObj.SetActive(GameManager.instance.showRemoveAdsIAPButton);
						GameManager.instance.removeAdsIAPButtonObjGameOverScreen.SetActive(GameManager.instance.showRemoveAdsIAPButton);
						
						GameManager.instance.buyRemoveIAPButton.GetComponent<Button>().interactable = GameManager.instance.showRemoveAdsIAPButton;
					}
					else
					{
						// Without a usable price, both remove-ads buttons and the shop layer are
						// hidden. The buy button is disabled only if it would otherwise be shown.
						GameManager.instance.removeAdsIAPButtonObj.SetActive(false);
						GameManager.instance.removeAdsIAPButtonObjGameOverScreen.SetActive(false);
						UIManager.Instance.Switch(Layer.Shop, UIAction.Hide);
						
						if (GameManager.instance.showRemoveAdsIAPButton)
						{
							GameManager.instance.buyRemoveIAPButton.GetComponent<Button>().interactable = false;
						}
					}
				}
			}

			// Runs after every pair has been processed, whether or not the remove-ads SKU was
			// found.
			GameManager.instance.shopManager.UpdateIapPrices();
		}

		protected virtual void OnManualNewsReady(string imagePath)
		{
			ShowPopup("_OnManualNewsReady, imagePath=" + imagePath);
		}

		protected virtual void OnHideRemoveAdsInAppPurchaseButton()
		{
			ShowPopup("OnHideRemoveAdsInAppPurchaseButton");
			DebugPrint.Print(">>> Hide Remove Ads IAP Button");

			GameManager.instance.showRemoveAdsIAPButton = false;
			// Stores 1 under the product-name key ending in "_IAP", so the hidden state is kept in
			// preferences.
			PlayerPrefs.SetInt(Application.productName + "_IAP", 1);
			GameManager.instance.removeAdsIAPButtonObj.SetActive(false);
			GameManager.instance.removeAdsIAPButtonObjGameOverScreen.SetActive(false);
			GameManager.instance.HideAdBanner();
		}

		protected virtual void OnRewardedVideoStateChanged(bool isReadyToShow)
		{
			ShowPopup("_OnRewardedVideoStateChanged, isReadyToShow=" + isReadyToShow);
		}

		protected virtual void OnFullpageAdvertClosed(bool isRewardedVideo, bool shouldGiveReward)
		{
			ShowPopup("_OnFullpageAdvertClosed, isRewardedVideo=" + isRewardedVideo + ", shouldGiveReward=" +
			          shouldGiveReward);
			DebugPrint.Print(">>> OnFullpageAdvertClosed");

			// For a rewarded video with a reward, the first set flag of secondChance, doubleCoins
			// and gumballClicker picks the reward. Second chance and double coins return early,
			// while the gumball branch falls through to the next fetch. A rewarded video without a
			// reward returns after game over, and a non-rewarded advert can trigger the rate
			// prompt.
			if (isRewardedVideo)
			{
				if (shouldGiveReward)
				{
					if (GameManager.instance.secondChance)
					{
						DebugPrint.Print(">>> Second Chance");
						Main.NativeInterface.Application.AddEvent("complete", "video-offers", null, "continue-jump");
						// The game reset runs later through the timer, but both offer flags are
						// cleared at once so the reward cannot be granted twice.
						Timer.Instance.Add(1, () =>
						{
							GameManager.instance.ResetGame(true);
						});
						GameManager.instance.secondChance = false;
						GameManager.instance.doubleCoins = false;
						return;
					}
					else if (GameManager.instance.doubleCoins)
					{
						DebugPrint.Print(">>> Double coins");
						Main.NativeInterface.Application.AddEvent("complete", "video-offers", null, "double-coins");
						GameManager.instance.DoubleLastRoundCoins();

						GameManager.instance.doubleCoins = false;

						DebugPrint.Print(">>> OnFullpageAdvertClosed after double coins");

						// Shows twice the round's coins, for example 15 coins per round displays
						// "30".
						GameManager.instance.doubleCoinsRewardText.text =
							(GameManager.instance.currentCoinsPerRound * 2).ToString();
						UIManager.Instance.Switch(Layer.DoubleCoinReward, UIAction.Show, -1);
						return;
					}
					else if (GameManager.instance.gumballClicker)
					{
						DebugPrint.Print(">>> Gumball Clicker Skip");
						Main.NativeInterface.Application.AddEvent("complete", "video-offers", null, "open-gumball");
						// Setting the clicks to the required count lets OpenCapsule open the
						// capsule without further taps.
						capsule.currentClicks = capsule.neededClicks;
						capsule.OpenCapsule();
						UIManager.Instance.Switch(Layer.GameOver, UIAction.Hide);
						UIManager.Instance.Switch(Layer.Main, UIAction.Show);

						Events.Instance.GameplayStatus = GameplayStatus.Menu;

						GameManager.instance.gumballClicker = false;
					}
				}
				else if (!shouldGiveReward)
				{
					DebugPrint.Print(">>> Rewarded video closed with no reward");
					// Plays the hit animation only if a tagged player with an Animator exists.
					var player = GameObject.FindGameObjectWithTag("Player");
					if (player)
					{
						var animator = player.GetComponent<Animator>();
						if (animator)
						{
							animator.SetTrigger("Hit");
						}
					}

					if (!GameManager.instance.gumballClicker)
					{
						GameManager.instance.GameOver(false);
					}
					else
					{
						GameManager.instance.gumballClicker = false;
					}

					return;
				}

				// Reached after the gumball branch or when no reward flag was set.
				if (Application.platform.Equals(RuntimePlatform.IPhonePlayer))
				{
					GameManager.instance.doubleCoins = false;
				}

				// Checks the interface again before requesting the next rewarded video.
				if (Main.NativeInterface)
					Main.NativeInterface.Video.FetchRewardedVideo();
			}
			else
			{
				// The prompt appears when the counter is a multiple of 10, including 0: with 10 or
				// 20 it shows, with 11 it does not.
				if (GameManager.instance.currentGameOverCounter % 10 == 0)
				{
					GameManager.instance.ShowRateThisApp();
				}
			}
		}

		protected virtual void OnSettingsMenuClosed()
		{
			ShowPopup("_OnSettingsMenuClosed");
			DebugPrint.Print(">>> OnSettingsMenuClosed");

			// Applies the music and sound settings again after the native settings menu closes.
			GameManager.instance.UpdateMusicAndSfxStatus();
		}
	}
}
