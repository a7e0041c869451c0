/*
 * Serializable unlockable clothing item whose copy constructor copies each field into a new
 * instance, sharing the same sprite reference.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Clothes
{
    public int clothesId;
    public bool unlocked;
    public string clothesName;
    public Sprite clothesSprite;

    public Clothes(Clothes clothes)
    {
        clothesId = clothes.clothesId;
        unlocked = clothes.unlocked;
        clothesName = clothes.clothesName;
        clothesSprite = clothes.clothesSprite;
    }
}
