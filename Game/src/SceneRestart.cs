/*
 * Resets the game through GameManager and keeps the main menu hidden.
 */
using UnityEngine;

public class SceneRestart : MonoBehaviour
{
    public void RestartScene()
    {
        GameManager.instance.ResetGame(false);
        GameManager.instance.showMainMenu = false;
    }
}
