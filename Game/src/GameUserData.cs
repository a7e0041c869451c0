/*
 * Turns the player progress held on GameManager.instance into a JSON snapshot, restores it from
 * one, and passes that JSON to and from a native interface. On save, the UserData constructor
 * copies the live values and JsonUtility serializes them. On load, SetUserDataFromJson parses the
 * JSON, writes the values back, then recomputes the gumball click count and cost from the restored
 * rC. Every native call is skipped in the editor or when the native interface is absent. Both
 * directions need GameManager.instance set and at least five entries in unlockedCharacters.
 */
using UnityEngine;

public static class GameUserData
{
    [System.Serializable]
    class UserData
    {
        [SerializeField]
        public int hS;
        [SerializeField]
        public int l;
        [SerializeField]
        public int c = Config.StartCoins;
        [SerializeField]
        public int rocketPowerupCounter;
        [SerializeField]
        public int helmetPowerupCounter;
        [SerializeField]
        public int doubleCoinsPowerupCounter;
        [SerializeField]
        public int uckTom;
        [SerializeField]
        public int uckAngela;
        [SerializeField]
        public int uckBen;
        [SerializeField]
        public int uckHank;
        [SerializeField]
        public int uckGinger;
        [SerializeField]
        public string uclTom = string.Empty;
        [SerializeField]
        public string uclAngela = string.Empty;
        [SerializeField]
        public string uclBen = string.Empty;
        [SerializeField]
        public string uclHank = string.Empty;
        [SerializeField]
        public string uclGinger = string.Empty;
        [SerializeField]
        public string ubk = string.Empty;
        [SerializeField]
        public int rC;

        /// <summary>
        /// Reads GameManager.instance at construction, so the snapshot reflects state at the moment
        /// CreateUserDataJson is called.
        /// </summary>
        public UserData()
        {
            hS = GameManager.instance.highScore;
            // l is always written as 0 and is not read back by SetUserDataFromJson.
            l = 0;
            c = GameManager.instance.currentCoins;
            rocketPowerupCounter = GameManager.instance.rocketPowerUpCount;
            helmetPowerupCounter = GameManager.instance.helmetPowerUpCount;
            doubleCoinsPowerupCounter = GameManager.instance.doubleCoinsPowerUpCount;
            // Character flags are stored as 1 or 0; the loader treats only 1 as unlocked.
            uckTom = GameManager.instance.unlockedCharacters[0].unlocked ? 1 : 0;
            uckAngela = GameManager.instance.unlockedCharacters[1].unlocked ? 1 : 0;
            uckBen = GameManager.instance.unlockedCharacters[2].unlocked ? 1 : 0;
            uckHank = GameManager.instance.unlockedCharacters[3].unlocked ? 1 : 0;
            uckGinger = GameManager.instance.unlockedCharacters[4].unlocked ? 1 : 0;
            uclTom = GameManager.instance.GetClothesStatusString(0);
            // A null or empty result becomes string.Empty, so each of these fields holds a string,
            // never null.
            uclTom = uclTom != null && uclTom.Length > 0 ? uclTom : string.Empty;
            uclAngela = GameManager.instance.GetClothesStatusString(1);
            uclAngela = uclAngela != null && uclAngela.Length > 0 ? uclAngela : string.Empty;
            uclBen = GameManager.instance.GetClothesStatusString(2);
            uclBen = uclBen != null && uclBen.Length > 0 ? uclBen : string.Empty;
            uclHank = GameManager.instance.GetClothesStatusString(3);
            uclHank = uclHank != null && uclHank.Length > 0 ? uclHank : string.Empty;
            uclGinger = GameManager.instance.GetClothesStatusString(4);
            uclGinger = uclGinger != null && uclGinger.Length > 0 ? uclGinger : string.Empty;
            ubk = GameManager.instance.GetUnlockedBackgroundsString();
            ubk = ubk != null && ubk.Length > 0 ? ubk : string.Empty;
            rC = GameManager.instance.rewardsObtainedCounter;
        }
    }

    public static string CreateUserDataJson()
    {
        UserData userData = new UserData();

        return JsonUtility.ToJson(userData);
    }

