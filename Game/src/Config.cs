/*
 * Scene singleton holding the base screen size and the starting coin count.
 */
using TinyRoar.Framework;
using UnityEngine;

public class Config : MonoSingleton<Config>
{
    public Vector2i BaseScreenSize;

    public const int StartCoins = 20;
}
