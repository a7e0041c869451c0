/*
 * Drives the player's hopping on the growing cake stack. JumpCall raises the static jumping flag;
 * the next Update applies one upward impulse through Jump. Once the player is airborne, an AirTime
 * coroutine holds gravity at zero for airTime seconds before releasing the fall. CheckGround runs
 * every frame and raycasts down and sideways: a clean landing snaps the player onto the piece,
 * scores new pieces and fixes them into the stack, while a side hit hands the collision to that
 * CakePiece. SetSuperJump starts a rocket phase in which Rocket moves the body with physics off
 * until it reaches a computed height. Most flow state lives in static fields, so it is shared by
 * every instance.
 */
using UnityEngine;
using System.Collections;
using Spine;
using TinyRoar.Framework;

/// <summary>                                                                                   
/// This script enables the player to jump up constantly                                             
/// and gives it "life", faking with the carefully adjusted variables is a plus.            
/// </summary>                                                                                  
public class PlayerJump : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake; the public rigidbody2D field further down is filled with the same
    /// component.
    /// </summary>
    private Rigidbody2D _rigidbody2D;
    private Animator _animator;
    /// <summary>
    /// Backing field for pushed. While it is true, JumpCall, SetSuperJump and SetInvincibility
    /// return early, AirTime does nothing, and a landing does not snap the body into place.
    /// </summary>
    private bool _pushed;
    public ParticleSystem SweatParticle;
    public ParticleSystem StarsParticle;
    public GameObject RocketEffect;
    public GameObject HelmetEffect;
    public GameObject DoubleCoinsEffect;

    // Jump
    public float jumpHeight = 1.0f; 
    /// <summary>
    /// The ground object under the player at the latest landing. CheckGround compares it with its
    /// previous value, and only a change counts as a new landing that adds a point.
    /// </summary>
    public static GameObject lastCakePieceJumpedOn;
    /// <summary>
    /// Looked up by name in Awake and left unassigned when no such object exists. Start and
    /// CheckGround dereference it.
    /// </summary>
    public static CakePiecesSpawner cakeSpawner;
    /// <summary>
    /// Set by JumpCall and cleared on landing or when a super jump starts. Update uses it to apply
    /// the impulse once.
    /// </summary>
    public static bool jumping;
    public float liftOff = 1.0f;

    /// <summary>
    /// Set by JumpCall to the current y plus jumpHeight.
    /// </summary>
    public float jumpHeightDestPos;

    public float gravityScale = 1.0f;
    public float airTime = 1.0f;     // Optimum landing. After this timeout, gravity is negative, the player falls
    public float landingSpeed = 1.0f;
    /// <summary>
    /// Reset to liftOff on each jump and super jump start.
    /// </summary>
    private float currentLiftOffSpeed = 1.0f;
    /// <summary>
    /// Jump resets it to zero. Falling then adds accelerationLandingMultiplicator per call and
    /// clamps it to landingSpeed: with 0.1 and 1.0, full speed is reached after ten calls.
    /// </summary>
    private float currentLandingSpeed = 1.0f;
    public float accelerationLiftOffMultiplicator = 0.1f;  
    public float accelerationLandingMultiplicator = 0.1f; // acceleration to add up on every physics update

    // super jump
    public static bool superJumping;
    /// <summary>
    /// Overwritten in Awake from gameData.superJumpStacksNumber, so the initializer only matters
    /// before that.
    /// </summary>
    private float superJumpStacksNumber = 10f;
    /// <summary>
    /// Target y for Rocket, computed when a super jump starts.
    /// </summary>
    private float _superJumpHeightDestPos;
    /// <summary>
    /// Stamped with Time.time by every SetSuperJump call, on and off alike.
    /// </summary>
    public float superJumpStartTime;


    /// <summary>
    /// Stack count used for the rocket's target height, the score bonus and the camera's rocket
    /// speed. A super jump started at score 0 uses the separate start count from gameData.
    /// </summary>
    public float SuperJumpStacksNumber
    {
        get
        {
            if (StartSuperJump)
            {
                return GameManager.instance.gameData.superJumpStartStacksNumber;
            }

            return this.superJumpStacksNumber;
        }
    }


    /// <summary>
    /// Reset by JumpCall and at super jump start.
    /// </summary>
    [HideInInspector]
    public bool airTimeStarted;
    [HideInInspector]
    public float airTimeStart;
    [HideInInspector]
    public Vector3 startPosition;
    [HideInInspector]
    public float invincibleDuration = 1.0f;

    /// <summary>
    /// Changed only through SetInvincibility.
    /// </summary>
    public bool Invincible
    {
        get;
        private set;
    }

    [HideInInspector]
    public int invincibleMaxHits = 1;
    [HideInInspector]
    public int invincibleCurrentHits = 1;

    /// <summary>
    /// Setting true runs the whole launch synchronously: it pauses spawning, clears jump state,
    /// computes the target height, triggers the jump animation and applies the impulse. It then
    /// sets the backing field back to false, so the getter reads false again once the setter
    /// returns. Setting false only clears the body's drag.
    /// </summary>
    public bool superJump
    {
        get
        {
            return _superJump;
        }
        private set
        {
            _superJump = value;
            if (value)
            {
                
                cakeSpawner.spawn = false;
                // Marks a super jump begun before any point was scored, which switches
                // SuperJumpStacksNumber to the start count.
                StartSuperJump = (GameManager.instance.currentScore == 0);
                airTimeStarted = false;
                // reset y velocity to prevent unwanted behaviours
                _rigidbody2D.velocity = Vector2.zero;
                jumping = false;
                jumped = false;

                superJumping = true;
                cakeSpawner.StartCoroutine(cakeSpawner.SpawnCakePiecesDuringSuperJump());
                // Height of the first prefab plus spacing, times stacks plus 4. With height 0.5,
                // spacing 0.1 and 10 stacks, the target is y + 0.6 × 14 = y + 8.4.
                _superJumpHeightDestPos = transform.position.y + (cakeSpawner.GetCakeHeight(cakeSpawner.cakePiecesPrefabsObj[0]) + cakeSpawner.spaceBetweenCakePieces) * (SuperJumpStacksNumber + 4);

                if (_animator)
                {
                    // Only retriggers the jump when not already in PlayerJump and not falling, so
                    // a running jump animation is not restarted.
                    if (!_animator.GetCurrentAnimatorStateInfo(0).IsName("PlayerJump") && !_animator.GetBool("Falling"))
                    {
                        // The int overload of Random.Range returns 0 to 3. The value 3 is checked
                        // again on landing.
                        _animator.SetFloat("JumpType", Random.Range(0, 4));
                        _animator.ResetTrigger("Jump");
                        _animator.SetTrigger("Jump");
                    }
                }

                SuperJump();
                currentLiftOffSpeed = liftOff;

                _superJump = false;
            }
            else
            {
                _rigidbody2D.drag = 0;
            }
        }
    }
    private bool _superJump;
    /// <summary>
    /// True when the current super jump began at score 0; recomputed on every launch.
    /// </summary>
    public bool StartSuperJump;
    /// <summary>
    /// Set by SuperJump and cleared on landing and on rocket arrival.
    /// </summary>
    private bool superJumped;


    public Transform collisionPointOne;
    public Transform collisionPointTwo;
    public Transform collisionPointThree;
    public Transform collisionPointFour;

    private GameObject helmetObj;
    private GameObject rocketObj;

    public GameObject hitParticleEffect;


    /// <summary>
    /// Ensures Update applies the jump impulse only once per jump; cleared on landing.
    /// </summary>
    bool jumped;
    /// <summary>
    /// Set when AirTime takes effect and cleared on landing, so the hover runs at most once per
    /// airborne phase.
    /// </summary>
    bool airTimed;
    public Animator playerMaskAnimator;

    public Rigidbody2D rigidbody2D;
    private float cakeWidth;
    public bool groundedDebug;
    public bool jumpingDebug;
    public bool superJumpingDebug;

    public GameObject lastCakeJumpedOnDebug;

    /// <summary>
    /// Margin that widens the stagger zone. With a cake width of 1 and 0.1, a piece whose x is at
    /// least 0.4 away from the centre causes a stagger.
    /// </summary>
    public float cakeStaggerOffset = 0.1f;

    private Spine.Unity.SkeletonAnimator skeletonAnimator;

    /// <summary>
    /// The last Falling value written to the animator, so the parameter is only set when the
    /// grounded state changes.
    /// </summary>
    private bool lastFalling = true;
    /// <summary>
    /// Rewritten by every CheckGround call. Update reads it before that call, so its animation
    /// logic sees the previous frame's result.
    /// </summary>
    public static bool grounded = true;


    public bool pushed {
        get { return _pushed; }
        set { _pushed = value; }
    }




    /// <summary>
    /// Sets up things which don't depend on others
    /// </summary>
    void Awake()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        // Find runs twice. When no spawner exists, the static field keeps whatever it held before.
        if (GameObject.Find("CakePiecesSpawner"))
        { // don't look for it if not available (for tests)
            cakeSpawner = GameObject.Find("CakePiecesSpawner").GetComponent<CakePiecesSpawner>();
        }

        // Requires GameManager.instance to exist already during Awake.
        superJumpStacksNumber = GameManager.instance.gameData.superJumpStacksNumber;

        // Transform.Find returns null when the child is missing, so both Helmet and Rocket
        // children are required.
        helmetObj = transform.Find("Helmet").gameObject;
        rocketObj = transform.Find("Rocket").gameObject;

        startPosition = transform.position;
        rigidbody2D = GetComponent<Rigidbody2D>();

        skeletonAnimator = GetComponent<Spine.Unity.SkeletonAnimator>();
    }

    void Start()
    {
        // Runs after every Awake. The cake width comes from the first prefab and feeds the stagger
        // test in CheckGround.
        cakeWidth = cakeSpawner.GetCakeWidth(cakeSpawner.cakePiecesPrefabsObj[0]);
    }

    void Update()
    {
        // While rocketing, the body is moved by hand every frame instead of by physics.
        if (superJumping)
        {
            Rocket();
        }
        

        // Zeroes any downward velocity left on the body during the rocket phase.
        if(_rigidbody2D.velocity.y < 0 && superJumping)
        {
            _rigidbody2D.velocity = Vector2.zero;
        }
        // Applies the impulse on the frame after JumpCall. It waits while the static
        // CakePiece.pushed flag is set, and jumped blocks repeats.
        if (jumping && !CakePiece.pushed && !jumped)
        {
            Jump();
        }
        // Grouped as (!jumping && !superJumping) || falling-or-still, so this block also runs
        // during a jump once upward velocity is gone.
        if (!jumping && !superJumping || _rigidbody2D.velocity.y <= 0)
        {
            // Reacts only when the grounded state has flipped since the last write.
            if (lastFalling != (!grounded))
            {
                lastFalling = (!grounded);

                _animator.SetBool("Falling", lastFalling);
                if (lastFalling == false)
                {
                    //not falling anymore,but still in Jump State
                    //Fix the issue
                    if (_animator.GetCurrentAnimatorStateInfo(0).IsName("PlayerJump"))
                    {
                        DebugPrint.Print<string>("Stuck in PlayerJump, Force goto PlayerFalling");
                        _animator.Play("PlayerFalling");
                    } 
                }
            }

            // Starts the hover once per airborne phase, and only while gameplay status is Game.
            if (!grounded && !airTimed)
            {
                if (Events.Instance.GameplayStatus.Equals(GameplayStatus.Game))
                {
                    StartCoroutine(AirTime());
                }
            }

            // Yields 0 to 5. On a perfect landing, 0 to 3 plays hooray; on a normal landing, 4
            // plays a happy sound.
            _animator.SetInteger("Random", Random.Range(0, 6));
        }


        // Runs last so its grounded result and state resets shape the next frame.
        CheckGround();
    }


    /// <summary>
    /// Starts the air time.
    /// </summary>
    private IEnumerator AirTime()
    {
        // When pushed, it ends at once without setting airTimed, so Update can start it again on a
        // later frame.
        if (!pushed)
        {
            airTimed = true;
            // With gravity off, the body keeps the velocity left from the jump impulse for the
            // whole airTime.
            _rigidbody2D.gravityScale = 0;

            yield return new WaitForSeconds(airTime);

            // A super jump started during the wait owns gravity and velocity, so the coroutine
            // leaves them alone.
            if (superJumping)
            {
                yield break;
            }

            // Holds the hover while gameplay is not in the Game status, such as during a pause.
            while (!Events.Instance.GameplayStatus.Equals(GameplayStatus.Game))
            {
                yield return null;
            }
            

            // Starts the drop with a small downward speed, then gravity takes over.
            _rigidbody2D.velocity = new Vector2(0, -0.8f);
            _rigidbody2D.gravityScale = gravityScale;
            yield break;
        }
    }

    public void SetMirrored(bool state)
    {
        skeletonAnimator.skeleton.flipX = state;
    }

    /// <summary>
    /// Checks the ground.
    /// </summary>
    void CheckGround()
    {
        // Two downward rays 0.09 long start 0.1 to either side of the pivot. Despite the names,
        // raycastHitLeft starts at +x and raycastHitRight at −x. Two sideways rays 0.15 long start
        // 0.1 higher. Cakes on the PushedCake layer are ignored by all four.
        Vector3 rayCastOffset = Vector3.zero;
        rayCastOffset.x = 0.1f;
        float rayCastLength = 0.09f;


        float rayCastLengthSide = 0.15f;
        Vector3 rayCastOffsetLeft = Vector3.zero;
        rayCastOffsetLeft.x = -0.15f;
        rayCastOffsetLeft.y = 0.1f;
        Vector3 rayCastOffsetRight = Vector3.zero;
        rayCastOffsetRight.x = 0.15f;
        rayCastOffsetRight.y = 0.1f;

        // Inverts the single bit for the PushedCake layer, so every other layer is hit.
        int layerMask = ~(1 << LayerMask.NameToLayer("PushedCake"));


        var raycastHitLeft = Physics2D.Raycast(transform.position + rayCastOffset, Vector2.down, rayCastLength, layerMask);
        var raycastHitRight = Physics2D.Raycast(transform.position - rayCastOffset, Vector2.down, rayCastLength, layerMask);

        var raycastHitSideRight = Physics2D.Raycast(transform.position + rayCastOffsetRight, Vector2.right, rayCastLengthSide, layerMask);
        var raycastHitSideLeft = Physics2D.Raycast(transform.position + rayCastOffsetLeft, Vector2.left, rayCastLengthSide, layerMask);

        // A Ground-tagged collider beside the player counts as a wall and blocks landing on that
        // frame.
        bool hitCakeWallLeft = raycastHitSideLeft.collider && raycastHitSideLeft.collider.CompareTag("Ground");
        bool hitCakeWallRight = raycastHitSideRight.collider && raycastHitSideRight.collider.CompareTag("Ground");

        bool hitGroundLeft = raycastHitLeft.collider && raycastHitLeft.collider.CompareTag("Ground");
        bool hitGround = hitGroundLeft || (raycastHitRight.collider && raycastHitRight.collider.CompareTag("Ground"));

        // Landing needs ground below and no cake wall on either side; otherwise the else branch
        // treats it as a side hit or airborne.
        if (hitGround && !hitCakeWallLeft && !hitCakeWallRight)
        {
            // Only when not rising, so touching a ledge on the way up does not cut the jump short.
            if(_rigidbody2D.velocity.y <= 0)
            {
                superJumping = false;
                jumping = false;
                jumped = false;
                airTimed = false;
                superJumped = false;
                if (!pushed)
                {
                    _rigidbody2D.gravityScale = 0;
                    _rigidbody2D.velocity = Vector2.zero;

                    var playerPos = transform.position;
                    // The player is always snapped back to x = 0.
                    playerPos.x = 0;

                    if (hitGroundLeft)
                    {
                        // Puts the pivot a quarter of the ray length above the hit point: 0.09 / 4
                        // = 0.0225.
                        playerPos.y = raycastHitLeft.point.y + rayCastLength / 4;
                    }
                    else if (raycastHitRight.collider)
                    {
                        playerPos.y = raycastHitRight.point.y + rayCastLength / 4;
                    }
                    transform.position = playerPos;
                }
            }

            // The previous piece is kept to detect whether this landing is on a new one.
            GameObject lastCakePieceJumpedOnTemp = lastCakePieceJumpedOn;

            if (hitGroundLeft)
            {
                lastCakePieceJumpedOn = raycastHitLeft.collider.gameObject;
            }
            else
            {
                // hitGround guarantees one of the rays hit Ground, so the right ray did here.
                lastCakePieceJumpedOn = raycastHitRight.collider.gameObject;
            }

            // Ground without a CakePiece still grounds the player, but it gets no scoring or
            // effects.
            CakePiece currentCakePiece = lastCakePieceJumpedOn.GetComponent<CakePiece>();
            if (currentCakePiece)
            {
                
                // Counts only when the player is above the piece's top minus 0.025. For a piece at
                // y 2 with height 0.5, the threshold is 2.225.
                if (transform.position.y > lastCakePieceJumpedOn.transform.position.y + (currentCakePiece.height / 2) -0.025f)
                {
                    // Stagger is decided only while the falling animation state is playing.
                    if (_animator.GetCurrentAnimatorStateInfo(0).IsName("PlayerFalling"))
                    {
                        // With width 1 and offset 0.1, a piece at x ≥ 0.4 staggers left, x ≤ −0.4
                        // staggers right, and anything between clears both. Random.Range(1, 3)
                        // picks Wow01 or Wow02.
                        if (lastCakePieceJumpedOn && lastCakePieceJumpedOn.GetComponent<CakePiece>() && lastCakePieceJumpedOn.transform.position.x >= (cakeWidth / 2) - cakeStaggerOffset)
                        {
                            if (!_animator.GetBool("StaggerLeft"))
                            {
                                _animator.SetBool("StaggerLeft", true);
                                SweatParticle.Play();
                                SoundManager.Instance.Play(GameManager.instance.GetCharacterName(GameManager.instance.selectedCharacter) + "Wow0" + Random.Range(1, 3), SoundManager.SoundType.Soundeffect, false, 1.0f, 0.0f, 0.0f);                                        
                            }
                        }
                        else if (lastCakePieceJumpedOn && lastCakePieceJumpedOn.GetComponent<CakePiece>() && lastCakePieceJumpedOn.transform.position.x <= -((cakeWidth / 2) - cakeStaggerOffset))
                        {
                            if (!_animator.GetBool("StaggerRight"))
                            {
                                _animator.SetBool("StaggerRight", true);
                                SweatParticle.Play();
                                SoundManager.Instance.Play(GameManager.instance.GetCharacterName(GameManager.instance.selectedCharacter) + "Wow0" + Random.Range(1, 3), SoundManager.SoundType.Soundeffect, false, 1.0f, 0.0f, 0.0f);
                            }
                        }
                        else
                        {
                            _animator.SetBool("StaggerLeft", false);
                            _animator.SetBool("StaggerRight", false);
                        }
                    }

                    // Everything in this block happens once per new piece, including the one point
                    // of score.
                    if (lastCakePieceJumpedOn != lastCakePieceJumpedOnTemp)
                    {
                        if (SoundManager.Instance.AllowSoundeffect)
                        {
                            SoundManager.Instance.Play("SfxLandingCake0" + Random.Range(1, 3), SoundManager.SoundType.Soundeffect, false, 1.0f, 0.0f, 0.0f);
                        }

                        lastCakePieceJumpedOn.GetComponent<CakePiece>().ShowJumpOnParticleEffect();
                        lastCakePieceJumpedOn.transform.Find("Cake").GetComponent<Animator>().enabled = true;
                        GameManager.instance.currentScore++;

                        // Adds perfect feedback for a piece that reached its destination. The Coin
                        // child is switched off and on again so its effect restarts.
                        if (lastCakePieceJumpedOn.GetComponent<CakePiece>().reachedDestination)
                        {
                            if (_animator.GetInteger("Random") <= 3)
                            {
                                _animator.Play("hooray", 1);
                                if (SoundManager.Instance.AllowSoundeffect)
                                {
                                    SoundManager.Instance.Play(GameManager.instance.GetCharacterName(GameManager.instance.selectedCharacter) + "Happy0" + Random.Range(1, 5), SoundManager.SoundType.Soundeffect, false, 1.0f, 0.0f, 0.0f);
                                }
                            }

                            DoubleCoinsEffect.SetActive(GameManager.instance.doubleCoinsEnabled);

                            transform.Find("Coin").gameObject.SetActive(false);
                            transform.Find("Coin").gameObject.SetActive(true);
                            lastCakePieceJumpedOn.transform.Find("Perfect").gameObject.SetActive(true);

                            // Walks the fixed container from its last child backwards, marking
                            // Perfect on each piece until the first one that is not perfect. Only
                            // the unbroken perfect run at the end is marked.
                            for (int i = cakeSpawner.fixedCakesContainer.childCount - 1; i >= 0; i--)
                            {
                                CakePiece cakePieceTemp = cakeSpawner.fixedCakesContainer.GetChild(i).GetComponent<CakePiece>();
                                if (cakePieceTemp.reachedDestination)
                                {
                                    cakePieceTemp.transform.Find("Perfect").gameObject.SetActive(true);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (_animator.GetFloat("JumpType") == 3) // roboter dance => stumble droid sound...not very funny
                            {
                                if (SoundManager.Instance.AllowSoundeffect)
                                {
                                    SoundManager.Instance.Play(GameManager.instance.GetCharacterName(GameManager.instance.selectedCharacter) + "Wow0" + Random.Range(1, 3), SoundManager.SoundType.Soundeffect, false, 1.0f, 0.0f, 0.0f);
                                }
                            }

                            if (_animator.GetInteger("Random") == 4)
                            {
                                if (SoundManager.Instance.AllowSoundeffect)
                                {
                                    SoundManager.Instance.Play(GameManager.instance.GetCharacterName(GameManager.instance.selectedCharacter) + "Happy0" + Random.Range(1, 5), SoundManager.SoundType.Soundeffect, false, 1.0f, 0.0f, 0.0f);
                                }
                            }
                        }
                    }

                    // Runs on every qualifying landing, not only new ones: the piece is pinned,
                    // its physics turned off and it is moved into the fixed container.
                    lastCakePieceJumpedOn.GetComponent<CakePiece>().FixPosition();
                    lastCakePieceJumpedOn.GetComponent<CakePiece>().DisablePhysics();
                    lastCakePieceJumpedOn.GetComponent<CakePiece>().SetParentToFixedContainer();
                }
            }

            // Set even when the ground is not a CakePiece.
            grounded = true;
            // Spawning is paused by super jumps and resumes at the next landing, but only while
            // gameplay status is Game.
            if (!cakeSpawner.spawn)
            {
                if (Events.Instance.GameplayStatus.Equals(GameplayStatus.Game))
                {
                    cakeSpawner.spawn = true;
                }
            }
        }
        else
        {
            // Any exception, such as a Ground-tagged wall without a CakePiece, is swallowed, and
            // the player is simply marked as not grounded.
            try
            {
                // Checks the left wall first. A hit is passed to the piece only if it is not
                // already being destroyed; the early return then skips the shared line below.
                if (hitCakeWallLeft)
                {
                    if (!raycastHitSideLeft.collider.GetComponent<CakePiece>().destroying)
                    {
                        raycastHitSideLeft.collider.GetComponent<CakePiece>().HitPlayer(this.gameObject);

                        grounded = false;
                        return;
                    }
                }
                else if (hitCakeWallRight)
                {
                    if (!raycastHitSideRight.collider.GetComponent<CakePiece>().destroying)
                    {
                        raycastHitSideRight.collider.GetComponent<CakePiece>().HitPlayer(this.gameObject);

                        grounded = false;
                        return;
                    }
                }
            }
            catch (System.Exception){}

            grounded = false;
        }


        return;
    }

    /// <summary>
    /// Acts only when grounded and not pushed. It clears stagger, records the target height and
    /// raises jumping; the impulse itself is applied by Update on the next frame. Random.Range(0,
    /// 2) chooses Jump01 or Jump02.
    /// </summary>
    public void JumpCall()
    {
        if (grounded && !pushed)
        {
            _animator.SetBool("StaggerLeft", false);
            _animator.SetBool("StaggerRight", false);
            jumpHeightDestPos = transform.position.y + jumpHeight;
            jumping = true;

            //play small particle cloud
            SweatParticle.Play();
            
            if (SoundManager.Instance.AllowSoundeffect)
            {
                SoundManager.Instance.Play(GameManager.instance.GetCharacterName(GameManager.instance.selectedCharacter) + "Jump" + (Random.Range(0, 2) == 0 ? "01" : "02"), SoundManager.SoundType.Soundeffect, false, 1.0f, 0.0f, 0.0f);
            }

            if (_animator)
            {
                if (!_animator.GetCurrentAnimatorStateInfo(0).IsName("PlayerJump") && !_animator.GetBool("Falling"))
                {
                    _animator.SetFloat("JumpType", Random.Range(0, 4));
                    _animator.ResetTrigger("Jump");
                    _animator.SetTrigger("Jump");
                }
            }

            // Both of these are reset for the new jump.
            currentLiftOffSpeed = liftOff;
            airTimeStarted = false;
        }
    }

    public void DisableEffects()
    {
        RocketEffect.SetActive(false);
        HelmetEffect.SetActive(false);
    }
    /// <summary>
    /// Restores gravity, which AirTime or a landing set to zero, then adds an upward impulse of
    /// liftOff, so the speed gained depends on the body's mass.
    /// </summary>
    void Jump()
    {
        jumped = true;
        _rigidbody2D.gravityScale = gravityScale;
        currentLandingSpeed = 0;
        _rigidbody2D.AddForce(Vector2.up * liftOff, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Called from the superJump setter after velocity has been zeroed. It launches the body and
    /// adds the floor of the stack count to the score right away: 10.0 gives +10.
    /// </summary>
    void SuperJump()
    {
        superJumped = true;
        _rigidbody2D.velocity = Vector2.zero;
        _rigidbody2D.AddForce(Vector2.up * liftOff, ForceMode2D.Impulse);
        GameManager.instance.currentScore += Mathf.FloorToInt(SuperJumpStacksNumber);

        if (SoundManager.Instance.AllowSoundeffect)
        {
            SoundManager.Instance.Play("SfxRocket", SoundManager.SoundType.Soundeffect, false, 1.0f, 0.0f, 0.0f);
            SoundManager.Instance.Play(GameManager.instance.GetCharacterName(GameManager.instance.selectedCharacter) + "Rocket01", SoundManager.SoundType.Soundeffect, false, 1.0f, 0.0f, 0.0f);
        }

        // Requires the main camera to carry CameraFollowPlayer; its rocket speed is set to the
        // stack count.
        Camera.main.GetComponent<CameraFollowPlayer>().RocketSpeed = SuperJumpStacksNumber;
    }


    /// <summary>
    /// Moves straight to (0, target) at 7 units per second with simulation off, so gravity and
    /// collisions are ignored. A climb of 8.4 takes about 1.2 s.
    /// </summary>
    void Rocket()
    {
        Vector3 newPos = new Vector3(0, _superJumpHeightDestPos, 0);
        _rigidbody2D.simulated = false;
        transform.position = Vector3.MoveTowards(transform.position, newPos, Time.deltaTime * 7);
        // MoveTowards does not overshoot, so arrival shows as a difference of exactly zero.
        if (transform.position.y - newPos.y >= 0)
        {
            DebugPrint.Print<string>("arrived at destination");
            _animator.SetBool("Falling", true);
            _rigidbody2D.simulated = true;
            superJumping = false;
            superJumped = false;
            _rigidbody2D.gravityScale = gravityScale;

            // Turning the super jump off hides the rocket, clears drag and pauses spawning again
            // until the next landing.
            SetSuperJump(false);
        }
    }

    /// <summary>
    /// The falling.
    /// </summary>
    void Falling()
    {
        // Moves the body by hand toward a point 0.1 below it. If the player is within half the
        // sprite width of the last spawned piece, the target becomes that piece's top minus 0.3 at
        // x = 0. Speed ramps up through currentLandingSpeed, scaled by the fixed time step.
        if (!grounded && !jumping && !superJumping && !CakePiece.pushed)
        {
            if (Events.Instance.GameplayStatus.Equals(GameplayStatus.Game))
            {
                Vector3 newPos = transform.position - new Vector3(0f, 0.1f, 0f);
                

                if (cakeSpawner.lastSpawnedCakePieceObj)
                {
                    //check if player is above last spawned cakepiece to move to it
                    if (Mathf.Abs(transform.position.x - cakeSpawner.lastSpawnedCakePieceObj.transform.position.x) <= cakeSpawner.lastSpawnedCakePieceObj.GetComponent<SpriteRenderer>().bounds.size.x / 2)
                    {
                        newPos = new Vector3(0f, cakeSpawner.lastSpawnedCakePieceObj.transform.position.y + cakeSpawner.GetCakeHeight(cakeSpawner.lastSpawnedCakePieceObj) / 2 - 0.3f, 0f);
                    }
                }

                currentLandingSpeed += accelerationLandingMultiplicator;
                float clampedSpeed = Mathf.Clamp(currentLandingSpeed, 0, landingSpeed);
                transform.position = Vector3.MoveTowards(transform.position, newPos, Time.fixedDeltaTime * clampedSpeed);
            }
        }
    }

    /// <summary>
    /// Ignored while pushed. Spawning is paused before the superJump setter runs, because the
    /// setter starts the spawner's super-jump coroutine.
    /// </summary>
    public void SetSuperJump(bool active)
    {
        if (pushed)
        {
            return;
        }

        cakeSpawner.spawn = false;
        superJump = active;
        superJumping = active;
        superJumpStartTime = Time.time;
        rocketObj.SetActive(active);
        RocketEffect.SetActive(active);
    }

    /// <summary>
    /// Ignored while pushed. Every other call, on or off, sets noDelayOnSpawner and zeroes
    /// startSpawnTimeAfterPowerUpSpawned on the spawner.
    /// </summary>
    public void SetInvincibility(bool active, bool showHelmetAnimation = false, CakePiece.Direction hitDirection = CakePiece.Direction.right)
    {
        if (pushed)
        {
            return;
        }
        // Only when switching from on to off is the selected character's cloth skin restored,
        // looked up by the selected character and cloth indices.
        if (Invincible && !active)
        {
            int clothIndex = GameManager.instance.selectedCloth;
            int characterIndex = GameManager.instance.selectedCharacter;
            string skinName = GameManager.instance.unlockedCharacters[characterIndex].availableClothes[clothIndex].clothesName;
            skeletonAnimator.skeleton.SetSkin(skinName);
            skeletonAnimator.skeleton.SetSlotsToSetupPose();
        }

        Invincible = active;
        cakeSpawner.noDelayOnSpawner = true;
        cakeSpawner.startSpawnTimeAfterPowerUpSpawned = 0f;
        if (active)
        {
            // Character 0 uses a differently cased helmet skin name.
            if (GameManager.instance.selectedCharacter == 0)
            {
                skeletonAnimator.skeleton.SetSkin("ITEM_Helmet");
            }
            else
            {
                skeletonAnimator.skeleton.SetSkin("ITEM_helmet");
            }
    
            skeletonAnimator.skeleton.SetSlotsToSetupPose();
        }
        else
        {
            if (showHelmetAnimation)
            {
                helmetObj.SetActive(true);
                // A hit from the right plays HelmetDestroyLeft, and any other direction plays
                // HelmetDestroyRight.
                if (hitDirection.Equals(CakePiece.Direction.right))
                {
                    helmetObj.GetComponent<Animator>().Play("HelmetDestroyLeft");
                }
                else
                {
                    helmetObj.GetComponent<Animator>().Play("HelmetDestroyRight");
                }

                // Switching the effect off and on again restarts it.
                HelmetEffect.SetActive(false);
                HelmetEffect.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Spawns the hit prefab, if one is set, 0.5 above the player, and always plays the stars
    /// particle.
    /// </summary>
    public void ShowHitEffect()
    {
        if (hitParticleEffect)
        {
            Instantiate(hitParticleEffect, new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z), Quaternion.identity);
        }

        StarsParticle.Play();
    }
}
