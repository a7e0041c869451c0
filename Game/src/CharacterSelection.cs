/*
 * Builds and refreshes a grid of character-and-outfit toggles and applies the chosen pair to two
 * Spine skeleton animators. Init destroys any old toggles and builds one per character per outfit
 * slot. Later reloads reuse the toggles by position to update lock state and new-cloth badges.
 * Choosing a pair stores it in static fields and on GameManager and saves it. It then swaps each
 * animator's skeleton asset and material, sets the skin and clears the matching notification.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

/// <summary>
/// Serializable record of one character: its lock state, toggle colour and outfit list.
/// </summary>
[Serializable]
public class Character
{
    public bool unlocked;
    public string name = string.Empty;
    public Color buttonColor = Color.green;
    public List<Clothes> availableClothes = new List<Clothes>();

    public Character(string name)
    {
        this.name = name;
        unlocked = false;
        availableClothes = new List<Clothes>();
    }

    /// <summary>
    /// Keeps the caller's list itself rather than copying it.
    /// </summary>
    public Character(string name, bool unlocked, List<Clothes> unlockedClothes)
    {
        this.name = name;
        this.unlocked = unlocked;
        availableClothes = unlockedClothes;
    }

    /// <summary>
    /// Copies the outfits into a new list, so adding or removing outfits doesn't affect the source;
    /// buttonColor isn't copied and keeps its default.
    /// </summary>
    public Character(Character character)
    {
        name = character.name;
        unlocked = character.unlocked;
        availableClothes = new List<Clothes>(character.availableClothes);
    }
}

public class CharacterSelection : MonoBehaviour
{
    public GameObject CharacterTogglePrefab;
    public Transform CharacterContainer;
    public SkeletonAnimator gameCharacter;
    public SkeletonAnimator environmentCharacter;

    /// <summary>
    /// Static, so the selection is shared across instances and persists between Init calls; Init
    /// reloads it from GameManager when one exists.
    /// </summary>
    public static int selectedCharacter = 0;
    public static int selectedCloth = 0;

    List<CharacterToggle> characterToggles = new List<CharacterToggle>();

    public void Init()
    {
        DebugPrint.Print(">>> Init CharacterSelection");
        if (GameManager.instance)
        {
            selectedCharacter = GameManager.instance.selectedCharacter;
            selectedCloth = GameManager.instance.selectedCloth;
        }

        for (int i = 0; i < CharacterContainer.childCount; i++)
        {
            Destroy(CharacterContainer.GetChild(i).gameObject);
        }
        characterToggles.Clear();

        ReloadList(true);
    }
    /// <summary>
    /// Refreshes badges and lock states only once Init has built the toggles.
    /// </summary>
    private void OnEnable()
    {
        if (characterToggles.Count > 0)
        {
            ReloadList(false);
        }
    }

    /// <summary>
    /// Walks outfit slot j (0 to 4) in the outer loop and character i inside, so toggle k = j *
    /// characterCount + i. With 3 characters, character 2's outfit 1 is toggle 5. Each character
    /// needs at least 5 outfits, and reloads rely on the character count and order matching the
    /// build. With init, toggles are created. Otherwise each stored toggle has its NewCloth badge
    /// cleared, then set again when a notification exists for that pair.
    /// </summary>
    void ReloadList(bool init = false)
    {
        CharacterToggle selectedToggle = null;
        CharacterToggle targetToggle = null;

        int k = -1;
        for (int j = 0; j < 5; j++)
        {
            for (int i = 0; i < GameManager.instance.unlockedCharacters.Count; i++)
            {
                Character character = GameManager.instance.unlockedCharacters[i];
                k++;

                Clothes clothes = character.availableClothes[j];

                if (init)
                {
                    GameObject obj = Instantiate(CharacterTogglePrefab, CharacterContainer);
                    targetToggle = obj.GetComponent<CharacterToggle>();
                    targetToggle.Init();

                    targetToggle.CharacterID = i;
                    targetToggle.ClothesID = j;
                    targetToggle.SetColor(character.buttonColor);
                    targetToggle.SetSkeletonAndSkin(i, j);

                    characterToggles.Add(targetToggle);
                }
                else
                {
                    targetToggle = characterToggles[k];

                    var notification = GameManager.instance.notificationsManager.GetWrapper().notificationsList.Find(n => (n.notificationType == NotificationsManager.NotificationType.NewCloth && n.notificationId == i && n.subNotificationId == j));
                    targetToggle.SetNotification(false);
                    if (notification != null)
                    {
                        targetToggle.SetNotification(true);
                    }
                }

                targetToggle.SetUnlocked(clothes.unlocked);

                if (i.Equals(selectedCharacter) && j.Equals(selectedCloth))
                {
                    selectedToggle = targetToggle;
                }
            }

        }

        // Only the initial build marks the selected toggle active.
        if (init && selectedToggle)
        {
            selectedToggle.SetActive();
        }
    }

    public void SetCharacterAndCloth(int charID, int clothID)
    {
        selectedCharacter = charID;
        selectedCloth = clothID;
        ChangeCharacter();
        ReloadList();
    }

    /// <summary>
    /// Does nothing unless changeAllCharacters is true, so SetCloth's plain call has no effect.
    /// With true, it swaps both animators to the selected character's skeleton asset and material
    /// and reinitializes them.
    /// </summary>
    public void ChangeCharacterSkeleton(bool changeAllCharacters = false)
    {
        if (!changeAllCharacters)
        {
            return;
        }

        gameCharacter.skeletonDataAsset = GameManager.instance.characterSkeletonDataAssets[selectedCharacter].skeletonDataAsset;
        gameCharacter.GetComponent<MeshRenderer>().material = GameManager.instance.characterSkeletonDataAssets[selectedCharacter].material;
        gameCharacter.Initialize(true);

        environmentCharacter.skeletonDataAsset = GameManager.instance.characterSkeletonDataAssets[selectedCharacter].skeletonDataAsset;
        environmentCharacter.GetComponent<MeshRenderer>().material = GameManager.instance.characterSkeletonDataAssets[selectedCharacter].material;
        environmentCharacter.Initialize(true);
    }

    public void ChangeCharacter(bool playHappySound = true)
    {
        // Ignores a character index with no skeleton asset entry.
        if (GameManager.instance.characterSkeletonDataAssets.Length > selectedCharacter)
        {

            GameManager.instance.selectedCharacter = selectedCharacter;
            GameManager.instance.selectedCloth = selectedCloth;
            GameManager.instance.SaveSelectedCharacterAndClothes();

            ChangeCharacterSkeleton(true);
            SetCloth(selectedCharacter, selectedCloth);

            if (playHappySound && MonoSingleton<SoundManager>.Instance.AllowSoundeffect)
            {
                // Random.Range with ints excludes the upper bound, so the clip suffix runs from
                // Happy01 to Happy04.
                MonoSingleton<SoundManager>.Instance.Play(GameManager.instance.GetCharacterName(selectedCharacter) + "Happy0" + UnityEngine.Random.Range(1, 5), SoundManager.SoundType.Soundeffect);
            }
        }
    }

    /// <summary>
    /// Only records the choice with outfit 0 and clears that pair's badge; nothing is applied until
    /// ChangeCharacter runs.
    /// </summary>
    public void ShowCharacterSelected(int n)
    {
        if (GameManager.instance.characterSkeletonDataAssets.Length <= n)
            return;

        selectedCharacter = n;
        selectedCloth = 0;
        GameManager.instance.notificationsManager.RemoveNotificationAndSave(NotificationsManager.NotificationType.NewCloth, selectedCharacter, selectedCloth);
    }

    /// <summary>
    /// Outfit 0 uses the character's default skin name and any other outfit its clothesName, while
    /// forceDefault uses character 0's default name. The outfit at n is still read, so n must be in
    /// range. Each animator is reinitialized before SetSkin, and SetSlotsToSetupPose then shows the
    /// new skin's attachments. The cleared notification uses the static selection, not the
    /// arguments.
    /// </summary>
    void SetCloth(int characterId, int n, bool forceDefault = false)
    {
        Character character = GameManager.instance.unlockedCharacters[characterId];
        Clothes clothes = GameManager.instance.unlockedCharacters[characterId].availableClothes[n];

        string skinName = "";
        if (forceDefault)
        {
            skinName = GetDefaultSkinName(0);
        }
        else
        {
            if (n == 0)
            {
                skinName = GetDefaultSkinName(characterId);
            }
            else
            {
                skinName = GameManager.instance.unlockedCharacters[characterId].availableClothes[n].clothesName;
            }
        }

        gameCharacter.Initialize(true);
        gameCharacter.Skeleton.SetSkin(skinName);

        gameCharacter.Skeleton.SetSlotsToSetupPose();


        environmentCharacter.Initialize(true);
        environmentCharacter.Skeleton.SetSkin(skinName);
        environmentCharacter.Skeleton.SetSlotsToSetupPose();

        GameManager.instance.notificationsManager.RemoveNotificationAndSave(NotificationsManager.NotificationType.NewCloth, selectedCharacter, selectedCloth);

        ChangeCharacterSkeleton();
    }

    /// <summary>
    /// Bella's default skin is named normal; every other character's is named default.
    /// </summary>
    public static string GetDefaultSkinName(int characterId)
    {
        switch (characterId)
        {
            case (int)GameCharacter.Bella:
                return "normal";
            default:
                return "default";
        }
    }
}

/// <summary>
/// Skeleton asset and material pair, indexed by character id in
/// GameManager.characterSkeletonDataAssets.
/// </summary>
[Serializable]
public class SkeletonData
{
    public SkeletonDataAsset skeletonDataAsset;
    public Material material;
}
