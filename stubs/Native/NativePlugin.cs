// Stand-in for the phone side of the maker's native SDK (not rebuilt): it answers the Unity-side
// NativeInterface a frame or a short time later through SendMessage to the "NativeInterface"
// object, as a phone's plugin does, and prints one "[native]" line for what a person would see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Native
{
	public static class NativePlugin
	{
		private const string Receiver = "NativeInterface";
		private const string RemoveAdsSku = "com.renrebex.talkingtomcakejump.removeads";
		private const string UserStateFile = "native_user_state.json";
		private const string DeviceIdFile = "native_device_id.txt";

		private const float AnswerDelay = 0.1f;
		private const float ConnectDelay = 0.3f;
		private const float NewsDelay = 1f;
		private const float VideoLoadTime = 1f;
		private const float VideoLength = 3f;
		private const float InterstitialLength = 1f;
		private const float SettingsMenuTime = 1f;

		private static readonly Dictionary<string, string> Catalogue = new Dictionary<string, string>
		{
			{ RemoveAdsSku, "$2.99" }
		};

		private static readonly HashSet<string> OwnedSkus = new HashSet<string>();
		private static readonly Dictionary<string, int> LeaderboardBest = new Dictionary<string, int>();

		private static string _userState;
		private static string _deviceId;
		private static int _splashProgress = -1;
		private static bool _videoLoading;
		private static int _videoPlaying;
		private static int _lastVideo;

		#region State for tests

		/// <summary>
		/// The phone's music setting; on by default.
		/// </summary>
		public static bool MusicEnabled { get; set; } = true;

		/// <summary>
		/// The phone's sound-effects setting; on by default.
		/// </summary>
		public static bool SfxEnabled { get; set; } = true;

		public static bool AgeGatePassed { get; set; } = true;

		public static bool BannerShown { get; private set; }

		public static string NewsImagePath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Native", "news.png"); }
		}

		/// <summary>
		/// Marks a sku as paid for; only a test does this. Buy and restore then answer with it.
		/// </summary>
		public static void MarkOwned(string sku)
		{
			OwnedSkus.Add(sku);
		}

		/// <summary>
		/// Closes the playing rewarded video before its end: no reward.
		/// </summary>
		public static void CloseVideoEarly()
		{
			CloseVideo(_videoPlaying, false);
		}

		/// <summary>
		/// Clears the in-memory state (the files in Host.DataPath stay).
		/// </summary>
		public static void Reset()
		{
			OwnedSkus.Clear();
			LeaderboardBest.Clear();
			_userState = null;
			_deviceId = null;
			_splashProgress = -1;
			_videoLoading = false;
			_videoPlaying = 0;
			_lastVideo = 0;
			MusicEnabled = true;
			SfxEnabled = true;
			AgeGatePassed = true;
			BannerShown = false;
			RewardedVideoLoaded = false;
		}

		#endregion

		#region Connection and splash

		/// <summary>
		/// Called when the NativeInterface object is made: the configuration comes, then the news.
		/// </summary>
		public static void Connect()
		{
			Answer(ConnectDelay, "OnConfigurationStateChanged", "1");
			Answer(NewsDelay, "OnManualNewsReady", NewsImagePath);
		}

		public static void SetSplashTipText(string text)
		{
			Console.WriteLine("[native] splash tip: \"" + text + "\"");
		}

		public static void SetSplashProgress(int progress)
		{
			// The bar moves in tens on screen.
			if (progress / 10 == _splashProgress / 10 && _splashProgress >= 0)
			{
				return;
			}

			_splashProgress = progress;
			Console.WriteLine("[native] splash progress " + progress + "%");
		}

		public static void HideSplash()
		{
			Console.WriteLine("[native] splash hidden");
		}

		#endregion

		#region User state

		/// <summary>
		/// The stored JSON, or an empty string when none is stored.
		/// </summary>
		public static string ReadUserState()
		{
			if (Host.DataPath == null)
			{
				return _userState ?? string.Empty;
			}

			string path = Path.Combine(Host.DataPath, UserStateFile);
			return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
		}

		public static void CommitUserState(string userState)
		{
			if (Host.DataPath == null)
			{
				_userState = userState;
				return;
			}

			Directory.CreateDirectory(Host.DataPath);
			File.WriteAllText(Path.Combine(Host.DataPath, UserStateFile), userState);
		}

		public static void SyncUserState()
		{
			Answer(AnswerDelay, "OnUserStateSynced", ReadUserState());
		}

		#endregion

		#region Store

		/// <summary>
		/// Answers "sku:price;sku:price".
		/// </summary>
		public static void RetrieveIapPrices()
		{
			Answer(AnswerDelay, "OnIapPricesRetrieved", string.Join(";", Catalogue.Select(item => item.Key + ":" + item.Value)));
		}

		public static void BuyRemoveAds()
		{
			if (OwnedSkus.Contains(RemoveAdsSku))
			{
				Console.WriteLine("[native] store: remove ads already owned");
				Answer(AnswerDelay, "OnHideRemoveAdsInAppPurchaseButton", string.Empty);
				return;
			}

			Console.WriteLine("[native] store: buy remove ads for " + Catalogue[RemoveAdsSku] + " - not paid, nothing granted");
		}

		public static void RestorePurchases()
		{
			if (OwnedSkus.Contains(RemoveAdsSku))
			{
				Console.WriteLine("[native] store: remove ads restored");
				Answer(AnswerDelay, "OnHideRemoveAdsInAppPurchaseButton", string.Empty);
				return;
			}

			Console.WriteLine("[native] store: nothing to restore");
		}

		#endregion

		#region Banner

		public static void ShowBanner()
		{
			BannerShown = true;
			Console.WriteLine("[native] banner shown");
		}

		public static void HideBanner()
		{
			BannerShown = false;
			Console.WriteLine("[native] banner hidden");
		}

		#endregion

		#region Videos

		public static bool RewardedVideoLoaded { get; private set; }

		/// <summary>
		/// Loads a rewarded video after a short time, unless one is loaded or loading.
		/// </summary>
		public static void FetchRewardedVideo()
		{
			if (RewardedVideoLoaded || _videoLoading)
			{
				return;
			}

			_videoLoading = true;
			Host.Schedule(VideoLoadTime, () =>
			{
				_videoLoading = false;
				RewardedVideoLoaded = true;
				Send("OnRewardedVideoStateChanged", "1");
			});
		}

		/// <summary>
		/// Plays the loaded video, which is then no longer loaded; it closes watched to the end
		/// unless CloseVideoEarly comes first.
		/// </summary>
		public static void ShowRewardedVideo()
		{
			if (!RewardedVideoLoaded)
			{
				Console.WriteLine("[native] no rewarded video loaded");
				return;
			}

			RewardedVideoLoaded = false;
			Answer(0f, "OnRewardedVideoStateChanged", "0");

			int video = ++_lastVideo;
			_videoPlaying = video;
			Console.WriteLine("[native] rewarded video playing");
			Host.Schedule(VideoLength, () => CloseVideo(video, true));
		}

		public static void ShowInterstitial()
		{
			Console.WriteLine("[native] interstitial shown");
			Host.Schedule(InterstitialLength, () =>
			{
				Console.WriteLine("[native] interstitial closed");
				Send("OnFullpageAdvertClosed", "0;0");
			});
		}

		private static void CloseVideo(int video, bool watchedToEnd)
		{
			if (video == 0 || video != _videoPlaying)
			{
				return;
			}

			_videoPlaying = 0;
			Console.WriteLine(watchedToEnd ? "[native] rewarded video watched to the end" : "[native] rewarded video closed early");
			Answer(0f, "OnFullpageAdvertClosed", watchedToEnd ? "1;1" : "1;0");
		}

		#endregion

		#region Application

		public static void ShowSettings()
		{
			Console.WriteLine("[native] settings menu opened");
			Host.Schedule(SettingsMenuTime, () =>
			{
				Console.WriteLine("[native] settings menu closed");
				Send("OnSettingsMenuClosed", string.Empty);
			});
		}

		/// <summary>
		/// SHA-1 (hex) of a device id made once and kept in the data folder.
		/// </summary>
		public static string GetDeviceUdidHash()
		{
			using (SHA1 sha1 = SHA1.Create())
			{
				byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(GetDeviceId()));
				return string.Concat(hash.Select(b => b.ToString("x2")));
			}
		}

		public static void ShowLeaderboard(string leaderboardId)
		{
			Console.WriteLine("[native] leaderboard " + leaderboardId + " shown");
		}

		public static void SubmitLeaderboardScore(string leaderboardId, int score)
		{
			int best;
			LeaderboardBest.TryGetValue(leaderboardId, out best);
			best = Math.Max(best, score);
			LeaderboardBest[leaderboardId] = best;
			Console.WriteLine("[native] leaderboard " + leaderboardId + ": score " + score + " submitted, best " + best);
		}

		public static void ShowRateThisApp()
		{
			Console.WriteLine("[native] rate this app dialog shown");
		}

		public static void OpenFacebookPage()
		{
			Console.WriteLine("[native] Facebook page opened");
		}

		public static void AddEvent(string eventId, string groupId, string data, string parameter)
		{
			Console.WriteLine("[native] analytics event: " + eventId + ", " + groupId + ", " + data + ", " + parameter);
		}

		private static string GetDeviceId()
		{
			if (Host.DataPath == null)
			{
				return _deviceId ?? (_deviceId = Guid.NewGuid().ToString());
			}

			string path = Path.Combine(Host.DataPath, DeviceIdFile);
			if (!File.Exists(path))
			{
				Directory.CreateDirectory(Host.DataPath);
				File.WriteAllText(path, Guid.NewGuid().ToString());
			}

			return File.ReadAllText(path);
		}

		#endregion

		#region News

		public static void ShowNews()
		{
			Console.WriteLine("[native] news opened: " + NewsImagePath);
		}

		#endregion

		#region Answers

		private static void Answer(float delay, string method, string payload)
		{
			Host.Schedule(delay, () => Send(method, payload));
		}

		/// <summary>
		/// Dropped when no NativeInterface object is there.
		/// </summary>
		private static void Send(string method, string payload)
		{
			GameObject receiver = GameObject.Find(Receiver);
			if (receiver)
			{
				receiver.SendMessage(method, payload);
			}
		}

		#endregion
	}
}
