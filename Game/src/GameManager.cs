/*
 * Keeps the player's progress (score, high score, coins, power-up counts, gumball price and
 * clicks, unlocked characters, clothes and backgrounds) in one scene-persistent singleton, and
 * drives each round from start to game over. Awake keeps a single instance and calls Init, which
 * loads counters and saved state from PlayerPrefs or cloud user data. Start then runs LateInit to
 * set up the selection screens and finish the splash progress bar. Several property setters push
 * each change straight to UI text and, in most cases, to PlayerPrefs. ResetGame, PauseGame,
 * UnPauseAfterCountDown, ShowSecondChanceScreen and GameOverCoroutine switch the shared
 * GameplayStatus between Menu and Game and reset player physics, spawner state and UI layers; the
 * SDK methods wrap Main.NativeInterface and return early in the editor or when it is absent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Renrebex.Game;
using Spine.Unity;
using TinyRoar.Framework;
using TMPro;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.UI;


/* GameManager.cs
 * @desc Singleton GameObject that persists along the Scenes to handle variables, Sound Effects and Scene switching
 */
public class GameManager : MonoBehaviour {
    /* Singleton */
    public static GameManager instance = null;

    /// <summary>
    /// Init sets this to true in the editor or when there is no native interface, and to false
    /// otherwise; when it is false, most Get/Save methods below return early and progress comes
    /// from cloud user data instead.
    /// </summary>
    public bool usePlayerPrefs = false;
    /// <summary>
    /// Read only on the non-PlayerPrefs path of InitGameData; a stored value of 1 means an earlier
    /// launch got this far, so saved cloud user data is read back.
    /// </summary>
    public bool gameStarted = false;
    /// <summary>
    /// Init copies this into ClickableArea.clickDisabled before the saved flag is loaded;
    /// SetTutorialAsShowned later sets it and re-enables clicks.
    /// </summary>
    public bool tutorialShowned = false;

    /// <summary>
    /// ShowLeaderboard and SubmitLeaderboardScore choose between these two ids by runtime platform.
    /// </summary>
    [Header("SDK Values")]
    public const string leaderboardIdAndroid = "YOUR_ANDROID_LEADERBOARD_ID"; // Replace with your own android leaderboardId (https://developers.google.com/games/services/console/enabling)
    public const string leaderboardIdIOS = "YOUR_IOS_LEADERBOARD_ID"; // Replace with your own ios leaderboardID (https://developer.apple.com/library/archive/technotes/tn2259/_index.html)

    /// <summary>
    /// Counts are paired with ids 0, 1 and 2 in DecreasePowerUp, UsePowerUp and the bonusButtons
    /// order, and saved by SaveAvailableRewards under the _PowerUpOne, _PowerUpTwo and
    /// _PowerUpThree keys.
    /// </summary>
    [Header("PowerUps")] public int rocketPowerUpCount = 0;
    public int helmetPowerUpCount = 0;
    public int doubleCoinsPowerUpCount = 0;
    /// <summary>
    /// Set when the rocket power-up is used before a round; OnCountdownOver reads it, turns on
    /// super jump, then clears it, and ResetGame clears it too.
    /// </summary>
    public bool rocketPowerUpSelected { get; set; }

    /// <summary>
    /// Written by the CurrentGumballCost setter, so it must be assigned before Init sets the saved
    /// price, or the setter throws.
    /// </summary>
    [Header("Rewards")] public Text gumballPriceText;
    /// <summary>
    /// Every object in this list is shown or hidden together by UpdateGumballNotifier.
    /// </summary>
    [SerializeField] private List<GameObject> gumballNotifier;
    
    public int rewardsObtainedCounter = 0; // You can use this variable to call Rate This App when statics are good

    /// <summary>
    /// Used as the default when no price is saved, and UpdateGumballNotifier hides the notifier
    /// while the current cost still equals this value.
    /// </summary>
    public int startingGumballCost = 10;
    public int additionalGumballCost = 5;
    public int maxGumballCost = 250;
    /// <summary>
    /// The setter caps the price at maxGumballCost, refreshes the price label and saves it; for
    /// example, with a maximum of 250, assigning 260 stores and shows 250. Only values above the
    /// cap are changed, so lower values pass through as given.
    /// </summary>
    public int CurrentGumballCost
    {
        get
        {
            return currentGumballCost;
        }
        set
        {
            currentGumballCost = Mathf.Min(value, maxGumballCost);
            gumballPriceText.text = currentGumballCost.ToString();
            // This key is not prefixed with Application.productName, unlike the other keys in this
            // class.
            PlayerPrefs.SetInt("GumballPrice", currentGumballCost);
        }
    }
    
    [HideInInspector]
    private int currentGumballCost = 10;

    public int startingGumballClicks = 10;
    public int additionalGumballClicks = 5;
    public int maxGumballClicks = 250;

    /// <summary>
    /// Works like CurrentGumballCost, capped at maxGumballClicks and saved under "GumballClicks",
    /// but it updates no UI text.
    /// </summary>
    public int CurrentGumballClicks
    {
        get
        {
            return currentGumballClicks;
        }
        set
        {
            currentGumballClicks = Mathf.Min(value, maxGumballClicks);
            PlayerPrefs.SetInt("GumballClicks", currentGumballClicks);
        }
    }
    
    [HideInInspector]
    private int currentGumballClicks = 10;
    
    public List<Reward> availableRewards = new List<Reward>();

    public float powerUpRewardProbability = 0.5f;
    public float clothesRewardProbability = 0.3f;
    public float backgroundsRewardProbability = 0.2f;
    public float characterProbability = 0.1f;

    [Header("Others")] public GameData gameData;
    public NotificationsManager notificationsManager;
    public CharacterSelection characterSelection;
    public GameObject removeAdsIAPButtonObj;
    public GameObject removeAdsIAPButtonObjGameOverScreen;
    public GameObject buyRemoveIAPButton;
    
    [Header("Leaderboard Buttons")]
    public GameObject leaderboardButtonObj;
    public GameObject leaderboardButtonObjGameOverScreen;

    /// <summary>
    /// Found once in Init by the "Player" tag; ResetGame, ResetPlayer, UsePowerUp and
    /// GameOverCoroutine all move or reconfigure this same component.
    /// </summary>
    private PlayerJump _player;
    public Camera mainCamera;

    [HideInInspector] public bool showMainMenu = true; 
    /// <summary>
    /// Saved on each change; incremented once per GameOverCoroutine, and its value picks the rounds
    /// that get a cloud sync (every 15th) and a rate prompt (every 10th).
    /// </summary>
    public int currentGameOverCounter = 0;
    /// <summary>
    /// Incremented and saved once per Init, so once for each launch whose instance survives the
    /// singleton check in Awake.
    /// </summary>
    public int gameSessionsCounter = 0;
    /// <summary>
    /// ResetGame sets this back to 1 at the start of every round.
    /// </summary>
    public int currentDifficulty = 1;

    /// <summary>
    /// True at the start of each new round; while false, ShowSecondChanceScreen skips the continue
    /// offer and GameOverCoroutine waits 1.3 s before showing the game-over screen.
    /// </summary>
    public bool secondChanceAvailable = true;

    /// <summary>
    /// List positions act as character ids: InitGameData always unlocks index 0 and its first
    /// cloth, selectedCharacter stores an index, and saved keys are built from each element's name.
    /// </summary>
    [Header("Characters")] public List<Character> unlockedCharacters = new List<Character>();
    public SkeletonData[] characterSkeletonDataAssets;

    /// <summary>
    /// Indices loaded in InitGameData (0 when nothing is stored) and written back by
    /// SaveSelectedCharacterAndClothes.
    /// </summary>
    [HideInInspector] public int selectedCharacter;
    [HideInInspector] public int selectedCloth;

    /// <summary>
    /// List positions match the comma-separated flags saved under _Backgrounds, and index 0 is
    /// always unlocked by InitGameData.
    /// </summary>
    [Header("Backgrounds")] public List<Background> unlockedBackgrounds = new List<Background>();

    [HideInInspector] public int selectedBackground;

    private int _currentScore;

