/*
 * Keeps a perspective camera centred at x = 0, easing vertically after the player while easing its
 * field of view toward a width chosen by a zoom flag. Each LateUpdate recomputes the target field
 * of view and steps toward it. Then, if the static follow flag allows, it moves toward a height
 * taken from the super-jump state or from the last cake the player landed on.
 */
using UnityEngine;
using TinyRoar.Framework;

public class CameraFollowPlayer : MonoBehaviour 
{
    private float targetFieldOfView;
    private Camera camera;

    public GameObject playerObj;
    public PlayerJump playerJmp;
    public float speed = 0.5f;
    public float RocketSpeed = 0.5f;
    public float yPosAdjust = 1.0f;

    [SerializeField]
    private float zoomIn = 3.0f;
    [SerializeField]
    private float zoomOut = 4.2f;
    [SerializeField]
    private float zoomSpeed = 50.0f;
    [SerializeField]
    private bool zoom = true;
    public static bool follow = true;

    void Start()
    {
        camera = GetComponent<Camera>();

        playerObj = GameObject.FindGameObjectWithTag("Player");
        if (!Singleton<Events>.Instance.GameplayStatus.Equals(GameplayStatus.Menu))
        {
            playerJmp = playerObj.GetComponent<PlayerJump>();

            Vector3 newPos = playerObj.transform.position;
            newPos.x = 0;
            newPos.y += yPosAdjust;
            newPos.z = transform.position.z;

            transform.position = newPos;
        }
    }
    
    /// <summary>
    /// Follow speed is reassigned every frame, so the inspector value of speed is never used here;
    /// MoveTowards makes it a constant rate in units per second.
    /// </summary>
    void LateUpdate() 
    {
        SetFieldOfView();
        ChangeFieldOfView();

        if (!follow)
        {
            return;
        }

        Vector3 newPos = playerObj.transform.position;
        
        if (PlayerJump.superJumping)
        {
            newPos.y += yPosAdjust;
            speed = RocketSpeed;
        }
        else if (PlayerJump.lastCakePieceJumpedOn)
        {
            newPos.y = PlayerJump.lastCakePieceJumpedOn.transform.position.y + yPosAdjust;
            speed = 1.5f;
        }
        else
        {
            newPos.y += yPosAdjust;
            speed = 1.5f;
        }
        newPos.z = transform.position.z;
        newPos.x = 0;
        transform.position = Vector3.MoveTowards(transform.position, newPos, Time.deltaTime * speed);
    }

    private void SetFieldOfView() 
    {
        float halfWidth = zoom ? zoomIn : zoomOut;
        float halfHeight = halfWidth / camera.aspect;

        // With zoomIn 3 and a 9:16 aspect, halfHeight is 5.33; times 0.5 over 9 gives 0.296, so
        // the field of view is 2 * atan(0.296), about 33 degrees.
        targetFieldOfView = 2.0f * Mathf.Atan(halfHeight * 0.5f / 9.0f) * Mathf.Rad2Deg;
    }

    private void ChangeFieldOfView() 
    {
        if (Mathf.Approximately(camera.fieldOfView, targetFieldOfView)) 
        {
            return;
        }
        camera.fieldOfView = Mathf.MoveTowards(camera.fieldOfView, targetFieldOfView, zoomSpeed * Time.deltaTime);
    }

    public void ZoomIn(bool state)
    {
        zoom = state;
    }

    /// <summary>
    /// Snaps without easing and keeps the player's x, whereas LateUpdate fixes x at 0.
    /// </summary>
    public void ResetCameraPosition()
    {
        Vector3 newPos = playerObj.transform.position;
        newPos.y += yPosAdjust;
        newPos.z = transform.position.z;

        transform.position = newPos;
    }

    public void RestartScene()
    {
        GameManager.instance.ResetGame(false);
    }
}