    public static void SetUserDataFromJson(string userDataJson)
    {
        // If parsing yields null, the check below logs the input and returns, leaving all
        // GameManager state unchanged.
        UserData userData = JsonUtility.FromJson<UserData>(userDataJson);

        if (userData == null)
        {
            TinyRoar.Framework.DebugPrint.Print(">>> Data is null NOT Loaded: " + userDataJson);
            return;
        }

        GameManager.instance.highScore = userData.hS;
        GameManager.instance.currentCoins = userData.c;
        GameManager.instance.rocketPowerUpCount = userData.rocketPowerupCounter;
        GameManager.instance.helmetPowerUpCount = userData.helmetPowerupCounter;
        GameManager.instance.doubleCoinsPowerUpCount = userData.doubleCoinsPowerupCounter;

        // Any value other than 1, including a key missing from the JSON, leaves the character
        // locked.
        GameManager.instance.unlockedCharacters[0].unlocked = userData.uckTom == 1;
        GameManager.instance.unlockedCharacters[1].unlocked = userData.uckAngela == 1;
        GameManager.instance.unlockedCharacters[2].unlocked = userData.uckBen == 1;
        GameManager.instance.unlockedCharacters[3].unlocked = userData.uckHank == 1;
        GameManager.instance.unlockedCharacters[4].unlocked = userData.uckGinger == 1;

        GameManager.instance.SetUnlockedClothesPerCharacterFromString(0, userData.uclTom);
        GameManager.instance.SetUnlockedClothesPerCharacterFromString(1, userData.uclAngela);
        GameManager.instance.SetUnlockedClothesPerCharacterFromString(2, userData.uclBen);
        GameManager.instance.SetUnlockedClothesPerCharacterFromString(3, userData.uclHank);
        GameManager.instance.SetUnlockedClothesPerCharacterFromString(4, userData.uclGinger);

        GameManager.instance.SetUnlockedBackgroundsFromString(userData.ubk);

        GameManager.instance.rewardsObtainedCounter = userData.rC;
        // Must run after rC is restored. The cast applies to the Pow result before the integer
        // division: with rC 3 and additionalGumballClicks 0, Pow gives 8, 8 / 2 is 4, plus 2 is 6,
        // then clamped to the starting–max range. With both at 0, 1 / 2 is 0, giving 2 before
        // clamping.
        GameManager.instance.CurrentGumballClicks = Mathf.Clamp((2 + (int)Mathf.Pow(2, GameManager.instance.rewardsObtainedCounter + GameManager.instance.additionalGumballClicks) / 2), GameManager.instance.startingGumballClicks, GameManager.instance.maxGumballClicks);
        // Cost grows linearly with rC: a starting cost of 10, an additional cost of 5 and rC 3
        // give 25.
        GameManager.instance.CurrentGumballCost = GameManager.instance.startingGumballCost + (GameManager.instance.rewardsObtainedCounter * GameManager.instance.additionalGumballCost);
    }

    /// <summary>
    /// Returns null in the editor or without the native interface, so callers must handle null as
    /// well as a JSON string.
    /// </summary>
    public static string ReadUserState()
    {
        if (Application.isEditor || !Renrebex.Game.Main.NativeInterface)
        {
            return null;
        }
        return Renrebex.Game.Main.NativeInterface.Application.ReadUserState();
    }

    public static void CommitUserState(string jsonString)
    {
        if (Application.isEditor || !Renrebex.Game.Main.NativeInterface)
        {
            return;
        }
        Renrebex.Game.Main.NativeInterface.Application.CommitUserState(jsonString);
    }

    public static void SyncUserState()
    {
        if (Application.isEditor || !Renrebex.Game.Main.NativeInterface)
        {
            return;
        }
        Renrebex.Game.Main.NativeInterface.Application.SyncUserState();
    }

    public static void OpenFacebookPage()
    {
        if (Application.isEditor || !Renrebex.Game.Main.NativeInterface)
        {
            return;
        }
        Renrebex.Game.Main.NativeInterface.Application.OpenFacebookPage();
    }

    /// <summary>
    /// Builds a fresh snapshot, commits it, and only then syncs, so the sync follows the latest
    /// commit.
    /// </summary>
    public static void CommitAndSyncUserData()
    {
        CommitUserState(CreateUserDataJson());
        SyncUserState();
    }

    /// <summary>
    /// Commits a fresh snapshot without syncing.
    /// </summary>
    public static void OnlyCommitUserData()
    {
        CommitUserState(CreateUserDataJson());
    }

    /// <summary>
    /// Syncs whatever was last committed; no new snapshot is taken.
    /// </summary>
    public static void OnlySyncUserData()
    {
        SyncUserState();
    }
    
}
