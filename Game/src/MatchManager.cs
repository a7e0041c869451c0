/*
 * Listens for gameplay status changes after Init, but the handler's cases for menu, match start
 * and match stop do nothing.
 */
using TinyRoar.Framework;
using UnityEngine;

public class MatchManager : Singleton<MatchManager>
{
    public void Init()
    {
        // Each Init call adds one more subscription.
        Events.Instance.OnGameplayStatusChange += GameplayStatusChange;
    }

    private void GameplayStatusChange(GameplayStatus oldMatchStatus, GameplayStatus newMatchStatus)
    {
        switch (newMatchStatus)
        {
            case GameplayStatus.Menu:
                break;
            case GameplayStatus.MatchStart:
                break;
            case GameplayStatus.MatchStop:
        
                break;
        }
    }
}