    /// <summary>
    /// The setter finds ScoreText and HighScoreText by object name when they are unassigned, so
    /// those objects must exist at the first assignment, which happens in Init. It raises the high
    /// score whenever it is beaten: with highScore 40, setting 41 shows 41 in both labels and, in
    /// PlayerPrefs mode, saves 41.
    /// </summary>
    public int currentScore
    {
        get { return _currentScore; }
        set
        {
            // Unity's null check on a component is also true for a destroyed object, so the lookup
            // runs again after the referenced label is destroyed.
            if (!scoreText)
            {
                scoreText = GameObject.Find("ScoreText").GetComponent<TextMeshProUGUI>();
            }

            if (!highScoreText)
            {
                highScoreText = GameObject.Find("HighScoreText").GetComponent<TextMeshProUGUI>();
            }

            _currentScore = value;
            scoreText.text = value.ToString();

            // The comparison is strict, so matching the high score exactly changes neither the
            // label nor the saved value.
            if (highScore < value)
            {
                highScoreText.text = value.ToString();
                highScore = value;
                
                // Without PlayerPrefs the new high score is held only in this field, for the cloud
                // user-data path to handle.
                if (usePlayerPrefs)
                {
                    PlayerPrefs.SetInt(Application.productName + "_HighScore", highScore);
                }
            }
        }
    }
    
    /// <summary>
    /// A copy of highScore taken at the start of every ResetGame; GameOverCoroutine compares
    /// against it to choose the new-highscore animation and to submit the score.
    /// </summary>
    private int lastHighScore;

    public int LastHighScore => lastHighScore;

    #region SCORE CHANGES AND UI REFERENCES

    /// <summary>
    /// Cleared for each new round, then set once the high-score line has been placed or a round is
    /// continued, so the line stays where it was put during a run.
    /// </summary>
    public bool highscoreLinePositioned = false;
    public int highScore;

    public Button PauseButton;

    public TextMeshProUGUI highScoreText;
    public TextMeshProUGUI scoreText;
    public Text coinsText;
    public TextMeshProUGUI coinsRewardLayer;
    public Text coinsPerRoundText;

    /// <summary>
    /// Starts at Config.StartCoins, which is also the fallback when no coin count is saved in
    /// PlayerPrefs.
    /// </summary>
    private int _currentCoins = Config.StartCoins;

    /// <summary>
    /// The setter stores the value first, lazily finds the "CoinsText" label, saves in PlayerPrefs
    /// mode and refreshes the gumball notifier, which depends on how many coins the player has.
    /// </summary>
    public int currentCoins
    {
        get { return _currentCoins; }
        set
        {
            _currentCoins = value;
            if (!coinsText)
            {
                coinsText = GameObject.Find("CoinsText").GetComponent<Text>();
            }

            coinsText.text = value.ToString();

            if (usePlayerPrefs)
            {
                PlayerPrefs.SetInt(Application.productName + "_Coins", value);
            }

            // UpdateGumballNotifier reads currentCoins, so the backing field must already hold the
            // new value at this point.
            UpdateGumballNotifier();
        }
    }

    private int _currentCoinsPerRound;

    /// <summary>
    /// Coins collected in the current round; zeroed for each new round, added again by
    /// DoubleLastRoundCoins, and the double-coins offer in ShowSecondChanceScreen appears only when
    /// it is above zero. Unlike the other labels, a missing label is skipped here and not looked
    /// up.
    /// </summary>
    public int currentCoinsPerRound
    {
        get { return _currentCoinsPerRound; }
        set
        {
            _currentCoinsPerRound = value;
            if (coinsPerRoundText)
            {
                coinsPerRoundText.text = value.ToString();
            }
        }
    }

    #endregion

    public bool stackPiecesWillFlyOver = true;
    /// <summary>
    /// These two flags tell ShowRewardedVideo which reward to grant; ResetGame clears both, and on
    /// iOS GameOverCoroutine waits before the interstitial while doubleCoins is true.
    /// </summary>
    public bool secondChance { get; set; }
    public bool doubleCoins { get; set; }
    /// <summary>
    /// Set by the double-coins power-up and cleared again by both ResetGame and ResetPlayer.
    /// </summary>
    public bool doubleCoinsEnabled { get; set; }

    public TextMeshProUGUI doubleCoinsRewardText;

    public GameObject coinPrefab;
    public CakePiecesSpawner cakePiecesSpawner;

    /// <summary>
    /// Index 0 is the super-jump button, 1 is invincibility and 2 is double coins; each button
    /// needs a child named "Text" with a Text component for UpdatePowerUpButtons.
    /// </summary>
    public Button[] bonusButtons;

    /// <summary>
    /// Set at the start of GameOverCoroutine and cleared only by a new-game ResetGame; while it is
    /// true, ResetGame ignores a request to continue.
    /// </summary>
    private bool gameOver;

    /// <summary>
    /// Plays "CountdownAfterPause" both when unpausing and when a round is continued.
    /// </summary>
    [SerializeField] private Animator ingameAnimator;

    /// <summary>
    /// True unless the saved _IAP flag equals 1; Init uses it to decide whether the ad banner is
    /// shown and how the remove-ads buttons start.
    /// </summary>
    public bool showRemoveAdsIAPButton;
    public bool gumballClicker { get; set; }

    [Header("Testing values")]
    public bool editorMusicEnabled;
    public bool editorSoundEnabled;

    /// <summary>
    /// Time of the last sound-settings poll; Update polls again only after 5 seconds have passed.
    /// </summary>
    public float lastMusicAndSfxUpdated;

    [Header("Prices")] public string iapPrice = "BUY";

    /// <summary>
    /// Filled by PauseGame and given back to the player body by UnPauseAfterCountDown.
    /// </summary>
    private Vector2 playerVelocityTemp = Vector2.zero;
    public ShopManager shopManager;

    /// <summary>
    /// Holds Time.timeScale while the app is paused so OnApplicationPause can restore it on resume.
    /// </summary>
    private float currentTimeScale = 1.0f;

    /// <summary>
    /// Seconds accumulated by LoadingBarFill; the loop ends once this reaches 0.3.
    /// </summary>
    public float Timer;

    #region UNITY CALLBACKS

    /// <summary>
    /// A duplicate destroys itself and returns before DontDestroyOnLoad and Init, so only the first
    /// instance loads data and survives scene loads.
    /// </summary>
    private void Awake()
    {
        //Check if instance already exists
        if (instance == null)
        {
            //if not, set instance to this
            instance = this;
        }
        //If instance already exists and it's not this:
        else if (instance != this)
        {
            //Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a GameManager.
            Destroy(gameObject);
            return;
        }

        //Sets this to not be destroyed when reloading scene
        DontDestroyOnLoad(gameObject);
        // Running Init in Awake loads saved state before the Start methods of other objects in the
        // scene run.
        Init();
    }

    private void Start()
    {
        // LateInit runs in Start, after every Awake in the scene, so the selection components it
        // calls have already initialised themselves.
        LateInit();
    }

    private void Update()
    {
        // Polling is skipped during gameplay and whenever there is no native interface, so sound
        // settings are re-read only in menus on a device.
        if (Singleton<Events>.Instance.GameplayStatus == GameplayStatus.Game
            || !Main.NativeInterface)
        {
            return;
        }

        // For example, if the last poll ran at 10.0 s, the next runs on the first frame after 15.0
        // s.
        if (Time.time > lastMusicAndSfxUpdated + 5f)
        {
            UpdateMusicAndSfxStatus();
            lastMusicAndSfxUpdated = Time.time;
        }
    }

    #endregion

    #region INIT

