/*
 * Turns a press on this UI area into a player jump. During the tutorial pause, a press first hides
 * the tutorial panel, resumes play and clears both static flags. It then jumps on that same press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TinyRoar.Framework;

public class ClickableArea : MonoBehaviour, IPointerDownHandler
{
    public static bool clickDisabled = false;

    public GameObject player;
    public PlayerJump playerJump;

    private void Start()
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (CakePiece.gamePausedForTutorial)
        {
            GameObject.Find("Ingame").transform.Find("Container").Find("Tutorial").gameObject.SetActive(false);
            GameManager.instance.UnPauseAfterCountDown();
            clickDisabled = false;
            CakePiece.gamePausedForTutorial = false;
        }
        if (clickDisabled)
        {
            return;
        }


        playerJump.JumpCall();
    }
}
