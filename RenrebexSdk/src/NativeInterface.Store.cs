using System;
using Native;

namespace Renrebex.Sdk
{
	public partial class NativeInterface
	{
		public class StoreInterface
		{
			/// <summary>
			/// Raised when remove-ads is owned (bought or restored).
			/// </summary>
			public event Action OnHideRemoveAdsInAppPurchaseButton;

			public void BuyRemoveAdsInAppPurchase()
			{
				NativePlugin.BuyRemoveAds();
			}

			public void RestoreInAppPurchases()
			{
				NativePlugin.RestorePurchases();
			}

			internal void RaiseHideRemoveAdsInAppPurchaseButton()
			{
				OnHideRemoveAdsInAppPurchaseButton?.Invoke();
			}
		}
	}
}