    /**
     * Init main variables for use in game
     */
    private void Init()
    {
        // Both sound types are switched off first; UpdateMusicAndSfxStatus then turns each back on
        // from the editor flags or the native settings.
        MonoSingleton<SoundManager>.Instance.EnableDisableSound(SoundManager.SoundType.Music, false);
        MonoSingleton<SoundManager>.Instance.EnableDisableSound(SoundManager.SoundType.Soundeffect, false);
        UpdateMusicAndSfxStatus();
        // This assignment goes through the score setter, so it also runs the lazy label lookup and
        // shows 0.
        currentScore = 0;
        
        Singleton<Events>.Instance.GameplayStatus = GameplayStatus.Menu;
        
        // Clicks start blocked unless the tutorial flag is already set; SetTutorialAsShowned
        // re-enables them once the saved state shows the tutorial was seen.
        ClickableArea.clickDisabled = !tutorialShowned;

        // The launch counter is read, incremented and saved straight away, so every launch counts
        // even if later steps throw.
        gameSessionsCounter = PlayerPrefs.GetInt(Application.productName + "_GameSessionsCounter", 0);
        gameSessionsCounter++;
        PlayerPrefs.SetInt(Application.productName + "_GameSessionsCounter", gameSessionsCounter);

        // Writing back the value just read makes sure the key exists from the first launch.
        currentGameOverCounter = PlayerPrefs.GetInt(Application.productName + "_GameOverCounter", 0);
        PlayerPrefs.SetInt(Application.productName + "_GameOverCounter", currentGameOverCounter);
        
        /**
         * This is needed so we can get userdata from Cloud, if we don't have data on
         * local device
         */
        GameUserData.SyncUserState();

        // The storage mode is decided only after the cloud sync call, so that call runs in both
        // modes.
        if (Application.isEditor || !Main.NativeInterface)
        {
            usePlayerPrefs = true;
        }
        else
        {
            usePlayerPrefs = false;
        }

        // High score and coins are read from PlayerPrefs only in that mode; otherwise they come
        // from the cloud data that InitGameData reads.
        if (usePlayerPrefs)
        {
            /* Get highscore from PlayerPrefs */
            highScore = PlayerPrefs.GetInt(Application.productName + "_HighScore", 0);
            // Going through the setter also updates the coin label, saves the value again and
            // refreshes the gumball notifier.
            currentCoins = PlayerPrefs.GetInt(Application.productName + "_Coins", Config.StartCoins);
        }

        secondChance = false;
        doubleCoins = false;
        rocketPowerUpSelected = false;
        CakePiece.pushed = false;
        PlayerJump.jumping = false;
        // This needs an object tagged "Player" in the scene during Awake, or GetComponent is
        // called on null.
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerJump>();

        showRemoveAdsIAPButton = PlayerPrefs.GetInt(Application.productName + "_IAP", 0) != 1;
        // When ads are not removed and the app runs in the editor or has a native interface, both
        // remove-ads buttons start hidden and prices are requested from the native side; in every
        // other case their visibility simply follows showRemoveAdsIAPButton.
        if (showRemoveAdsIAPButton && (Application.isEditor || Main.NativeInterface))
        {
            instance.removeAdsIAPButtonObj.SetActive(false);
            instance.removeAdsIAPButtonObjGameOverScreen.SetActive(false);

            if (Main.NativeInterface)
            {
                Main.NativeInterface.Application.RetrieveIapPrices();
            }
        }
        else
        {
            instance.removeAdsIAPButtonObj.SetActive(showRemoveAdsIAPButton);
            instance.removeAdsIAPButtonObjGameOverScreen.SetActive(showRemoveAdsIAPButton);
        }

        // In the editor or without a native interface the age gate counts as not passed, so both
        // leaderboard buttons are hidden.
        ShowLeaderboardButton();

        if (showRemoveAdsIAPButton)
        {
            ShowAdBanner();
        }
        else
        {
            HideAdBanner();
        }

        // This must follow the usePlayerPrefs decision above, because InitGameData chooses its
        // data source from it.
        InitGameData();

        highScoreText.text = highScore.ToString();

        // A high score above zero also counts as the tutorial being seen: a player with a saved
        // score of 12 but no stored flag skips the tutorial, and the flag is then saved as 1.
        tutorialShowned = PlayerPrefs.GetInt($"{Application.productName}_TutorialShowned", 0) == 1 || highScore > 0;
        PlayerPrefs.SetInt($"{Application.productName}_TutorialShowned", tutorialShowned ? 1 : 0);

        if (tutorialShowned)
        {
            SetTutorialAsShowned();
        }

        //Update notifications list if any changes occured while the game was in background
        instance.notificationsManager.LoadNotificationFromJson();

        // Resets any time scale left at 0 by an earlier pause.
        Time.timeScale = 1;
        if (MonoSingleton<SoundManager>.Instance.AllowMusic)
        {
            MonoSingleton<SoundManager>.Instance.Play(
                "BGMMain", SoundManager.SoundType.Music, true);
        }
        if (Main.NativeInterface)
        {
            // Preloads a rewarded video so a second-chance offer can be shown when the first round
            // ends.
            Main.NativeInterface.Video.FetchRewardedVideo();
        }

        // Set last because the cost setter writes to gumballPriceText and PlayerPrefs; the
        // starting values are used when nothing has been saved yet.
        CurrentGumballCost = PlayerPrefs.GetInt("GumballPrice", startingGumballCost);
        CurrentGumballClicks = PlayerPrefs.GetInt("GumballClicks", startingGumballClicks);
    }

    private void LateInit()
    {
        characterSelection.Init();

        MonoSingleton<BackgroundSelection>.Instance.Init();

        // Init has finished by now, so the splash screen is completed and hidden only after the
        // saved data has been loaded.
        StartCoroutine(LoadingBarFill());
    }

    /// <summary>
    /// Advances the native splash progress each frame from 70 upward and hides the splash after 0.3
    /// s. Progress is Timer divided by 0.3 and clamped to at most 0.3, so the reported value rises
    /// from 70 to 100 and then stays there: at Timer 0.06 s it reports 90, and from about 0.09 s on
    /// it reports 100.
    /// </summary>
    private IEnumerator LoadingBarFill()
    {
        float LoadingTime = .3f;
        while (Timer < LoadingTime)
        {
            Timer += Time.deltaTime;

            float progress = Timer / LoadingTime;

            Renrebex.Sdk.NativeInterface.SplashScreen.SetProgress(70 + (int)(Mathf.Clamp(progress, 0f, LoadingTime) * 100));

            yield return null;
        }

        //Fade out splashscreen
        if (Timer >= LoadingTime)
        {
            Renrebex.Sdk.NativeInterface.SplashScreen.Hide();
        }

        yield return null;
    }

    /**
     * Init unlocked skins and backgrounds list, from PlayerPrefs or isolated storage
     */
    public void InitGameData()
    {
        // Unlock flags are loaded first (from PlayerPrefs or cloud data), the defaults then force
        // the first character, cloth and background unlocked whatever was stored, and the saved
        // selections are read last.
        if (usePlayerPrefs)
        {
            GetUnlockedCharacters();
            GetUnlockedBackgrounds();
            GetAvailableRewards();
        }
        else
        {
            DebugPrint.Print(">>> Init Game Data...");
            // A missing key reads as 0, so on a first launch no cloud data is read before the key
            // is written.
            gameStarted = PlayerPrefs.GetInt(Application.productName + "_gamestarted") == 1;

            if (gameStarted)
            {
                /* Collect user data OBJECT as JSON string */
                string userData = GameUserData.ReadUserState();
                /* Get user object ( GameUserData struct ) */
                GameUserData.SetUserDataFromJson(userData);
            }

            PlayerPrefs.SetInt(Application.productName + "_gamestarted", 1);
        }

        // This runs after loading so that a stored "locked" flag cannot take the default items
        // away from the player.
        DefaultUnlockedCharacters();
        DefaultUnlockedBackgrounds();
        GetSelectedCharacter();
        GetSelectedClothes();
        GetSelectedBackground();
    }

    /* Call in Main/start */
    public void ShowLeaderboardButton()
    {
        // Both the main-menu and game-over leaderboard buttons follow the age-gate result, so they
        // stay hidden in the editor.
        bool showButton = GetIsAgeGatePassed();
        leaderboardButtonObj.SetActive(showButton);
        leaderboardButtonObjGameOverScreen.SetActive(showButton);
    }

    /**
     * First character and first skin should be always unlocked
     */
    private void DefaultUnlockedCharacters()
    {
        // Requires at least one character with at least one cloth in the list; an empty list
        // throws here.
        unlockedCharacters[0].unlocked = true;
        unlockedCharacters[0].availableClothes[0].unlocked = true;
    }

    /**
     * First background should be always unlocked
     */
    private void DefaultUnlockedBackgrounds()
    {
        unlockedBackgrounds[0].unlocked = true;
    }

    /**
     * Gets stored selected character, from PlayerPrefs
     */
    private void GetSelectedCharacter()
    {
        // Falls back to index 0, the character that is always unlocked, when nothing has been
        // saved.
        selectedCharacter = PlayerPrefs.GetInt(Application.productName + "_selectedChar", 0);
    }

    /**
     * Gets stored selected character clothes, from PlayerPrefs
     */
    private void GetSelectedClothes()
    {
        selectedCloth = PlayerPrefs.GetInt(Application.productName + "_selectedClothes", 0);
    }

