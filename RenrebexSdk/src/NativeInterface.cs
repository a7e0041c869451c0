using Native;
using UnityEngine;

namespace Renrebex.Sdk
{
	/// <summary>
	/// Unity side of the SDK. Calls go to the native side, which answers with SendMessage to the
	/// private methods below on the "NativeInterface" object; they parse the string payload and
	/// raise the parts' typed events.
	/// </summary>
	public partial class NativeInterface : MonoBehaviour
	{
		const string ObjectName = "NativeInterface";

		public ApplicationInterface Application { get; } = new ApplicationInterface();
		public VideoInterface Video { get; } = new VideoInterface();
		public StoreInterface Store { get; } = new StoreInterface();
		public BannerInterface Banner { get; } = new BannerInterface();
		public NewsInterface News { get; } = new NewsInterface();

		public static NativeInterface Create()
		{
			var nativeInterface = new GameObject(ObjectName).AddComponent<NativeInterface>();
			NativePlugin.Connect();
			return nativeInterface;
		}

		/// <summary>
		/// The native splash screen, shown before any NativeInterface exists.
		/// </summary>
		public static class SplashScreen
		{
			public static void SetTipText(string text)
			{
				NativePlugin.SetSplashTipText(text);
			}

			/// <summary>
			/// progress in percent, 0 to 100.
			/// </summary>
			public static void SetProgress(int progress)
			{
				NativePlugin.SetSplashProgress(progress);
			}

			public static void Hide()
			{
				NativePlugin.HideSplash();
			}
		}

		#region Native answers

		/// <summary>
		/// "1" available, "0" not.
		/// </summary>
		void OnConfigurationStateChanged(string payload)
		{
			Application.RaiseConfigurationStateChanged(payload == "1");
		}

		/// <summary>
		/// The user state JSON.
		/// </summary>
		void OnUserStateSynced(string payload)
		{
			Application.RaiseUserStateSynced(payload);
		}

		/// <summary>
		/// "sku:price;sku:price", passed on raw.
		/// </summary>
		void OnIapPricesRetrieved(string payload)
		{
			Application.RaiseIapPricesRetrieved(payload);
		}

		void OnSettingsMenuClosed(string payload)
		{
			Application.RaiseSettingsMenuClosed();
		}

		/// <summary>
		/// "isRewardedVideo;shouldGiveReward", each "1" or "0".
		/// </summary>
		void OnFullpageAdvertClosed(string payload)
		{
			var flags = payload.Split(';');
			Video.RaiseFullpageAdvertClosed(flags[0] == "1", flags[1] == "1");
		}

		/// <summary>
		/// "1" ready to show, "0" not.
		/// </summary>
		void OnRewardedVideoStateChanged(string payload)
		{
			Video.RaiseRewardedVideoStateChanged(payload == "1");
		}

		void OnHideRemoveAdsInAppPurchaseButton(string payload)
		{
			Store.RaiseHideRemoveAdsInAppPurchaseButton();
		}

		/// <summary>
		/// The full path of the news image.
		/// </summary>
		void OnManualNewsReady(string payload)
		{
			News.RaiseManualNewsReady(payload);
		}

		#endregion
	}
}
