/*
 * Settings scene controller whose public methods each log a trace line and forward a request to
 * the native interface reached through Main, covering rating, system settings, purchases, banners,
 * interstitials, rewarded video and leaderboards. On start it writes the device identifier hash
 * into a text field. Closing loads the Game scene in single mode, which replaces this one.
 */
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Renrebex.Game
{
    public class SettingsController : SceneController
    {
        const string Tag = "SettingsController";

        [SerializeField] Text UdidText;


        /// <summary>
        /// Runs once before the first frame, so UdidText has to be assigned in the inspector before
        /// the scene starts.
        /// </summary>
        void Start()
        {
            UdidText.text = GetUdidHash();
        }


        public void CloseSettings()
        {
            // Single-mode loading unloads the currently open scenes, so this controller is
            // destroyed along with the Settings scene.
            SceneManager.LoadScene("Game");
        }

        public void ShowRateThisApp()
        {
            DebugPrint.Print("SettingsController ShowRateThisApp");
            Main.NativeInterface.Application.ShowRateThisAppIfPossible();
        }

        public void ShowSettings()
        {
            DebugPrint.Print("SettingsController ShowSettings");
            Main.NativeInterface.Application.ShowSettings();
        }


        public void PurchaseIap()
        {
            DebugPrint.Print("SettingsController PurchaseIap");
            Main.NativeInterface.Store.BuyRemoveAdsInAppPurchase();
        }


        public void ShowAdBanner()
        {
            DebugPrint.Print("SettingsController ShowAdBanner");
            Main.NativeInterface.Banner.Show();
        }

        public void HideAdBanner()
        {
            DebugPrint.Print("SettingsController HideAdBanner");
            Main.NativeInterface.Banner.Hide();
        }

        public void ShowInterstitial()
        {
            DebugPrint.Print("SettingsController ShowInterstitial");
            Main.NativeInterface.Video.ShowInterstitial();
        }

        public void FetchRewardedVideo()
        {
            DebugPrint.Print("SettingsController FetchRewardedVideo");
            Main.NativeInterface.Video.FetchRewardedVideo();
        }

        public void ShowRewardedVideo()
        {
            DebugPrint.Print("SettingsController ShowRewardedVideo");

            // Showing is attempted only when the native side reports a loaded video; otherwise the
            // call logs a skip and has no other effect.
            if (!Main.NativeInterface.Video.IsRewardedVideoLoaded())
            {
                DebugPrint.Print("SettingsController Rewarded video is not loaded. Skipping...");
                return;
            }

            Main.NativeInterface.Video.ShowRewardedVideo();
        }


        public void ShowLeaderboard()
        {
            DebugPrint.Print("SettingsController ShowLeaderboard");
            Main.NativeInterface.Application.ShowLeaderboard("LEADERBOARD_ID");
        }


        public void RestoreInAppPurchases()
        {
            DebugPrint.Print("SettingsController RestoreInAppPurchases");
            Main.NativeInterface.Store.RestoreInAppPurchases();
        }


        /// <summary>
        /// Asks the native side for the hash each time it is called; Start calls it once.
        /// </summary>
        string GetUdidHash()
        {
            DebugPrint.Print("SettingsController GetUdidHash");
            return Main.NativeInterface.Application.GetDeviceUdidHash();
        }
    }
}
