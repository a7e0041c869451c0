using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop layer: shows the remove-ads price the SDK reported.
/// </summary>
public class ShopManager : MonoBehaviour
{
    public Text priceText;

    public void UpdateIapPrices()
    {
        priceText.text = GameManager.instance.iapPrice;
    }
}
