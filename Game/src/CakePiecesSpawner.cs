/*
 * Builds a rising stack of moving cake pieces above the player and paces their release during
 * play. A coroutine keeps a small pool of pre-built, inactive pieces and picks each piece's
 * prefab, side and speed from the current difficulty entry. Each piece is stacked one piece-height
 * above the previous one. On each pass the coroutine either releases one piece or, when a power-up
 * roll succeeds, places a power-up and pauses, then waits for the last released piece to travel.
 * The spawn property starts the coroutine, the _spawning flag keeps a second run from starting,
 * and a separate coroutine handles spawning while the player super-jumps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TinyRoar.Framework;

public class CakePiecesSpawner : MonoBehaviour
{
    /// <summary>
    /// When set, the front queued piece is also pushed onto the player's CalcValues stack each
    /// pass, and its jumped flag is cleared.
    /// </summary>
    public bool autoJump;
    private GameObject _player;
    private PlayerJump _playerJump;

    public Transform fixedCakesContainer;
    public Transform movingCakesContainer;
    public Transform powerUpsContainer;

    [Header("Cake pieces prefab")]
    public GameObject[] cakePiecesPrefabsObj;
    /// <summary>
    /// Pre-built pieces waiting to be released, oldest at index 0; the spawn loops refill it up to
    /// poolSize and release from the front.
    /// </summary>
    public List<GameObject> poolCakePiecesList = new List<GameObject>();
    public int poolSize = 1;

    /// <summary>
    /// Every instantiated piece, newest at index 0; the main loop destroys entries past
    /// maxCakesOnScreen starting from the end.
    /// </summary>
    public List<GameObject> cakesSpawned = new List<GameObject>();
    public int maxCakesOnScreen = 50;

    /// <summary>
    /// Direction set by SetNextDirection for the next piece; undefined means the side simply flips
    /// from the previous piece.
    /// </summary>
    public CakePiece.Direction chosenDirection = CakePiece.Direction.undefined;

    public float spaceBetweenCakePieces = 0.01f;

    [Space(50)]
    [Header("PowerUps")]
    public GameObject specialObjectInvincibilityObj;
    public GameObject specialObjectSuperJumpObj;
    [Space(50)]
    public GameObject leftAnchorSpawnPos;
    public GameObject rightAnchorSpawnPos;
    /// <summary>
    /// Most recently released piece; its speed bounds the next piece's speed, and its position sets
    /// the wait before the next release.
    /// </summary>
    public GameObject lastSpawnedCakePieceObj;
    public GameObject highScoreLineObj;

    [HideInInspector]
    public CakePiece.Direction lastDirection;
    /// <summary>
    /// Centre of the last queued piece; each new piece is placed one piece-height plus spacing
    /// above its y.
    /// </summary>
    public Vector3 lastPosition;
    /// <summary>
    /// Counts every queued piece; it drives the difficulty thresholds and is reset to the current
    /// score by ResetSpawner.
    /// </summary>
    public int spawnedCounter = 0;
    /// <summary>
    /// Increments per released piece and becomes that piece's sprite sortingOrder, so later pieces
    /// draw above earlier ones.
    /// </summary>
    private int activated = 0;

    /// <summary>
    /// Result of the last power-up roll; either this or forceSpawnSpecialObject makes the next pass
    /// place a power-up instead of releasing a piece.
    /// </summary>
    public bool spawnSpecialObject = false;
    public bool forceSpawnSpecialObject = false;
    public float cakeSpeedDuringsuperJump = 7;

    /// <summary>
    /// True while SpawnCakePieces is running; the setter and the coroutine both read it to keep to
    /// one run at a time.
    /// </summary>
    public bool _spawning = false;
    private bool _spawn = false;
    public bool spawn
    {
        // Setting true starts SpawnCakePieces after a 2-second delay, but only when no run is
        // active and the status is Game. In every other case, including setting true while a run
        // is already active, the flag ends up false, which makes a running loop stop at its next
        // check.
        set
        {
            _spawn = value;
            if (value && !_spawning)
            {
                if (Singleton<Events>.Instance.GameplayStatus.Equals(GameplayStatus.Game))
                {
                    DebugPrint.Print("Cake spawning: " + _spawn + " spawning: " + _spawning);
                    spawnerCoroutine = StartCoroutine(SpawnCakePieces(2));
                }
                else
                {
                    _spawn = false;
                }
            }
            else
            {
                _spawn = false;
            }
        }
        get
        {
            return _spawn;
        }
    }

    public bool noDelayOnSpawner = false;
    public float timeoutBetweenPowerups = 5;
    /// <summary>
    /// Time the last power-up was placed; that pass waits until waitTime seconds have elapsed from
    /// it.
    /// </summary>
    public float startSpawnTimeAfterPowerUpSpawned = 0;
    /// <summary>
    /// Time of the last power-up; a new roll happens only after timeoutBetweenPowerups seconds have
    /// passed since it.
    /// </summary>
    private float currentTimeBetweenPowerups = 0.0f;

    /// <summary>
    /// Index into the difficulty entry's cakeSequence, and the count of pieces already given that
    /// entry's direction; both restart when the difficulty changes.
    /// </summary>
    public int currentSequence = 0;
    public int currentSequenceDirection = 0;
    /// <summary>
    /// Handle of the last started main spawn run; it is static, so all spawner instances share it.
    /// </summary>
    public static Coroutine spawnerCoroutine;

    private void Awake()
    {
        // Player lookup by tag; _playerJump stays null when no such object exists, and the
        // power-up choice checks for that.
        _player = GameObject.FindGameObjectWithTag("Player");
        if (_player)
        {
            _playerJump = _player.GetComponent<PlayerJump>();
        }
        currentTimeBetweenPowerups = 0;
    }

    void Start()
    {
        spawn = true;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Draws a speed for a piece type. Types 0, 1 and 2 select the slow, medium and fast ranges;
    /// any other index leaves both bounds at 0, so the draw yields 0. Score raises only the upper
    /// bound, which is then capped at GlobalMaxCakeSpeed. The rise over the last released piece's
    /// speed is then capped by the difficulty's spawnTimerCake value. For example, with last speed
    /// 3, a draw of 5 and a value of 1, the delta 2 reaches 1, so the speed becomes 4. A last speed
    /// of 0 skips this cap.
    /// </summary>
    private float GetCakePiecesSpeed(int cakePiece)
    {
        float localAddSpeed = GameManager.instance.gameData.GlobalAddSpeedPerScore * GameManager.instance.currentScore;

        float speed = 0;
        float tempMin = 0;
        float tempMax = 0;
        switch (cakePiece)
        {
            case 0:
                tempMin = GameManager.instance.gameData.cakeSlowSpeedMin;
                tempMax = GameManager.instance.gameData.cakeSlowSpeedMax + localAddSpeed;
                break;
            case 1:
                tempMin = GameManager.instance.gameData.cakeMediumSpeedMin;
                tempMax = GameManager.instance.gameData.cakeMediumSpeedMax + localAddSpeed;
                break;
            case 2:
                tempMin = GameManager.instance.gameData.cakeFastSpeedMin;
                tempMax = GameManager.instance.gameData.cakeFastSpeedMax + localAddSpeed;
                break;
        }

        if (tempMax > GameManager.instance.gameData.GlobalMaxCakeSpeed)
        {
            tempMax = GameManager.instance.gameData.GlobalMaxCakeSpeed;
        }

        speed = Random.Range(tempMin, tempMax);

        if (lastSpawnedCakePieceObj != null)
        {
            float LastCakePieceSpeed = lastSpawnedCakePieceObj.GetComponent<CakePiece>().speed;
            if (LastCakePieceSpeed != 0)
            {
                float speedDelta = speed - LastCakePieceSpeed;
                float timeout = GetSpawnerTimeout(GameManager.instance.currentDifficulty);
                if (speedDelta >= timeout)
                {
                    speed = LastCakePieceSpeed + timeout;
                }
            }
        }

        return speed;
    }

    /// <summary>
    /// Picks a random type id from the difficulty entry's cakes list, or 0 when that list is null
    /// or empty. Difficulty is 1-based: level 1 reads entry 0, and values outside the list clamp to
    /// the first or last entry. The helpers below use the same mapping.
    /// </summary>
    private int GetCakePieceType(int difficulty)
    {
        int last = Mathf.Clamp(difficulty - 1, 0, GameManager.instance.gameData.difficultiesList.Count - 1);
        List<int> availableCakes = GameManager.instance.gameData.difficultiesList[last].cakes;

        if (availableCakes != null && availableCakes.Count > 0)
        {
            return availableCakes[Random.Range(0, availableCakes.Count)];
        }
        return 0;
    }

    private float GetSpawnerTimeout(int difficulty)
    {
        int last = Mathf.Clamp(difficulty - 1, 0, GameManager.instance.gameData.difficultiesList.Count - 1);
        return GameManager.instance.gameData.difficultiesList[last].spawnTimerCake;
    }

    private float GetSpawnChancePowerUp(int difficulty)
    {
        int last = Mathf.Clamp(difficulty - 1, 0, GameManager.instance.gameData.difficultiesList.Count - 1);
        return GameManager.instance.gameData.difficultiesList[last].spawnChancePowerUps;
    }

    /// <summary>
    /// Threshold for the power-up type; a roll at or above it picks invincibility.
    /// </summary>
    private float GetHelmetRocketRatio(int difficulty)
    {
        int last = Mathf.Clamp(difficulty - 1, 0, GameManager.instance.gameData.difficultiesList.Count - 1);
        return GameManager.instance.gameData.difficultiesList[last].HelmetVsRocketRatio;
    }

    private int CalculateDifficulty(int currentDifficulty, int currentScore)
    {
        int last = Mathf.Clamp(currentDifficulty - 1, 0, GameManager.instance.gameData.difficultiesList.Count - 1);
        // Difficulty rises by one step only, and only when the number of pieces spawned reaches
        // the current entry's nextDifficulty threshold. It stops at the last entry.
        if (currentDifficulty < GameManager.instance.gameData.difficultiesList.Count
            && spawnedCounter >= GameManager.instance.gameData.difficultiesList[last].nextDifficulty)
        {
            return currentDifficulty + 1;
        }
        return currentDifficulty;
    }

    /// <summary>
    /// Walks the difficulty entry's cakeSequence, giving each entry's direction to duration
    /// consecutive calls. The call that finds an entry used up moves to the next entry but still
    /// leaves undefined, as does every call past the end. For example, entries {left, 2} and
    /// {right, 1} give left, left, undefined, right, undefined, and then undefined onward.
    /// </summary>
    private void SetNextDirection(int currentDifficulty)
    {
        int last = Mathf.Clamp(currentDifficulty - 1, 0, GameManager.instance.gameData.difficultiesList.Count - 1);

        if (currentSequence < GameManager.instance.gameData.difficultiesList[last].cakeSequence.Count)
        {
            if (currentSequenceDirection < GameManager.instance.gameData.difficultiesList[last].cakeSequence[currentSequence].duration)
            {
                chosenDirection = GameManager.instance.gameData.difficultiesList[last].cakeSequence[currentSequence].direction;
                currentSequenceDirection++;
                return;
            }
            else
            {
                currentSequence++;
                currentSequenceDirection = 0;
            }
        }
        chosenDirection = CakePiece.Direction.undefined;
    }

    /// <summary>
    /// Requests a new spawn run, destroys all queued pieces and restarts the piece count from the
    /// current score. Destroying runs backwards so RemoveAt never shifts an index still to be
    /// visited. Released pieces, already parented to the moving container, are left in place.
    /// </summary>
    public void ResetSpawner()
    {
        spawn = true;
        for (int i = poolCakePiecesList.Count - 1; i >= 0; i--)
        {
            var go = poolCakePiecesList[i];
            poolCakePiecesList.RemoveAt(i);
            Destroy(go);
        }
        spawnedCounter = GameManager.instance.currentScore;
    }

    /// <summary>
    /// Y of the given slot in a stack built from the first prefab's Cake sprite height. For
    /// example, height 0.5, spacing 0.01 and position 3 give -2.1 + 3 * 0.51 = -0.57.
    /// </summary>
    public float GetCakeYPos(int position, float startPosition = -2.1f)
    {
        return startPosition + position * (cakePiecesPrefabsObj[0].transform.Find("Cake").GetComponent<SpriteRenderer>().bounds.size.y + spaceBetweenCakePieces);
    }

    /// <summary>
    /// Width and height read the bounds of the Cake child's sprite, so each prefab needs a child
    /// named Cake with a SpriteRenderer, since Transform.Find returns null otherwise.
    /// </summary>
    public float GetCakeWidth(GameObject cakeObj)
    {
        return cakeObj.transform.Find("Cake").GetComponent<SpriteRenderer>().bounds.size.x;
    }

    public float GetCakeHeight(GameObject cakeObj)
    {
        return cakeObj.transform.Find("Cake").GetComponent<SpriteRenderer>().bounds.size.y;
    }

    /// <summary>
    /// Main spawn loop. It returns at once if a run is active or the status isn't Game, then waits
    /// delay seconds. It repeats until spawn goes false or the status leaves Game: refill the pool,
    /// optionally feed the auto jump, then either place a power-up and pause or release the front
    /// piece, and finally wait for that piece to travel. _spawning is cleared at the end so the
    /// spawn setter can start a new run.
    /// </summary>
    public IEnumerator SpawnCakePieces(float delay = 2f)
    {
        if (_spawning)
        {
            yield break;
        }
        _spawning = true;

        // The body exits in every case, so this acts as a single check rather than a loop.
        while (!Singleton<Events>.Instance.GameplayStatus.Equals(GameplayStatus.Game))
        {
            _spawning = false;
            yield break;
        }

        yield return new WaitForSeconds(delay);

        noDelayOnSpawner = false;
        while (spawn && Singleton<Events>.Instance.GameplayStatus.Equals(GameplayStatus.Game))
        {
            // -------------- SPAWNING PIECES -------------- //
            while (poolCakePiecesList.Count < poolSize)
            {
                // The type id is clamped into the prefab array, so ids beyond it reuse the last
                // prefab.
                int randomCakePiece = Mathf.Clamp(GetCakePieceType(GameManager.instance.currentDifficulty), 0, cakePiecesPrefabsObj.Length - 1);
                GameObject nextCakePrefabObj = cakePiecesPrefabsObj[randomCakePiece];
                SetNextDirection(GameManager.instance.currentDifficulty);

                // An undefined sequence direction flips the previous piece's side, so unscripted
                // stretches alternate left and right.
                if (!chosenDirection.Equals(CakePiece.Direction.undefined))
                {
                    lastDirection = chosenDirection;
                }
                else
                {
                    lastDirection = lastDirection.Equals(CakePiece.Direction.left) ? CakePiece.Direction.right : CakePiece.Direction.left;
                }

                Vector3 spawnPos = lastDirection.Equals(CakePiece.Direction.left) ? leftAnchorSpawnPos.transform.position : rightAnchorSpawnPos.transform.position;
                float height = GetCakeHeight(nextCakePrefabObj);
                // The very first piece sits half its height above lastPosition; later ones sit a
                // full height plus spacing above it. From y 0 with height 0.5 and spacing 0.01,
                // pieces land at 0.25, then 0.76, then 1.27.
                spawnPos.y = lastPosition.y + (spawnedCounter == 0 ? height / 2 : height + spaceBetweenCakePieces);
                lastPosition = spawnPos;

                GameObject cakePieceObj = Instantiate(nextCakePrefabObj, spawnPos, Quaternion.identity);
                cakesSpawned.Insert(0, cakePieceObj);

                if (cakesSpawned.Count > maxCakesOnScreen)
                {
                    // Trims from the end so the oldest pieces go first; entries that are already
                    // null are skipped and stay in the list.
                    for (int i = cakesSpawned.Count - 1; i >= maxCakesOnScreen; i--)
                    {
                        if (cakesSpawned[i] != null)
                        {
                            Destroy(cakesSpawned[i]);
                            cakesSpawned.RemoveAt(i);
                        }
                    }
                }

                CakePiece cakePiece = cakePieceObj.GetComponent<CakePiece>();

                cakePiece.spawnedNumber = spawnedCounter;
                cakePiece.currentDirection = lastDirection;
                cakePiece.cakePiecesSpawner = this;
                // The speed is bounded by the last released piece, not the last queued one,
                // because lastSpawnedCakePieceObj changes only on release.
                cakePiece.speed = GetCakePiecesSpeed(randomCakePiece);

                // Queued pieces stay inactive until they reach the front of the pool and are
                // released.
                cakePieceObj.SetActive(false);
                poolCakePiecesList.Add(cakePieceObj);
                spawnedCounter++;

                if (!Singleton<Events>.Instance.GameplayStatus.Equals(GameplayStatus.Game))
                {
                    break;
                }
                // Yielding once per queued piece spreads instantiation over frames.
                yield return null;
            }

            // -------------- AUTO JUMPS -------------- //
            if (autoJump)
            {
                // Auto jump hands the pool's front piece to the player's stack, whether or not
                // this pass releases it.
                _player.GetComponent<CalcValues>().stackObjs.Add(poolCakePiecesList[0]);
                _player.GetComponent<CalcValues>().jumped = false;
            }

            // -------------- SPEICAL OBJECT SPAWN -------------- //
            if (Time.time > currentTimeBetweenPowerups + timeoutBetweenPowerups)
            {
                // A new power-up roll happens only once timeoutBetweenPowerups seconds have passed
                // since the last power-up; otherwise the previous result stands.
                spawnSpecialObject = RandomGenerator.Instance.Next(1, 101) <= GetSpawnChancePowerUp(GameManager.instance.currentDifficulty);
            }
            if (spawnSpecialObject || forceSpawnSpecialObject)
            {
                // Placing a power-up restarts the timeout and clears both request flags.
                currentTimeBetweenPowerups = Time.time;

                forceSpawnSpecialObject = false;
                spawnSpecialObject = false;

                float randomHeight = 1.5f;
                // The power-up goes 1.5 above the top of the piece the player last landed on,
                // which must be set. If that piece has no Cake child, the position instead uses
                // the piece's own sprite half-height plus half a queued piece's height and the
                // spacing.
                Transform lastCakeJumpedOn = PlayerJump.lastCakePieceJumpedOn.transform.Find("Cake");
                Vector3 newPos = PlayerJump.lastCakePieceJumpedOn.transform.position + new Vector3(0, lastCakeJumpedOn ? (lastCakeJumpedOn.GetComponent<SpriteRenderer>().bounds.size.y / 2) + randomHeight
                                    : (PlayerJump.lastCakePieceJumpedOn.GetComponent<SpriteRenderer>().bounds.size.y / 2) + (GetCakeHeight(poolCakePiecesList[0]) / 2 + spaceBetweenCakePieces) + randomHeight, 0);

                GameObject randomCakeObj = poolCakePiecesList[Random.Range(0, poolCakePiecesList.Count)];
                // X and z, and below that the direction, come from a random queued piece, so the
                // power-up enters from that piece's side.
                newPos.x = randomCakeObj.transform.position.x;
                newPos.z = randomCakeObj.transform.position.z;

                float waitTime = 2;

                // A roll at or above HelmetVsRocketRatio picks invincibility, but only if
                // PlayerJump was found and the player isn't already invincible; every other case
                // gives a super jump. Invincibility pauses the loop 5 seconds, a super jump 2.
                if (RandomGenerator.Instance.Next(0, 101) >= GetHelmetRocketRatio(GameManager.instance.currentDifficulty)
                    && _playerJump && !_playerJump.Invincible)
                {
                    waitTime = 5;

                    GameObject specialObject = Instantiate(specialObjectInvincibilityObj, newPos, Quaternion.identity);
                    CakePiece specialCakePiece = specialObject.GetComponent<CakePiece>();

                    specialCakePiece.currentDirection = randomCakeObj.GetComponent<CakePiece>().currentDirection;
                    specialCakePiece.powerUp = PowerUps.Invincibility;
                    specialCakePiece.speed = UnityEngine.Random.Range(GameManager.instance.gameData.invincibilitySpeedMin, GameManager.instance.gameData.invincibilitySpeedMax);
                    specialObject.transform.SetParent(powerUpsContainer);

                    specialCakePiece.spawnedNumber = spawnedCounter;
                }
                else
                {
                    GameObject specialObject = Instantiate(specialObjectSuperJumpObj, newPos, Quaternion.identity);
                    CakePiece specialCakePiece = specialObject.GetComponent<CakePiece>();

                    specialCakePiece.currentDirection = randomCakeObj.GetComponent<CakePiece>().currentDirection;
                    specialCakePiece.powerUp = PowerUps.SuperJump;
                    specialCakePiece.speed = UnityEngine.Random.Range(GameManager.instance.gameData.superJumpSpeedMin, GameManager.instance.gameData.superJumpSpeedMax);
                    specialObject.transform.SetParent(powerUpsContainer);

                    specialCakePiece.spawnedNumber = spawnedCounter;
                }
                startSpawnTimeAfterPowerUpSpawned = Time.time;
                // No piece is released during this pause; the pool's front piece waits for a later
                // pass.
                while (Time.time - startSpawnTimeAfterPowerUpSpawned < waitTime)
                {
                    yield return null;
                }
            }

            else
            {
                // -------------- NORMAL OBJECT SPAWN -------------- //
                activated++;
                lastSpawnedCakePieceObj = poolCakePiecesList[0];
                poolCakePiecesList[0].transform.Find("Cake").GetComponent<SpriteRenderer>().sortingOrder = activated;

                // Difficulty is re-evaluated on each release, and a change restarts the direction
                // sequence from the new entry's start.
                int previousDifficulty = GameManager.instance.currentDifficulty;
                GameManager.instance.currentDifficulty = CalculateDifficulty(GameManager.instance.currentDifficulty, spawnedCounter);
                if (previousDifficulty != GameManager.instance.currentDifficulty)
                {
                    currentSequence = 0;
                    currentSequenceDirection = 0;
                }
                poolCakePiecesList[0].SetActive(true);
                poolCakePiecesList[0].GetComponent<CakePiece>().pieceAge = Time.time;
                poolCakePiecesList[0].transform.SetParent(movingCakesContainer);
                poolCakePiecesList.RemoveAt(0);
            }

            // -------------- WAIT BEFORE SPAWNING NEXT CAKE -------------- //
            float delayTemp = 0;
            // The wait is the time the last released piece needs to cover its current x offset
            // from the moving container's origin, plus 0.1 s. Speed is clamped to at least 1,
            // which also avoids dividing by 0. For example, x = -4 at speed 2 gives 4 / 2 + 0.1 =
            // 2.1 s, and the result never drops below 0.1 s. With no released piece yet, the wait
            // is 0.
            if (lastSpawnedCakePieceObj != null)
            {
                float lastSpawnedCakeDistance = Mathf.Abs(lastSpawnedCakePieceObj.transform.localPosition.x);

                float lastSpawnedCakeTime = lastSpawnedCakeDistance / (Mathf.Clamp(lastSpawnedCakePieceObj.GetComponent<CakePiece>().speed, 1, Mathf.Infinity));
                float thresholdDelta = 0.1f;

                delayTemp = Mathf.Clamp(lastSpawnedCakeTime + thresholdDelta, 0.1f, Mathf.Infinity);
            }

            yield return new WaitForSeconds(delayTemp);

            // The status is checked again after the wait, so a run ends soon after play stops.
            if (!Singleton<Events>.Instance.GameplayStatus.Equals(GameplayStatus.Game))
            {
                break;
            }
        }
        _spawning = false;
    }

    /// <summary>
    /// Spawns pieces during a super jump. Every moving piece is first switched to
    /// cakeSpeedDuringsuperJump. Pieces are then queued on strictly alternating sides and released
    /// one by one, each only after the player has climbed past the next slot. The run ends once
    /// SuperJumpStacksNumber pieces have been released or superJumping goes false, and it checks
    /// neither the gameplay status nor maxCakesOnScreen.
    /// </summary>
    public IEnumerator SpawnCakePiecesDuringSuperJump()
    {
        int stackCount = 0;
        int stacksActivatedCount = 0;

        for (int i = 0; i < movingCakesContainer.childCount; i++)
        {
            movingCakesContainer.GetChild(i).GetComponent<CakePiece>().speed = cakeSpeedDuringsuperJump;
        }

        while (PlayerJump.superJumping)
        {
            // Fallback gap used by the final climb wait when the pool is already full and no piece
            // was queued this pass.
            float height = 1;

            /* --- SPAWNING PIECES --- */
            while (poolCakePiecesList.Count < poolSize)
            {
                int randomCakePiece = Mathf.Clamp(GetCakePieceType(GameManager.instance.currentDifficulty), 0, cakePiecesPrefabsObj.Length - 1);

                GameObject nextCakePrefabObj = cakePiecesPrefabsObj[randomCakePiece];

                lastDirection = lastDirection.Equals(CakePiece.Direction.left) ? CakePiece.Direction.right : CakePiece.Direction.left;

                Vector3 spawnPos = lastDirection.Equals(CakePiece.Direction.left) ? leftAnchorSpawnPos.transform.position : rightAnchorSpawnPos.transform.position;
                height = GetCakeHeight(nextCakePrefabObj);
                spawnPos.y = lastPosition.y + (spawnedCounter == 0 ? height / 2 : height + spaceBetweenCakePieces);
                lastPosition = spawnPos;

                // Holds instantiation until the player's y exceeds the new slot's y plus one more
                // piece height and spacing, so pieces appear as the player rises.
                while (_player.transform.position.y < lastPosition.y + height + spaceBetweenCakePieces)
                {
                    yield return null;
                }

                GameObject cakePieceObj = Instantiate(nextCakePrefabObj, spawnPos, Quaternion.identity);
                cakesSpawned.Insert(0, cakePieceObj);
                CakePiece cakePiece = cakePieceObj.GetComponent<CakePiece>();

                cakePiece.spawnedNumber = spawnedCounter;
                cakePiece.currentDirection = lastDirection;
                cakePiece.cakePiecesSpawner = this;
                // Any speed drawn here is replaced by cakeSpeedDuringsuperJump when the piece is
                // released below.
                if (spawnedCounter > 0)
                {
                    cakePiece.speed = GetCakePiecesSpeed(randomCakePiece);
                }

                cakePieceObj.SetActive(false);
                poolCakePiecesList.Add(cakePieceObj);
                spawnedCounter++;
                stackCount++;

                yield return null;
            }

            /* --- AUTO JUMPS --- */
            if (autoJump)
            {
                _player.GetComponent<CalcValues>().stackObjs.Add(poolCakePiecesList[0]);
                _player.GetComponent<CalcValues>().jumped = false;
            }

            /* --- NORMAL OBJECT SPAWN --- */
            activated++;
            lastSpawnedCakePieceObj = poolCakePiecesList[0];
            CakePiece currentCakePiece = poolCakePiecesList[0].GetComponent<CakePiece>();
            poolCakePiecesList[0].transform.Find("Cake").GetComponent<SpriteRenderer>().sortingOrder = activated;
            currentCakePiece.speed = cakeSpeedDuringsuperJump;
            // Released pieces skip the speed multiplier and move at the fixed super-jump speed.
            currentCakePiece.useMultiplierSpeed = false;
            currentCakePiece.pieceAge = Time.time;
            currentCakePiece.transform.SetParent(movingCakesContainer);
            poolCakePiecesList[0].SetActive(true);
            poolCakePiecesList.RemoveAt(0);
            stacksActivatedCount++;
            /* --- WAIT BEFORE SPAWNING NEXT CAKE --- */
            if (stacksActivatedCount >= _player.GetComponent<PlayerJump>().SuperJumpStacksNumber)
            {
                yield break;
            }

            while (_player.transform.position.y < lastPosition.y + height + spaceBetweenCakePieces)
            {
                yield return null;
            }
        }
    }
}