    /**
     * Saves selected character and selected skin in PlayerPrefs
     */
    public void SaveSelectedCharacterAndClothes()
    {
        PlayerPrefs.SetInt(Application.productName + "_selectedChar", selectedCharacter);
        PlayerPrefs.SetInt(Application.productName + "_selectedClothes", selectedCloth);
    }

    /**
     * Parses unlocked characters from PlayerPrefs and assigns to the uunlockedCharacterList
     * This method calls GetUnlockedClothesPerCharacter(int characterId), to read the InAppPurchase (IAP) states for all IAP elements - skins and backgrounds
     */
    public void GetUnlockedCharacters()
    {
        // Each character counts as unlocked when its "<productName>_<name>Char" value is above 0;
        // clothes are loaded for every character, locked ones included.
        if (usePlayerPrefs)
        {
            for (int i = 0; i < unlockedCharacters.Count; i++)
            {
                unlockedCharacters[i].unlocked = PlayerPrefs.GetInt(Application.productName + "_" +
                                                                    unlockedCharacters[i].name + "Char", 0) > 0;
                GetUnlockedClothesPerCharacter(i);
            }
        }
    }

    /** 
     * Saves character unlocked state to PlayerPrefs (due the single opportunity there is to restore IAPs
     */
    public void SaveUnlockedCharacters()
    {
        // Writes 1 or 0 per character under the same key GetUnlockedCharacters reads, so list
        // names must stay stable for saves to match.
        if (usePlayerPrefs)
        {
            for (int i = 0; i < unlockedCharacters.Count; i++)
            {
                PlayerPrefs.SetInt(Application.productName + "_" + unlockedCharacters[i].name + "Char",
                    unlockedCharacters[i].unlocked ? 1 : 0);
            }
        }
    }

    /**
     * Read unlocked IAPS, from PlayerPrefs for all existing characters (Angela, Ben, Gento, Ginger and Tina) 
     */
    public void GetUnlockedClothes()
    {
        // Each stored value is a comma-separated flag list and only "1" unlocks. For example,
        // "1,0" with three clothes gives unlocked, locked, locked; an empty string splits into one
        // empty entry, so every cloth stays locked.
        if (usePlayerPrefs)
        {
            for (int i = 0; i < unlockedCharacters.Count; i++)
            {
                string clothesString = PlayerPrefs.GetString(Application.productName + "_" +
                                                       unlockedCharacters[i].name + "_Clothes",
                    string.Empty);
                string[] flags = clothesString.Split(',');

                for (int j = 0; j < unlockedCharacters[i].availableClothes.Count; j++)
                {
                    unlockedCharacters[i].availableClothes[j].unlocked = flags.Length > j && flags[j].Equals("1");
                }
            }
        }
    }

    /**
     * Read unlocked IAPS, from PlayerPrefs for specific character characterID (Angela, Ben, Gento, Ginger and Tina) 
     */
    public void GetUnlockedClothesPerCharacter(int characterId)
    {
        // Uses the same parsing as GetUnlockedClothes but for one character and without the
        // usePlayerPrefs check; characterId must be a valid index into unlockedCharacters.
        string clothesString = PlayerPrefs.GetString(
            Application.productName + "_" + unlockedCharacters[characterId].name + "_Clothes", string.Empty);
        string[] flags = clothesString.Split(',');

        for (int j = 0; j < unlockedCharacters[characterId].availableClothes.Count; j++)
        {
            bool unlocked = false;
            if (flags.Length <= j)
            {
                unlocked = false;
            }
            else
            {
                unlocked = flags[j].Equals("1");
            }

            unlockedCharacters[characterId].availableClothes[j].unlocked = unlocked;
        }
    }

    /**
     * Read unlocked IAPS, for specific character characterID (Angela, Ben, Gento, Ginger and Tina), from string clothesString, loaded from the cloud storage
     */
    public void SetUnlockedClothesPerCharacterFromString(int characterId, string clothesString)
    {
        // Applies a flag string from cloud storage with the same rules; clothesString must not be
        // null, because Split is called on it.
        string[] flags = clothesString.Split(',');

        for (int j = 0; j < unlockedCharacters[characterId].availableClothes.Count; j++)
        {
            bool unlocked = false;
            if (flags.Length <= j)
            {
                unlocked = false;
            }
            else
            {
                unlocked = flags[j].Equals("1");
            }

            unlockedCharacters[characterId].availableClothes[j].unlocked = unlocked;
        }
    }

    /**
     * Get unlocked skin for a specific character (ie. Angela), based on the skin index (ie. 4 - angela's white bunny ears)
     */
    public bool GetClothesStatus(string characterName, int clothId)
    {
        // Looks up the character by name; an unknown name or a locked character gives false for
        // every cloth, and clothId must be a valid index for that character's clothes.
        for (int i = 0; i < unlockedCharacters.Count; i++)
        {
            if (unlockedCharacters[i].name.Equals(characterName))
            {
                if (!unlockedCharacters[i].unlocked)
                {
                    return false;
                }

                return unlockedCharacters[i].availableClothes[clothId].unlocked;
            }
        }

        return false;
    }

    /**
     * On unlock a new skin, save skins status for a specific player (by playerIndex)
     */
    public void SaveClothesStatus(int characterId)
    {
        // Only the character with index characterId is saved, and only while it is unlocked. Each
        // cloth adds "1" or "0" followed by a comma, so flags true, false are saved as "1,0,",
        // which the readers still split into matching positions.
        if (usePlayerPrefs)
        {
            for (int i = 0; i < unlockedCharacters.Count; i++)
            {
                if (i == characterId && unlockedCharacters[i].unlocked)
                {
                    string clothesString = string.Empty;
                    for (int j = 0; j < unlockedCharacters[i].availableClothes.Count; j++)
                    {
                        clothesString += (unlockedCharacters[i].availableClothes[j].unlocked ? "1" : "0") + ",";
                    }

                    clothesString.Trim(',');

                    PlayerPrefs.SetString(
                        Application.productName + "_" + unlockedCharacters[i].name + "_Clothes", clothesString);
                }
            }
        }
    }

    /// <summary>
    /// Builds the same flag string as SaveClothesStatus for cloud storage, and returns null when
    /// the id is out of range or the character is locked.
    /// </summary>
    public string GetClothesStatusString(int characterId)
    {
        for (int i = 0; i < unlockedCharacters.Count; i++)
        {
            if (i == characterId && unlockedCharacters[i].unlocked)
            {
                string clothesString = string.Empty;
                for (int j = 0; j < unlockedCharacters[i].availableClothes.Count; j++)
                {
                    clothesString += (unlockedCharacters[i].availableClothes[j].unlocked ? "1" : "0") + ",";
                }

                clothesString.Trim(',');

                return clothesString;
            }
        }

        return null;
    }

    /**
     * Parse PlayerPrefs unlocked backgrounds and save the to the unlocked backgrounds list
     */
    public void GetUnlockedBackgrounds()
    {
        // Same flag format as clothes, one entry per background position; missing entries stay
        // locked.
        if (!usePlayerPrefs)
        {
            return;
        }

        string backgroundsString = PlayerPrefs.GetString(Application.productName + "_Backgrounds", string.Empty);
        string[] flags = backgroundsString.Split(',');
        for (int i = 0; i < unlockedBackgrounds.Count; i++)
        {
            bool unlocked = false;
            if (flags.Length <= i)
            {
                unlocked = false;
            }
            else
            {
                unlocked = flags[i].Equals("1");
            }

            unlockedBackgrounds[i].unlocked = unlocked;
        }
    }

    /**
     * Populate back from cloud backgrounds
     */
    public void SetUnlockedBackgroundsFromString(string backgroundsString)
    {
        // Cloud-storage counterpart of GetUnlockedBackgrounds, applied whatever the storage mode;
        // backgroundsString must not be null.
        string[] flags = backgroundsString.Split(',');
        for (int i = 0; i < unlockedBackgrounds.Count; i++)
        {
            bool unlocked = false;
            if (flags.Length <= i)
            {
                unlocked = false;
            }
            else
            {
                unlocked = flags[i].Equals("1");
            }

            unlockedBackgrounds[i].unlocked = unlocked;
        }
    }

    /**
     * Populate back from cloud backgrounds
     */
    public string GetUnlockedBackgroundsString()
    {
        // Builds the flag string for cloud storage in the same format SaveBackgroundStatus writes,
        // whatever the storage mode.
        string backgroundsString = string.Empty;
        for (int i = 0; i < unlockedBackgrounds.Count; i++)
        {
            backgroundsString += (unlockedBackgrounds[i].unlocked ? "1" : "0") + ",";
        }

        backgroundsString.Trim(',');
        return backgroundsString;
    }

