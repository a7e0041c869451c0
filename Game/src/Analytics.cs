using TinyRoar.Framework;
using UnityEngine;

public class Analytics : Singleton<Analytics>
{
    public void UserEvent(string key, string value)
    {
#if UNITY_ANDROID || UNITY_IOS
        UserData.Instance.SetUserProperty(key, value);
#endif
    }
        
    public void GameplayEvent(string key, int value)
    {
#if UNITY_ANDROID || UNITY_IOS
        GameplayData.Instance.AddGameplayEvent(key, value);
#endif
    }
        
    public void PaymentEvent()
    {
    }
}
