/*
 * Serializable reward entry that pairs an icon and type with character, clothes, background and
 * power-up ids; ToString reads clothes names from GameManager, so both ids must be valid indices.
 */
using UnityEngine;

[System.Serializable]
public class Reward
{
    public Sprite rewardIcon;
    public RewardType rewardType;
    public GameCharacter characterId;
    public int clothesId;
    public int backgroundId;
    public int powerUpId;

    /// <summary>
    /// Hidden from the inspector and defaulting to 1.
    /// </summary>
    [HideInInspector]
    public float probability = 1.0f;

    public override string ToString()
    {
        return "Reward: " + rewardType.ToString() + ", character: " + GameManager.instance.GetCharacterName((int)characterId) + ", cloth: " + GameManager.instance.unlockedCharacters[(int)characterId].availableClothes[clothesId].clothesName + ", backgroundId: " + backgroundId;
    }
}
