/*
 * Two callback signatures, each passing one string: IAP prices or synced user state.
 */
namespace Renrebex.Sdk
{
	public delegate void OnIapPricesRetrieved(string iapPrices);

	public delegate void OnUserStateSynced(string userStateWithoutCommonParams);
}
