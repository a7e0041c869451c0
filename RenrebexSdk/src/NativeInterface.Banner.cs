using Native;

namespace Renrebex.Sdk
{
	public partial class NativeInterface
	{
		public class BannerInterface
		{
			public void Show()
			{
				NativePlugin.ShowBanner();
			}

			public void Hide()
			{
				NativePlugin.HideBanner();
			}
		}
	}
}
