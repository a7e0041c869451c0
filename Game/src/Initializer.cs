/*
 * On start, turns off multi-touch and initialises the MatchManager.
 */
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.EventSystems;

public class Initializer : MonoSingleton<Initializer>
{
    void Start()
    {
        Input.multiTouchEnabled = false;
   
        MatchManager.Instance.Init();
    }
}
