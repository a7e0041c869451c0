/*
 * Moves one cake piece sideways each frame until it reaches the stack, then freezes it there, and
 * ends the run if it hits the player. Start picks a target x, and Update drives the Rigidbody2D
 * with a speed curve, checks for arrival, checks overlap with the player and shows the first-time
 * tutorial. Contact with the player goes through HitPlayer: an invincible player uses up the
 * invincibility and the spawner restarts, and otherwise the player is knocked off, gameplay
 * switches to Menu and the second-chance screen opens. Power-up pieces skip that path, apply their
 * effect when their trigger meets the player and destroy themselves. The static pushed flag is
 * shared by all pieces, so after a push every piece that is still updating reparents itself and
 * turns its Update off.
 */
using UnityEngine;
using TinyRoar.Framework;
using System;
using UnityEngine.UI;

public class CakePiece : MonoBehaviour
{
    /// <summary>
    /// PowerUps.None marks a normal piece that stacks and can hit the player; any other value makes
    /// the piece a pickup.
    /// </summary>
    public PowerUps powerUp;

    [HideInInspector] public CakePiecesSpawner cakePiecesSpawner;

    public bool reachedDestination;

    SpriteRenderer _spriteRenderer;
    Rigidbody2D rigidbody2D;

    Collider2D collider2D;
    Transform player;
    PlayerJump playerJump;
    public bool destroying;
    public bool grounded;
    public float speed = 2f;

    public float accelerationDuringSuperJump = 0.05f;

    public float height = 1f;
    public float width = 1f;
    public float landingSpeed = 1f;

    public float pieceAge;

    public bool useMultiplierSpeed = true;
    public Vector3 destPos;
    /// <summary>
    /// Holds the velocity removed while gameplay is not in Game, so it can be given back when play
    /// resumes.
    /// </summary>
    private Vector2 tempVelocity;
    public AnimationCurve speedCurveMultiplier;
    public static bool gamePausedForTutorial;
    public static bool pushed = false;
    public Direction currentDirection;
    public GameObject jumpOnParticleEffect, explosionParticleEffect, cakePiecePushed;

    public float startTime;
    public float multiplierSpeed;


    /// <summary>
    /// Compared with the spawner's spawnedCounter in the super jump speed boost in Update.
    /// </summary>
    public int spawnedNumber;

    public enum Direction {
        left, right, undefined
    }

    void Awake()
    {
        //Get references on Awake (as early as possible)
        _spriteRenderer = GetComponent<SpriteRenderer>();
        rigidbody2D = GetComponent<Rigidbody2D>();
        collider2D = GetComponent<Collider2D>();

        //Calculate scale (Width x Height)
        if (_spriteRenderer)
        {
            // Size comes from the sprite's world bounds and feeds IsOverlappingPlayer; the
            // inspector defaults of 1 stay only when there is no SpriteRenderer.
            width = _spriteRenderer.bounds.size.x;
            height = _spriteRenderer.bounds.size.y;
        }

        //Find the player object in the scene
        if (!player && GameObject.FindGameObjectWithTag("Player"))
        {
            player = GameObject.FindGameObjectWithTag("Player").transform;
        }

        playerJump = player.GetComponent<PlayerJump>();
    }

    void Start()
    {
        // Normal pieces aim for x = 0 (the stack centre); fly-over or power-up pieces aim past it,
        // so a left piece targets 5 and a right piece targets -5.
        destPos = GameManager.instance.stackPiecesWillFlyOver || powerUp != PowerUps.None ? new Vector3(currentDirection.Equals(Direction.left) ? 5 : -5, 0, 0) : Vector3.zero;
        destPos.y = transform.position.y;
        destPos = new Vector3(destPos.x, transform.position.y, 0f);
        
        // Time origin for the speed curve read in Update.
        startTime = Time.time;
    }