    /**
     * On new background unlocked, save to PlayerPrefs the backgrounds unlocked status list
     */
    public void SaveBackgroundStatus()
    {
        // Every background position is written each time, so the string's length follows
        // unlockedBackgrounds.Count.
        if (!usePlayerPrefs)
        {
            return;
        }

        string backgroundsString = string.Empty;
        for (int i = 0; i < unlockedBackgrounds.Count; i++)
        {
            backgroundsString += (unlockedBackgrounds[i].unlocked ? "1" : "0") + ",";
        }

        backgroundsString.Trim(',');

        PlayerPrefs.SetString(Application.productName + "_Backgrounds", backgroundsString);
    }

    /**
     * Gets stored selected background, from PlayerPrefs
     */
    private void GetSelectedBackground()
    {
        // Falls back to index 0, the background that is always unlocked.
        selectedBackground = PlayerPrefs.GetInt(Application.productName + "_selectedBackground", 0);
    }

    /**
     * Saves selected background in PlayerPrefs
     */
    public void SaveSelectedBackground()
    {
        PlayerPrefs.SetInt(Application.productName + "_selectedBackground", selectedBackground);
    }

    /**
     * Load from player prefs available rewards count
     */
    private void GetAvailableRewards()
    {
        // Missing keys give a count of 0 for each power-up.
        if (!usePlayerPrefs)
        {
            return;
        }

        rocketPowerUpCount = PlayerPrefs.GetInt(Application.productName + "_PowerUpOne", 0);
        helmetPowerUpCount = PlayerPrefs.GetInt(Application.productName + "_PowerUpTwo", 0);
        doubleCoinsPowerUpCount = PlayerPrefs.GetInt(Application.productName + "_PowerUpThree", 0);
    }

    /**
     * Save to player prefs available rewards count
     */
    public void SaveAvailableRewards()
    {
        // Called after every power-up use through DecreasePowerUp, so counts survive a restart in
        // PlayerPrefs mode.
        if (!usePlayerPrefs)
        {
            return;
        }

        PlayerPrefs.SetInt(Application.productName + "_PowerUpOne", rocketPowerUpCount);
        PlayerPrefs.SetInt(Application.productName + "_PowerUpTwo", helmetPowerUpCount);
        PlayerPrefs.SetInt(Application.productName + "_PowerUpThree", doubleCoinsPowerUpCount);
    }

    /// <summary>
    /// The notifier shows only when the price has moved off its starting value and the coins cover
    /// it: with a start price of 10 and a cost of 15, 20 coins show it, 12 coins hide it, and a
    /// cost of 10 hides it whatever the balance. It runs from the coins setter, so a price change
    /// alone does not refresh it.
    /// </summary>
    private void UpdateGumballNotifier()
    {
        bool show = currentGumballCost != startingGumballCost && !(currentGumballCost > currentCoins);
    
        foreach (var notifier in gumballNotifier)
        {
            notifier.SetActive(show);
        }
    }
    #endregion

    #region GAME-FLOW CONTROL

    /**
     * Pause the game, stop game physics
     */
    public void PauseGame()
    {
        // Status goes to Menu so Update and other status checks treat the game as stopped; the
        // player body keeps its velocity for later, then loses velocity and gravity so it stays in
        // place without changing Time.timeScale.
        Singleton<Events>.Instance.GameplayStatus = GameplayStatus.Menu;

        Rigidbody2D playerBody = GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody2D>();
        playerVelocityTemp = playerBody.velocity;

        playerBody.velocity = Vector2.zero;
        playerBody.gravityScale = 0;
    }

    /**
     * Unpause the game, start game physics
     */
    public void UnPauseGame()
    {
        // Only starts the countdown animation; physics and status come back in
        // UnPauseAfterCountDown, which OnCountdownOver calls.
        ingameAnimator.Play("CountdownAfterPause");
    }

    /**
     * Unpause the game, start game physics
     */
    public void UnPauseAfterCountDown()
    {
        // Velocity comes back from the value PauseGame saved, and gravity from PlayerJump's
        // gravityScale field, not from the 1 that ResetPlayer sets.
        PauseButton.interactable = true;
        Singleton<Events>.Instance.GameplayStatus = GameplayStatus.Game;

        cakePiecesSpawner.spawn = true;

        Rigidbody2D playerBody = GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody2D>();
        playerBody.velocity = playerVelocityTemp;
        playerBody.gravityScale = playerBody.GetComponent<PlayerJump>().gravityScale;

        MonoSingleton<UIManager>.Instance.Switch(Layer.GameOver, UIAction.Hide);
        MonoSingleton<UIManager>.Instance.Switch(Layer.SecondChance, UIAction.Hide);
        MonoSingleton<UIManager>.Instance.Switch(Layer.Pause, UIAction.Hide);
        MonoSingleton<UIManager>.Instance.Switch(Layer.Ingame, UIAction.Show);
    }

    /// <summary>
    /// ResetGame calls this before the countdown finishes, so the status is already Game while the
    /// countdown plays.
    /// </summary>
    public void StartGame()
    {
        Singleton<Events>.Instance.GameplayStatus = GameplayStatus.Game;
    }

