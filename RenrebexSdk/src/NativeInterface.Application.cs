using System;
using Native;

namespace Renrebex.Sdk
{
	public partial class NativeInterface
	{
		/// <summary>
		/// Calls forward straight to NativePlugin; answers come back through the internal Raise
		/// methods, which fire the public events.
		/// </summary>
		public class ApplicationInterface
		{
			public event Action<bool> OnConfigurationStateChanged;
			public event OnUserStateSynced OnUserStateSynced;
			public event OnIapPricesRetrieved OnIapPricesRetrieved;
			public event Action OnSettingsMenuClosed;

			#region Calls

			public void RetrieveIapPrices()
			{
				NativePlugin.RetrieveIapPrices();
			}

			public void ShowSettings()
			{
				NativePlugin.ShowSettings();
			}

			public void ShowRateThisAppIfPossible()
			{
				NativePlugin.ShowRateThisApp();
			}

			public void ShowLeaderboard(string leaderboardId)
			{
				NativePlugin.ShowLeaderboard(leaderboardId);
			}

			public void SubmitLeaderboardScore(string leaderboardId, int score)
			{
				NativePlugin.SubmitLeaderboardScore(leaderboardId, score);
			}

			public bool GetMusicEnabled()
			{
				return NativePlugin.MusicEnabled;
			}

			public bool GetSfxEnabled()
			{
				return NativePlugin.SfxEnabled;
			}

			public bool IsAgeGatePassed()
			{
				return NativePlugin.AgeGatePassed;
			}

			public string GetDeviceUdidHash()
			{
				return NativePlugin.GetDeviceUdidHash();
			}

			/// <summary>
			/// Empty when no state is stored.
			/// </summary>
			public string ReadUserState()
			{
				return NativePlugin.ReadUserState();
			}

			public void CommitUserState(string userState)
			{
				NativePlugin.CommitUserState(userState);
			}

			/// <summary>
			/// Answered by OnUserStateSynced.
			/// </summary>
			public void SyncUserState()
			{
				NativePlugin.SyncUserState();
			}

			public void OpenFacebookPage()
			{
				NativePlugin.OpenFacebookPage();
			}

			/// <summary>
			/// data may be null; SceneController passes null for every ad event.
			/// </summary>
			public void AddEvent(string eventId, string groupId, string data, string parameter)
			{
				NativePlugin.AddEvent(eventId, groupId, data, parameter);
			}

			#endregion

			#region Answers

			/// <summary>
			/// Internal, so only the SDK assembly can raise these; with no subscribers, the ?.
			/// skips the call.
			/// </summary>
			internal void RaiseConfigurationStateChanged(bool configurationIsAvailable)
			{
				OnConfigurationStateChanged?.Invoke(configurationIsAvailable);
			}

			internal void RaiseUserStateSynced(string userState)
			{
				// Handlers run on the thread that calls this, and SceneController's handlers use
				// Unity objects, so calls belong on the main thread.
				OnUserStateSynced?.Invoke(userState);
			}

			internal void RaiseIapPricesRetrieved(string iapPrices)
			{
				OnIapPricesRetrieved?.Invoke(iapPrices);
			}

			internal void RaiseSettingsMenuClosed()
			{
				OnSettingsMenuClosed?.Invoke();
			}

			#endregion
		}
	}
}
