/*
 * Forwards countdown-end animation callbacks to GameManager: true for a normal countdown, false
 * when resuming after a pause.
 */
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.UI;

public class CountdownOver : MonoBehaviour
{
    public void OnCountdownOver()
    {
	    GameManager.instance.OnCountdownOver(true);
    }

    public void OnCountdownOverAfterPause()
    {
	    GameManager.instance.OnCountdownOver(false);
    }
}
