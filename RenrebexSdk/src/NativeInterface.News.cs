using System;
using Native;

namespace Renrebex.Sdk
{
	public partial class NativeInterface
	{
		public class NewsInterface
		{
			/// <summary>
			/// Raised with the full path of the news image.
			/// </summary>
			public event Action<string> OnManualNewsReady;

			public void Show()
			{
				NativePlugin.ShowNews();
			}

			internal void RaiseManualNewsReady(string imagePath)
			{
				OnManualNewsReady?.Invoke(imagePath);
			}
		}
	}
}
