using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Auto jump (the spawner's autoJump): the spawner queues each new piece here and clears jumped.
/// Once the newest piece moves, the player jumps when that piece will reach the stack (x = 0)
/// just before the player comes back down onto its height.
/// </summary>
public class CalcValues : MonoBehaviour
{
    public List<GameObject> stackObjs = new List<GameObject>();
    public bool jumped;

    /// <summary>
    /// Seconds the piece should be at x = 0 before the player lands on its height.
    /// </summary>
    public float timingThreshold = 0.1f;

    private PlayerJump _playerJump;

    void Awake()
    {
        _playerJump = GetComponent<PlayerJump>();
    }

    void Update()
    {
        if (jumped || stackObjs.Count == 0)
        {
            return;
        }

        GameObject pieceObj = stackObjs[stackObjs.Count - 1];
        if (!pieceObj || !pieceObj.activeInHierarchy || !PlayerJump.grounded)
        {
            return;
        }

        CakePiece piece = pieceObj.GetComponent<CakePiece>();
        float speed = piece.speed * (piece.multiplierSpeed > 0 ? piece.multiplierSpeed : 1f);
        if (speed <= 0)
        {
            return;
        }

        float timeToStack = Mathf.Abs(pieceObj.transform.position.x - transform.position.x) / speed;

        if (timeToStack <= GetTimeToLand(piece) - timingThreshold)
        {
            _playerJump.JumpCall();
            jumped = true;
        }
    }

    /// <summary>
    /// Rise (impulse liftOff against gravity), hover (airTime), then the fall from the top of the
    /// jump, starting at 0.8 downwards, to the top of the piece.
    /// </summary>
    private float GetTimeToLand(CakePiece piece)
    {
        float gravity = -Physics2D.gravity.y * _playerJump.gravityScale;
        float riseTime = _playerJump.liftOff / gravity;
        float jumpTop = _playerJump.liftOff * _playerJump.liftOff / (2f * gravity);

        float pieceTop = piece.transform.position.y + piece.height / 2f - transform.position.y;
        float fallHeight = Mathf.Max(jumpTop - pieceTop, 0f);
        float fallTime = (-0.8f + Mathf.Sqrt(0.8f * 0.8f + 2f * gravity * fallHeight)) / gravity;

        return riseTime + _playerJump.airTime + fallTime;
    }
}
