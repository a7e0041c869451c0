/*
 * Callback signature with two flags: whether the ad was rewarded video, and whether to reward.
 */
namespace Renrebex.Sdk
{
	public delegate void OnFullpageAdvertClosed(bool isRewardedVideo, bool shouldGiveReward);
}