    void Update()
    {
        if (Singleton<Events>.Instance.GameplayStatus != GameplayStatus.Game)
        {
            // The velocity is stored only while it is nonzero, so later paused frames don't
            // overwrite the stored value with zero.
            if(rigidbody2D.velocity != Vector2.zero)
            {
                tempVelocity = rigidbody2D.velocity;
                rigidbody2D.velocity = Vector2.zero;
            }
            return;
        } else {
            if (rigidbody2D.velocity == Vector2.zero && tempVelocity != Vector2.zero)
            {
                rigidbody2D.velocity = tempVelocity;
                tempVelocity = Vector2.zero;
            }
        }

        // There is no return here, so the rest of this frame still runs and Update stops from the
        // next frame on.
        if (speed <= 0 || reachedDestination || pushed)
        {
            //We don't need this to be working anymore
            SetParentToFixedContainer();
            DisablePhysics();
            enabled = false;
        }


        if(useMultiplierSpeed)
        {
            // The curve is read at the seconds since Start; for example, a curve value of 1.5 with
            // speed 2 gives a horizontal velocity of 3.
            multiplierSpeed = speedCurveMultiplier.Evaluate(Time.time - startTime);
        } else
        {
            multiplierSpeed = 1f;
        }

        //Handle super jump speed, workaround. Do not touch!
        if (!reachedDestination && PlayerJump.superJumping && cakePiecesSpawner && cakePiecesSpawner.lastSpawnedCakePieceObj)
        {
            // Only pieces lower than the newest piece, spawned before the current counter and
            // below the player get twice the spawner's super jump speed.
            if (transform.position.y < cakePiecesSpawner.lastSpawnedCakePieceObj.transform.position.y)
            {

                if (cakePiecesSpawner.spawnedCounter > spawnedNumber)
                {
                    if (player.transform.position.y > transform.position.y)
                    {
                        speed = cakePiecesSpawner.cakeSpeedDuringsuperJump * 2f;
                    }
                    
                    
                }
                
            }
            
        }
        
    


        // Right pieces move toward -x and left pieces toward +x; vertical velocity is always zero.
        rigidbody2D.velocity = new Vector2((currentDirection.Equals(Direction.right) ? -1 : 1) * speed * multiplierSpeed, 0);

        Vector3 p = transform.position;
        // Resets y to the spawn height every frame, so contacts can't move the piece up or down.
        p.y = destPos.y;
        transform.position = p;

        //Destination tolerance
        if (Mathf.Abs(transform.localPosition.x - destPos.x) < 0.05F || (currentDirection.Equals(Direction.right) && transform.localPosition.x <= 0 || currentDirection.Equals(Direction.left) && transform.localPosition.x >= 0) && powerUp == PowerUps.None)
        {
            reachedDestination = true;
            if(powerUp != PowerUps.None)
                Destroy(gameObject);
            
            // Snaps a normal piece exactly onto the stack centre.
            transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
        }

        // A per-frame overlap test that catches hits on normal pieces even without a collision
        // callback.
        if (IsOverlappingPlayer() && powerUp.Equals(PowerUps.None))
        {
            HitPlayer(player.gameObject);
        }
        else
        {
            // Runs once per install: the first piece within 1 unit of the centre that isn't
            // overlapping the player sets the flag, saves it in PlayerPrefs under a key prefixed
            // with the product name, pauses the game and shows the Tutorial object.
            if(Mathf.Abs(transform.localPosition.x) < 1f && ! GameManager.instance.tutorialShowned)
            {
                GameManager.instance.tutorialShowned = true;
                PlayerPrefs.SetInt(Application.productName + "_TutorialShowned", 1);
                gamePausedForTutorial = true;
                GameManager.instance.PauseGame();
                GameObject.Find("Ingame").transform.Find("Container").Find("Tutorial").gameObject.SetActive(true);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Power-up pieces take effect only through this trigger, never through HitPlayer.
        if (collision.CompareTag("Player") && !powerUp.Equals(PowerUps.None))
        {
            PowerUpsEffect();
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if(destroying)
        {
            return;
        }

        Collider2D col = collision.collider;

        if (col.CompareTag("Player"))
        {
            try
            {
                if (powerUp.Equals(PowerUps.None))
                {
                    // Counts as a hit only when the player's y is above the piece's y plus the
                    // cake height from the spawner; exceptions thrown here are caught and ignored.
                    if (player.transform.position.y > transform.position.y + cakePiecesSpawner.GetCakeHeight(gameObject))
                    {
                        HitPlayer(player.gameObject);
                    }

                }
            } catch (Exception)
            {
                
            }


        }
        else if (col.CompareTag("Ground"))
        {
            // Applies only between two moving pieces: the older piece destroys itself when both
            // sit at exactly the same y.
            if (speed <= 0)
            {
                return;
            }
            if (!col.GetComponent<CakePiece>())
            {
                return;
            }

            if (pieceAge > col.GetComponent<CakePiece>().pieceAge)
            {
                if (transform.position.y == col.transform.position.y)
                {
                    Destroy(gameObject);
                }
            }
        }


    }

    public void SetParentToFixedContainer()
    {
        // Moves the piece under the spawner's fixed container and sets layer 0, which takes it out
        // of the moving-piece set.
        transform.SetParent(cakePiecesSpawner.fixedCakesContainer);
        gameObject.layer = 0;

    }

    /// <summary>
    /// Clamps local x to ±0.533 when a piece has moved past ±0.534 in its own direction of travel.
    /// </summary>
    public void FixPosition()
    {
        if (currentDirection.Equals(Direction.right))
        {

            //Prevents the piece from going out of range
            if (transform.localPosition.x > 0.534)
            {
                transform.localPosition = new Vector3(0.533f, transform.localPosition.y, transform.localPosition.z);
                return;
            }
        }
        else if (currentDirection.Equals(Direction.left))
        {
            //Prevents the piece from going out of range
            if (transform.localPosition.x < -0.534)
            {
                transform.localPosition = new Vector3(-0.533f, transform.localPosition.y, transform.localPosition.z);
                return;
            }
        }

        

    }
    

    public void DisablePhysics()
    {
        // Speed 0 marks a piece that is already frozen, so the body is set up only once; nothing
        // happens once a push has started.
        if(pushed || speed <= 0)
        {
            return;
        }
        speed = 0;
        Rigidbody2D r = GetComponent<Rigidbody2D>();
        r.velocity = Vector2.zero;
        // Kinematic means physics no longer moves the piece, and FixPosition then clamps where it
        // stopped.
        r.isKinematic = true;

        FixPosition();

    }



    void PowerUpsEffect()
    {
        if (powerUp.Equals(PowerUps.None))
        {
            return;
        }
        if (MonoSingleton<SoundManager>.Instance.AllowSoundeffect)
            MonoSingleton<SoundManager>.Instance.Play("PowerUpCollect", SoundManager.SoundType.Soundeffect);

        // Each handled power-up tells PlayerJump what to do and then removes this piece.
        switch (powerUp)
        {
            case PowerUps.Invincibility:
                player.GetComponent<PlayerJump>().SetInvincibility(true, false, Direction.right);
                Destroy(gameObject);
                break;
            case PowerUps.SuperJump:
                player.GetComponent<PlayerJump>().SetSuperJump(true);
                Destroy(gameObject);
                break;
        }
    }

    public void HitPlayer(GameObject playerObj)
    {
        if (! powerUp.Equals(PowerUps.None) || destroying)
        {
            return;
        }

        // The hit piece freezes first, whatever happens to the player.
        DisablePhysics();

        PlayerJump p = playerObj.GetComponent<PlayerJump>();

        // The destroying flag set below makes this piece's later HitPlayer, collision and overlap
        // checks return early.
        if (p.Invincible) {
            DebugPrint.Print("Player invincible hit by cake");
            //Here player just got hit by a cake with invincibility activated
            p.SetInvincibility(false, true, currentDirection);
            _spriteRenderer.color = Color.white;
            destroying = true;

            if (cakePiecePushed)
            {
                SpawnPushedCake();
            }
            
            if (CakePiecesSpawner.spawnerCoroutine != null)
            {

                // Restarts spawning: the running spawn coroutine stops, the spawner resets, the
                // moving cakes are cleared, and spawning continues from the last piece the player
                // jumped on, with the counter set to the score.
                cakePiecesSpawner.StopCoroutine(CakePiecesSpawner.spawnerCoroutine);
                cakePiecesSpawner.ResetSpawner();
                cakePiecesSpawner._spawning = false;
                cakePiecesSpawner.spawn = true;
            }

            GameManager.instance.DestroyAllMovingCakes();
            cakePiecesSpawner.lastPosition = PlayerJump.lastCakePieceJumpedOn.transform.position;
            cakePiecesSpawner.spawnedCounter = GameManager.instance.currentScore;
        }
        else
        {
            // The knockback runs once per player, guarded by PlayerJump.pushed.
            if(! p.pushed)
            {
                GameManager.instance.PauseButton.interactable = false;
                if(MonoSingleton<SoundManager>.Instance.AllowSoundeffect)
                {
                    MonoSingleton<SoundManager>.Instance.Play(GameManager.instance.GetCharacterName(GameManager.instance.selectedCharacter) + "Hit", SoundManager.SoundType.Soundeffect);
                    MonoSingleton<SoundManager>.Instance.Play("SfxHitCake", SoundManager.SoundType.Soundeffect);
                    MonoSingleton<SoundManager>.Instance.Play(GameManager.instance.GetCharacterName(GameManager.instance.selectedCharacter) + "Falling", SoundManager.SoundType.Soundeffect);
                }
                
                MonoSingleton<SoundManager>.Instance.StopMusic();
                p.SetInvincibility(false, false, Direction.right);
                p.SetSuperJump(false);
                // Switching to Menu also makes every piece's Update store and zero its velocity.
                Singleton<Events>.Instance.GameplayStatus = GameplayStatus.Menu;
                p.ShowHitEffect();
                Rigidbody2D r = playerObj.GetComponent<Rigidbody2D>();
                r.freezeRotation = false;
                r.constraints = RigidbodyConstraints2D.None;

                // With its collider a trigger, the player falls through the stack under the tiny
                // gravity set next.
                playerObj.GetComponent<Collider2D>().isTrigger = true;

                r.gravityScale = 0.01f;
                r.drag = 1f;
                r.velocity = Vector2.zero;
                // An impulse of magnitude 1 (0.5 × 2) in the piece's direction of travel: a right
                // piece pushes toward -x.
                r.AddForce((currentDirection.Equals(Direction.right) ? -1 : 1) * Vector2.right * 0.5f * 2f, ForceMode2D.Impulse);
                p.SetMirrored(currentDirection.Equals(Direction.right));
                playerObj.GetComponent<Animator>().SetTrigger("Hit");
                StartCoroutine(GameManager.instance.ShowSecondChanceScreen(gameObject, 0.2f));
                p.pushed = true;

                if (cakePiecePushed && !destroying)
                {
                    SpawnPushedCake();
                }

                GetComponent<Collider2D>().isTrigger = true;
            }

            // Setting the static flag makes every active piece freeze in its next Update and stops
            // further spawning.
            pushed = true;
            if(cakePiecesSpawner && cakePiecesSpawner.spawn)
            {
                cakePiecesSpawner.spawn = false;
            }
            MonoSingleton<UIManager>.Instance.Switch(Layer.Pause, UIAction.Hide);
        }
        
    }

    private void SpawnPushedCake()
    {
        // The pushed-cake effect appears at this piece's position under the spawner's power-ups
        // container.
        Instantiate(cakePiecePushed, transform.position, Quaternion.identity, cakePiecesSpawner.powerUpsContainer);
    }

    public void ShowJumpOnParticleEffect()
    {
        if (jumpOnParticleEffect)
        {
            jumpOnParticleEffect.SetActive(true);
        }
    }

    public void ShowExplosionEffect()
    {
        if (explosionParticleEffect)
        {
            Instantiate(explosionParticleEffect, transform.position, Quaternion.identity, cakePiecesSpawner.powerUpsContainer);
        }
    }


    public bool IsOverlappingPlayer()
    {
        if(destroying)
        {
            return false;
        }

        if (!player)
        {
            player = GameObject.FindGameObjectWithTag("Player").transform;
        }

        // The player's size comes from its four collision points: width is point two x minus point
        // one x, and height is point four y minus point one y.
        float playerWidth = playerJump.collisionPointTwo.transform.position.x - playerJump.collisionPointOne.transform.position.x;
        float playerHeight = playerJump.collisionPointFour.transform.position.y - playerJump.collisionPointOne.transform.position.y;

        bool pieceIsAbovePlayer = transform.position.y > player.transform.position.y;

        float xOverlap = Mathf.Abs(transform.position.x - player.transform.position.x);
        float yOverlap = Mathf.Abs(transform.position.y - player.transform.position.y);

        // Horizontally the centres must be within half of both widths combined, for example 0.8
        // for a piece 1 wide and a player 0.6 wide. Vertically, a piece at or below the player
        // must be within height/2 − 0.1 (0.4 for height 1), and a piece above it must be within
        // playerHeight + height/2.
        bool overlapping = xOverlap <= (width / 2f + (playerWidth / 2f)) && 
            ((!pieceIsAbovePlayer && yOverlap <= (height / 2f - 0.1f)) || 
            (pieceIsAbovePlayer && yOverlap <= (playerHeight + height / 2f)));

        if(! powerUp.Equals(PowerUps.None) && overlapping)
        {
            DebugPrint.Print("overlapping powerup");
        }

        return overlapping;
    }

    private void OnDrawGizmos()
    {
    }
}