    /* Resets score and destroys all cakes */
    public void ResetGame(bool continueGame = false)
    {
        // After GameOverCoroutine has set gameOver, a continue request is dropped; only a new game
        // clears the flag.
        if (gameOver && continueGame)
        {
            DebugPrint.Print("reset called twice");
            return;
        }

        DebugPrint.Print(continueGame ? "CONTINUE GAME" : "NEW GAME");

        /* Toggle power ups on the run or new game */
        foreach (Button button in bonusButtons)
        {
            // Power-up buttons are shown for a new game and hidden when a round is continued.
            button.gameObject.SetActive(!continueGame);
        }

        PauseButton.interactable = false;
        mainCamera.GetComponent<CameraFollowPlayer>().ZoomIn(false);
        // The high score is copied before play so GameOverCoroutine can tell whether this round
        // beat it.
        lastHighScore = highScore;
        currentDifficulty = 1;
        StartGame();
        doubleCoinsEnabled = false;
        rocketPowerUpSelected = false;
        secondChance = false;
        doubleCoins = false;
        cakePiecesSpawner.spawn = false;
        cakePiecesSpawner.lastSpawnedCakePieceObj = null;
        cakePiecesSpawner.ResetSpawner();

        // Background music is started again only when the SoundManager has no child named "Audio:
        // BGMMain".
        if (MonoSingleton<SoundManager>.Instance.AllowMusic)
        {
            Transform bgMusic = MonoSingleton<SoundManager>.Instance.transform
                .Find("Audio: BGMMain");
            if (!bgMusic)
            {
                MonoSingleton<SoundManager>.Instance.Play(
                    "BGMMain", SoundManager.SoundType.Music, true);
                MonoSingleton<SoundManager>.Instance.RestoreSounds();
            }
        }

        // New game: clears per-round counters and the spawner sequence, then places the high-score
        // line and clears every cake and power-up.
        if (!continueGame)
        {
            currentCoinsPerRound = 0;
            highscoreLinePositioned = false;
            gameOver = false;
            secondChanceAvailable = true;
            cakePiecesSpawner.cakesSpawned.Clear();
            cakePiecesSpawner.currentSequenceDirection = 0;

            if (!instance.highscoreLinePositioned)
            {
                // The line is placed only when there is an earlier high score, at the height
                // GetCakeYPos gives for that many cakes above the starting cake's -2.1 offset.
                if (highScore > 0)
                {
                    float yOffset = -2.1f; // Starting Cake

                    instance.highscoreLinePositioned = true;
                    cakePiecesSpawner.highScoreLineObj.transform.position =
                        new Vector3(0, cakePiecesSpawner.GetCakeYPos(highScore, yOffset));
                    // Both triggers are cleared before "Reset" is set, so a "Ribbon" trigger left
                    // over from the last round cannot fire.
                    cakePiecesSpawner.highScoreLineObj.GetComponent<Animator>().ResetTrigger("Ribbon");
                    cakePiecesSpawner.highScoreLineObj.GetComponent<Animator>().ResetTrigger("Reset");
                    cakePiecesSpawner.highScoreLineObj.GetComponent<Animator>().SetTrigger("Reset");
                    /* when started from second run show ribbon */
                    RibbonAnimate.animate = true;
                }
            }

            // A full refresh, so each button also becomes interactable only when its count is
            // above zero.
            UpdatePowerUpButtons();
            DestroyAllMovingCakes();
            DestroyAllPowerUps();
            DestroyAllFixedCakes();
        }
        else
        {
            // Continue: the stacked cakes stay in place; a new rewarded video is fetched and only
            // moving cakes and power-ups are removed.
            ingameAnimator.Play("CountdownAfterPause");

            if (Main.NativeInterface)
            {
                Main.NativeInterface.Video.FetchRewardedVideo();
            }

            for (int i = 0; i < cakePiecesSpawner.fixedCakesContainer.childCount; i++)
            {
                CakePiece child = cakePiecesSpawner.fixedCakesContainer.GetChild(i).
                    GetComponent<CakePiece>();
                child.reachedDestination = false;
            }

            // Marked as placed so a continued round keeps the line where it already is.
            highscoreLinePositioned = true;
            DestroyAllMovingCakes();
            DestroyAllPowerUps();
        }

        // The highest fixed cake is found by y position (the last child is the first guess), and
        // the player is placed above it at its height plus one and a half gaps. For example, top
        // at y 5, height 1 and gap 2 put the player at 5 + 1 + 2 + 1 = 9, and the spawner's
        // lastPosition half a gap higher at 10.
        if (continueGame && cakePiecesSpawner.fixedCakesContainer.childCount > 0)
        {
            Transform top = cakePiecesSpawner.fixedCakesContainer.GetChild(
                cakePiecesSpawner.fixedCakesContainer.childCount - 1);
            for (int i = 0; i < cakePiecesSpawner.fixedCakesContainer.childCount; i++)
            {
                Transform child = cakePiecesSpawner.fixedCakesContainer.GetChild(i);
                if (child.position.y > top.position.y)
                {
                    top = child;
                }
            }

            _player.transform.position = new Vector3(0,
                top.position.y + cakePiecesSpawner.GetCakeHeight(top.gameObject) +
                cakePiecesSpawner.spaceBetweenCakePieces,
                _player.startPosition.z)
                                        + new Vector3(0, cakePiecesSpawner.spaceBetweenCakePieces * 0.5f, 0);

            cakePiecesSpawner.lastPosition = _player.transform.position +
                                             new Vector3(0, cakePiecesSpawner.spaceBetweenCakePieces * 0.5f, 0);
        }
        else
        {
            // A new game, or a continue with no cakes left, starts from the player's start
            // position with the spawn counter at 0.
            cakePiecesSpawner.spawnedCounter = 0;
            DestroyAllFixedCakes();
            _player.transform.position = new Vector3(0, _player.startPosition.y, _player.startPosition.z);
            cakePiecesSpawner.lastPosition = new Vector3(0, _player.startPosition.y, _player.startPosition.z)
                                             + new Vector3(0, cakePiecesSpawner.spaceBetweenCakePieces * 0.5f, 0);
        }

        // Called without arguments, so the player plays "PlayerIdle" and not "StartIdle".
        ResetPlayer();

        mainCamera.GetComponent<CameraFollowPlayer>().ResetCameraPosition();

        CameraFollowPlayer.follow = true;

        // This ends on the in-game layer whichever overlay was open before.
        MonoSingleton<UIManager>.Instance.Switch(Layer.GameOver, UIAction.Hide);
        MonoSingleton<UIManager>.Instance.Switch(Layer.SecondChance, UIAction.Hide);
        MonoSingleton<UIManager>.Instance.Switch(Layer.Pause, UIAction.Hide);
        MonoSingleton<UIManager>.Instance.Switch(Layer.Ingame, UIAction.Show);
    }

    /// <summary>
    /// Setting the score through the property also refreshes the score label.
    /// </summary>
    public void ResetCurrentScore()
    {
        currentScore = 0;
    }

    /* Called on GameOver or when reset a new round to reset player to idle position and stop physics */
    private void ResetPlayer(bool startIdle = false)
    {
        // Clears every power-up effect and sets the body back to gravity 1, locked X position, no
        // rotation and no drag, so the next round starts from the same physics state.
        _player.SetMirrored(false);
        _player.SetInvincibility(false, false);
        _player.SetSuperJump(false);
        doubleCoinsEnabled = false;

        Rigidbody2D playerBody = _player.GetComponent<Rigidbody2D>();
        playerBody.gravityScale = 1;
        playerBody.constraints = RigidbodyConstraints2D.FreezePositionX;
        playerBody.freezeRotation = true;
        playerBody.drag = 0.0f;

        playerBody.velocity = Vector2.zero;
        PlayerJump.grounded = true;
        PlayerJump.jumping = false;
        _player.pushed = false;
        CakePiece.pushed = false;
        _player.GetComponent<Collider2D>().isTrigger = false;

        _player.DisableEffects();
        _player.SetMirrored(false);

        Animator playerAnimator = _player.GetComponent<Animator>();
        if (startIdle)
        {
            playerAnimator.Play("StartIdle");
        }
        else
        {
            playerAnimator.Play("PlayerIdle");
        }

        playerAnimator.SetBool("StaggerLeft", false);
        playerAnimator.SetBool("StaggerRight", false);

        // Also reset here because GameOverCoroutine and ResetGame both depend on the spawn counter
        // starting again from zero.
        cakePiecesSpawner.spawnedCounter = 0;
    }

    /// <summary>
    /// PowerUps.None, or any type not listed, is never available.
    /// </summary>
    public bool IsPowerUpAvailable(PowerUps powerUpType)
    {
        switch (powerUpType)
        {
            case PowerUps.SuperJump:
                return rocketPowerUpCount > 0;
            case PowerUps.Invincibility:
                return helmetPowerUpCount > 0;
            case PowerUps.DoubleCoins:
                return doubleCoinsPowerUpCount > 0;
        }

        return false;
    }

    /// <summary>
    /// Ids outside 0 to 2 change no count but still refresh the labels and save. Only the labels
    /// are refreshed here, so the buttons' interactable state stays as it was.
    /// </summary>
    public void DecreasePowerUp(int powerUpId)
    {
        switch (powerUpId)
        {
            case 0:
                rocketPowerUpCount--;
                break;
            case 1:
                helmetPowerUpCount--;
                break;
            case 2:
                doubleCoinsPowerUpCount--;
                break;
        }

        UpdatePowerUpButtons(true);

        SaveAvailableRewards();
    }

    /* When a power up button is pressed */
    public void UsePowerUp(int powerUpId)
    {
        // The count drops before the effect is applied; the rocket only sets a flag, and super
        // jump begins when OnCountdownOver runs.
        DecreasePowerUp(powerUpId);

        switch (powerUpId)
        {
            case 0:
                rocketPowerUpSelected = true;
                break;
            case 1:
                _player.SetInvincibility(true, false);
                break;
            case 2:
                doubleCoinsEnabled = true;
                break;
        }
    }

    /* Update power up on button for the button text*/
    private void UpdatePowerUpButtons(bool updateOnlyText = false)
    {
        // With updateOnlyText false, each button is also made interactable only while its power-up
        // count is above zero; a button index above 2 keeps type None and is disabled.
        for (int i = 0; i < bonusButtons.Length; i++)
        {
            PowerUps type = PowerUps.None;
            switch (i)
            {
                case 0:
                    type = PowerUps.SuperJump;
                    bonusButtons[i].transform.Find("Text").GetComponent<Text>().text =
                        rocketPowerUpCount.ToString();
                    break;
                case 1:
                    type = PowerUps.Invincibility;
                    bonusButtons[i].transform.Find("Text").GetComponent<Text>().text =
                        helmetPowerUpCount.ToString();
                    break;
                case 2:
                    type = PowerUps.DoubleCoins;
                    bonusButtons[i].transform.Find("Text").GetComponent<Text>().text =
                        doubleCoinsPowerUpCount.ToString();
                    break;
            }

            if (!updateOnlyText)
            {
                if (IsPowerUpAvailable(type))
                {
                    bonusButtons[i].interactable = true;
                }
                else
                {
                    bonusButtons[i].interactable = false;
                }
            }
        }
    }

    /**
     * Return character name based on the index passed as parameter
     */
    public string GetCharacterName(int characterId)
    {
        // Any id outside 0 to 4 returns the same name as id 0.
        switch (characterId)
        {
            case 0:
                return "Tom";
            case 1:
                return "Angela";
            case 2:
                return "Ben";
            case 3:
                return "Hank";
            case 4:
                return "Ginger";
            default:
                return "Tom";
        }
    }

