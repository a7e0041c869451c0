using Native;

namespace Renrebex.Sdk
{
	public partial class NativeInterface
	{
		public class VideoInterface
		{
			public event OnFullpageAdvertClosed OnFullpageAdvertClosed;
			public event OnRewardedVideoStateChanged OnRewardedVideoStateChanged;

			#region Calls

			/// <summary>
			/// Answered by OnRewardedVideoStateChanged once a video is loaded.
			/// </summary>
			public void FetchRewardedVideo()
			{
				NativePlugin.FetchRewardedVideo();
			}

			public bool IsRewardedVideoLoaded()
			{
				return NativePlugin.RewardedVideoLoaded;
			}

			/// <summary>
			/// Answered by OnFullpageAdvertClosed(true, watched to the end).
			/// </summary>
			public void ShowRewardedVideo()
			{
				NativePlugin.ShowRewardedVideo();
			}

			/// <summary>
			/// Answered by OnFullpageAdvertClosed(false, false).
			/// </summary>
			public void ShowInterstitial()
			{
				NativePlugin.ShowInterstitial();
			}

			#endregion

			#region Answers

			internal void RaiseFullpageAdvertClosed(bool isRewardedVideo, bool shouldGiveReward)
			{
				OnFullpageAdvertClosed?.Invoke(isRewardedVideo, shouldGiveReward);
			}

			internal void RaiseRewardedVideoStateChanged(bool isReadyToShow)
			{
				OnRewardedVideoStateChanged?.Invoke(isReadyToShow);
			}

			#endregion
		}
	}
}
