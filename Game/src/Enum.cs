/// <summary>
/// Unity stores enum fields by their integer value, so inserting or reordering entries changes
/// values already saved in scenes and prefabs.
/// </summary>
public enum Layer
{
    Main,
    Ingame,
    GameOver,
    Pause,
    SecondChance,
    DoubleCoins,
    DoubleCoinReward,
    Gumball,
    Customizing,
    BackgroundSelection,
    NoMoney,
    Shop
}

public enum UIAction
{
    Show,
    Hide
}

public enum GameplayStatus
{
    Menu,
    Game,
    MatchStart,
    MatchStop
}

public enum PowerUps
{
    None,
    Invincibility,
    SuperJump,
    DoubleCoins
}

public enum RewardType
{
    Character,
    Clothes,
    Background,
    PowerUp
}

public enum GameCharacter
{
    Tom,
    Angela,
    Ben,
    Hank,
    Ginger,
    Bella
}
