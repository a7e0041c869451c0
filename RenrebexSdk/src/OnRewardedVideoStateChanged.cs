/*
 * Callback signature passing one flag: whether a rewarded video is ready to show.
 */
namespace Renrebex.Sdk
{
	public delegate void OnRewardedVideoStateChanged(bool isReadyToShow);
}