    public void SetSecondChanceAvailability(bool available)
    {
        secondChanceAvailable = available;
    }

    /// <summary>
    /// Adds the round's coins a second time, so 30 collected this round become 60 in total gained
    /// from it.
    /// </summary>
    public void DoubleLastRoundCoins()
    {
        currentCoins += currentCoinsPerRound;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays the same while this loop
    /// runs and every child is visited.
    /// </summary>
    public void DestroyAllMovingCakes()
    {
        for (int i = 0; i < cakePiecesSpawner.movingCakesContainer.childCount; i++)
        {
            Destroy(cakePiecesSpawner.movingCakesContainer.GetChild(i).gameObject);
        }
    }

    public void DestroyAllFixedCakes()
    {
        for (int i = 0; i < cakePiecesSpawner.fixedCakesContainer.childCount; i++)
        {
            Destroy(cakePiecesSpawner.fixedCakesContainer.GetChild(i).gameObject);
        }
    }

    public void DestroyAllPowerUps()
    {
        for (int i = 0; i < cakePiecesSpawner.powerUpsContainer.childCount; i++)
        {
            Destroy(cakePiecesSpawner.powerUpsContainer.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Resuming comes first; the score is cleared only for a fresh round, and a selected rocket
    /// turns into super jump once.
    /// </summary>
    public void OnCountdownOver(bool resetCurrentScore = true)
    {
        UnPauseAfterCountDown();
        if (resetCurrentScore)
        {
            ResetCurrentScore();
        }

        if (rocketPowerUpSelected)
        {
            _player.SetSuperJump(true);
        }

        rocketPowerUpSelected = false;
    }

    public void SecondChance()
    {
        StartCoroutine(ShowSecondChanceScreen());
    }

    public void GameOver(bool showInterstitial = true)
    {
        StartCoroutine(GameOverCoroutine(showInterstitial));
    }

    #endregion
    
    
    /// <summary>
    /// Chooses between the continue offer, the double-coins offer and the game-over screen. The
    /// camera stops following only while a second chance is still available, and the cake that
    /// ended the round has its "Cake" child hidden straight away.
    /// </summary>
    public IEnumerator ShowSecondChanceScreen(GameObject cakeObj = null, float timeout = .2f)
    {
        DebugPrint.Print("second chance " + Singleton<Events>.Instance.GameplayStatus);

        CameraFollowPlayer.follow = !instance.secondChanceAvailable;

        if (cakeObj)
        {
            cakeObj.transform.Find("Cake").gameObject.SetActive(false);
        }

        // In the editor a rewarded video counts as loaded, so the offers can be tested without the
        // native SDK.
        if ((Main.NativeInterface && Main.NativeInterface.Video.IsRewardedVideoLoaded())
            || Application.isEditor)
        {
            if (instance.secondChanceAvailable)
            {
                if (cakeObj)
                {
                    Destroy(cakeObj);
                }

                MonoSingleton<UIManager>.Instance.Switch(Layer.SecondChance, UIAction.Show, 0f);
            }
            else
            {
                MonoSingleton<UIManager>.Instance.Switch(Layer.SecondChance, UIAction.Hide);
                Singleton<Events>.Instance.GameplayStatus = GameplayStatus.Menu;
                // The double-coins offer appears only when coins were collected this round;
                // otherwise the round goes straight to game over.
                if (currentCoinsPerRound > 0)
                {
                    MonoSingleton<UIManager>.Instance.Switch(Layer.DoubleCoins, UIAction.Show, 0f);
                }
                else
                {
                    GameOver();
                }
            }
        }
        else
        {
            DebugPrint.Print("no video loaded going to game over!");
            MonoSingleton<UIManager>.Instance.Switch(Layer.SecondChance, UIAction.Hide);
            GameOver();
        }

        // Moving cakes are removed on every path, including the continue offer.
        instance.DestroyAllMovingCakes();

        yield return null;
    }

    /// <summary>
    /// Marks the round over, swaps UI layers and shows the result animation, then after a short
    /// delay resets the player, cakes and camera to the start, counts the game over and shows an
    /// interstitial or, every tenth time, a rate prompt.
    /// </summary>
    private IEnumerator GameOverCoroutine(bool showInterstitial = true)
    {
        gameOver = true;

        DebugPrint.Print("game over " + Singleton<Events>.Instance.GameplayStatus);
        Singleton<Events>.Instance.GameplayStatus = GameplayStatus.Menu;

        /* Disable pause and double coins screens */
        MonoSingleton<UIManager>.Instance.Switch(Layer.DoubleCoins, UIAction.Hide);
        MonoSingleton<UIManager>.Instance.Switch(Layer.DoubleCoinReward, UIAction.Hide);
        MonoSingleton<UIManager>.Instance.Switch(Layer.Pause, UIAction.Hide);
        MonoSingleton<UIManager>.Instance.Switch(Layer.Main, UIAction.Hide);

        /* Stop spawning cakes on game over */
        cakePiecesSpawner.StopCoroutine(cakePiecesSpawner.SpawnCakePieces(2));
        // Clearing the spawner's flag stops new cake pieces from being spawned after the round
        // ends.
        cakePiecesSpawner._spawning = false;

        /* if secondChance was already used, show gameOver screen faster */
        if (!instance.secondChanceAvailable)
        {
            // With no second chance left, the game-over screen appears 1.3 s later.
            yield return new WaitForSeconds(1.3f);
        }
        else
        {
            CameraFollowPlayer.follow = true;
        }

        MonoSingleton<UIManager>.Instance.Switch(Layer.Ingame, UIAction.Hide);
        MonoSingleton<UIManager>.Instance.Switch(Layer.GameOver, UIAction.Show, 0f);
        ShowLeaderboardButton();

        string animation = "FadeIn";
        // Beating the copy taken in ResetGame selects the new-highscore animation and submits the
        // score.
        if (lastHighScore < highScore)
        {
            animation = "FadeInNewHighscore";
            SubmitLeaderboardScore(highScore);
        }

        /**
         * This will only commit user data request immediate, but delay is introduced on consecutive requests
         * Here we sync again the data just to write
         */
        GameUserData.OnlyCommitUserData();

        /**
         * This is as a added protection, the commit should work, but in some cases the process to commit userdata
         * stopped propably because of bad internet connection
         * We sync only once in 15 games
         */
        if (currentGameOverCounter % 15 == 0)
        {
            // Uses the count from before this game over's increment, so the sync runs when the
            // counter was 0, 15, 30 and so on.
            GameUserData.OnlySyncUserData();
        }

        Singleton<LayerManager>.Instance.GetLayerEntry(Layer.GameOver)
            .LayerConfig.transform.GetChild(0).GetComponent<Animator>().Play(animation);

        // Waiting briefly lets the game-over animation start before the scene is reset behind it.
        yield return new WaitForSeconds(0.13f);
        mainCamera.GetComponent<CameraFollowPlayer>().ZoomIn(true);
        ResetPlayer(true);
        CakePiece.pushed = false;
        cakePiecesSpawner.spawnedCounter = 0;
        DestroyAllFixedCakes();
        DestroyAllMovingCakes();
        DestroyAllPowerUps();

        _player.transform.position = new Vector3(0, _player.startPosition.y, _player.startPosition.z);
        _player.GetComponent<Animator>().Play("PlayerIdle");

        cakePiecesSpawner.lastPosition = _player.transform.position;
        mainCamera.GetComponent<CameraFollowPlayer>().ResetCameraPosition();

        // Saved right away so the 15- and 10-game cadences carry over between launches.
        currentGameOverCounter++;
        PlayerPrefs.SetInt(Application.productName + "_GameOverCounter", currentGameOverCounter);

        /* Start loading ads for better performance */
        if (Main.NativeInterface)
        {
            Main.NativeInterface.Video.FetchRewardedVideo();
        }

        // showInterstitial is false when the game over comes from the double-coins reward; in that
        // case the rate prompt is shown when the new count is a multiple of 10, such as 10 or 20.
        if (showInterstitial)
        {
            /* Wait for use to rate bonus coins gained */
            if (Application.platform.Equals(RuntimePlatform.IPhonePlayer))
            {
                // On iOS the interstitial waits for as long as the double-coins flag stays set.
                while (instance.doubleCoins)
                {
                    yield return null;
                }
            }

            ShowInterstitial();
        }
        else
        {
            if (currentGameOverCounter % 10 == 0)
            {
                ShowRateThisApp();
            }
        }

        yield return null;
    }

    #region SDK Methods

    public void ShowInterstitial()
    {
        // Like the other SDK wrappers, this does nothing in the editor or when no native interface
        // exists.
        if (Application.isEditor || !Main.NativeInterface) return;

        DebugPrint.Print(">>> ShowInterstitial ");
        Main.NativeInterface.Video.ShowInterstitial();
    }

    public void ShowRewardedVideo()
    {
        // Both offer layers are hidden before the video request on every path.
        MonoSingleton<UIManager>.Instance.Switch(Layer.SecondChance, UIAction.Hide);
        MonoSingleton<UIManager>.Instance.Switch(Layer.DoubleCoins, UIAction.Hide);

        DebugPrint.Print(">>> ShowRewardedVideo ");
        // The editor grants rewards at once: a second chance continues the round and double coins
        // adds the round's coins then ends the game without an interstitial; if both flags are
        // set, both happen. On a device the video is shown only when one is loaded.
        if (Application.isEditor || !Main.NativeInterface)
        {
            if (secondChance)
            {
                ResetGame(true);
            }

            if (doubleCoins)
            {
                DoubleLastRoundCoins();
                GameOver(false);
            }

            return;
        }
        else
        {
            if (Main.NativeInterface.Video.IsRewardedVideoLoaded())
            {
                DebugPrint.Print(">>> Rewarded video Loaded ");
                Main.NativeInterface.Video.ShowRewardedVideo();
            }
        }
    }

    public void ShowSettings()
    {
        if (Application.isEditor || !Main.NativeInterface) return;

        DebugPrint.Print(">>> Show Settings...");
        Main.NativeInterface.Application.ShowSettings();
    }

    public void RestoreInAppPurchases()
    {
        if (Application.isEditor || !Main.NativeInterface) return;

        DebugPrint.Print(">>> RestoreInAppPurchases ");
        Main.NativeInterface.Store.RestoreInAppPurchases();
    }

    public void PurchaseIap()
    {
        if (Application.isEditor || !Main.NativeInterface) return;

        DebugPrint.Print(">>> PurchaseIap ");
        Main.NativeInterface.Store.BuyRemoveAdsInAppPurchase();
    }

    public void ShowAdBanner()
    {
        if (Application.isEditor || !Main.NativeInterface) return;

        Main.NativeInterface.Banner.Show();
    }

    public void HideAdBanner()
    {
        if (Application.isEditor || !Main.NativeInterface) return;

        Main.NativeInterface.Banner.Hide();
    }

    public void ShowRateThisApp()
    {
        if (Application.isEditor || !Main.NativeInterface) return;

        DebugPrint.Print(">>> Show rate This app");
        Main.NativeInterface.Application.ShowRateThisAppIfPossible();
    }

    public void ShowLeaderboard()
    {
        if (Application.isEditor || !Main.NativeInterface) return;

        DebugPrint.Print(">>> ShowLeaderboard ");
        Main.NativeInterface.Application.ShowLeaderboard(Application.platform == RuntimePlatform.IPhonePlayer ? leaderboardIdIOS : leaderboardIdAndroid);
    }

    /// <summary>
    /// Static, so it can run without the instance; platforms other than Android and iOS send an
    /// empty id.
    /// </summary>
    public static void SubmitLeaderboardScore(int highScore)
    {
        if (Application.isEditor || !Main.NativeInterface) return;

        DebugPrint.Print(">>> SubmitLeaderboardScore ");

        string leaderboardId = string.Empty;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                leaderboardId = leaderboardIdAndroid;
                break;
            case RuntimePlatform.IPhonePlayer:
                leaderboardId = leaderboardIdIOS;
                break;
        }

        Main.NativeInterface.Application.SubmitLeaderboardScore(leaderboardId, highScore);
    }

    public void ShowFacebookPage()
    {
        GameUserData.OpenFacebookPage();
    }

    /* May need to be called when resuming the game */
    public bool GetMusicEnabled()
    {
        // The editor and runs without a native interface use the inspector test flags.
        if (Application.isEditor || !Main.NativeInterface)
            return editorMusicEnabled;

        return Main.NativeInterface.Application.GetMusicEnabled();
    }

    public bool GetSfxEnabled()
    {
        if (Application.isEditor || !Main.NativeInterface)
            return editorSoundEnabled;

        return Main.NativeInterface.Application.GetSfxEnabled();
    }

    /// <summary>
    /// Re-applies music and sound-effect settings and starts background music if it is allowed and
    /// not playing. Any exception is caught and ignored, so steps after a failing call are skipped
    /// for that poll.
    /// </summary>
    public void UpdateMusicAndSfxStatus()
    {
        try
        {
            MonoSingleton<SoundManager>.Instance.EnableDisableSound(SoundManager.SoundType.Music, GetMusicEnabled());
            
            if (MonoSingleton<SoundManager>.Instance.AllowMusic)
            {
                Transform bgMusic = MonoSingleton<SoundManager>.Instance.transform
                    .Find("Audio: BGMMain");
                if (!bgMusic)
                {
                    MonoSingleton<SoundManager>.Instance.Play("BGMMain",
                        SoundManager.SoundType.Music, true);
                }
            }

            MonoSingleton<SoundManager>.Instance.EnableDisableSound(SoundManager.SoundType.Soundeffect, GetSfxEnabled());
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Returns false in the editor and without a native interface, which hides the leaderboard
    /// buttons.
    /// </summary>
    public bool GetIsAgeGatePassed()
    {
        if (Application.isEditor || !Main.NativeInterface)
            return false;

        return Main.NativeInterface.Application.IsAgeGatePassed();
    }

    /// <summary>
    /// Writes the labels directly without the setters, so nothing is saved and the gumball notifier
    /// is not refreshed; both labels must already be assigned.
    /// </summary>
    public void UpdateUserDataUIText()
    {
        highScoreText.text = highScore.ToString();
        coinsText.text = currentCoins.ToString();
    }

    #endregion SDK Methods

    /// <summary>
    /// Only the coin setter saves and updates UI; power-up counts and unlock flags change in memory
    /// until the matching save methods run.
    /// </summary>
    public void UnlockEverything()
    {
        currentCoins = 9999;
        rocketPowerUpCount = 10;
        helmetPowerUpCount = 10;
        doubleCoinsPowerUpCount = 10;

        for (int i = 0; i < unlockedCharacters.Count; i++)
        {
            unlockedCharacters[i].unlocked = true;

            for (int j = 0; j < unlockedCharacters[i].availableClothes.Count; j++)
            {
                unlockedCharacters[i].availableClothes[j].unlocked = true;
            }
        }

        for (int j = 0; j < unlockedBackgrounds.Count; j++)
        {
            unlockedBackgrounds[j].unlocked = true;
        }
    }

    /* When game is pause or stopped */
    void OnApplicationPause(bool pauseStatus)
    {
        // Time.timeScale goes to 0 while the app is paused and back to the stored value on resume.
        if (pauseStatus)
        {
            /*
             * changed to TimeScale to access the current Time. We need to keep the coroutines after the app loses
             * the focus, otherwise the application will pause
             */
            currentTimeScale = Time.timeScale;
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = currentTimeScale;
        }

        // This runs on both pause and resume: during gameplay it freezes the player and shows the
        // pause layer, so a round never continues on its own after focus returns.
        if (Singleton<Events>.Instance.GameplayStatus.Equals(GameplayStatus.Game))
        {
            PauseGame();
            MonoSingleton<UIManager>.Instance.Switch(Layer.Pause, UIAction.Show);
        }
    }
    /* Fix player from pushing on other new game */
    public void MovePlayerToStartPosition()
    {
        // Does nothing when Init has not found the player yet.
        if (!_player)
        {
            return;
        }

        _player.transform.position = new Vector3(0, _player.startPosition.y, _player.startPosition.z);
    }

    public void OnlySyncUserData()
    {
        GameUserData.OnlySyncUserData();
    }

    /// <summary>
    /// Saves the flag and clears both gates that hold gameplay and clicks while the tutorial runs.
    /// </summary>
    public void SetTutorialAsShowned()
    {
        PlayerPrefs.SetInt($"{Application.productName}_TutorialShowned", 1);
        CakePiece.gamePausedForTutorial = false;
        ClickableArea.clickDisabled = false;
        tutorialShowned = true;
    }
}
