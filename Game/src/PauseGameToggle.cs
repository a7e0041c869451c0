/*
 * Stops game time while enabled and, if disableOnClose is set, restores it on disable.
 */
using UnityEngine;

public class PauseGameToggle : MonoBehaviour
{
    public bool disableOnClose = true;

    void OnEnable()
    {
        Time.timeScale = 0;
    }

    void OnDisable()
    {
        if (disableOnClose)
            Time.timeScale = 1;
    }
}
