/*
 * Runs a gumball reward machine: buying deducts coins, draws a weighted random reward and tints
 * the gumballs, and the next time the component is enabled that reward is unlocked, shown, saved
 * and voiced. The draw and the grant are split across two static fields: PayForReward leaves the
 * drawn reward in tempReward, and OnEnable moves it to currentReward through SaveReward before
 * PlaySound reads it. Eligibility comes from GameManager's unlock tables, and the per-type weights
 * come from GameManager's probability settings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using TinyRoar.Framework;
using System;

public class GetRewardContainer : MonoBehaviour
{

    /// <summary>
    /// Shows backgrounds and power-ups; skeletonGraphic below shows characters and clothes.
    /// SaveReward activates only the one that fits the reward type.
    /// </summary>
    public Image rewardIcon;
    public SkeletonGraphic skeletonGraphic;
    public Image GumBallOneImage;
    public Image GumBallTwoImage;
    /// <summary>
    /// Tints applied to both gumball images by SetColor. Clothes share CharacterColor.
    /// </summary>
    public Color CharacterColor;
    public Color BackgroundColor;
    public Color PowerUpColor;

    /// <summary>
    /// Activated only on the first purchase, detected in GetRandomReward.
    /// </summary>
    public GameObject Tutorial;

    /// <summary>
    /// Reward that has been drawn but not yet granted. SaveReward consumes it and then clears it.
    /// </summary>
    public static Reward tempReward;
    /// <summary>
    /// Last granted reward. Gumball.GotoCharacterScreenCoroutine also reads it to decide whether to
    /// open the customizing layer.
    /// </summary>
    public static Reward currentReward;

    /// <summary>
    /// SaveReward must run first so that PlaySound voices the new reward. If nothing is pending,
    /// currentReward keeps the previous reward and its sound plays again.
    /// </summary>
    private void OnEnable()
    {
        SaveReward();
        PlaySound();
    }

    private void PlaySound()
    {
        switch (currentReward?.rewardType)
        {
            case RewardType.Character:
                if (SoundManager.Instance.AllowSoundeffect)
                {
                    // Random.Range with int arguments excludes the maximum, so the clip name ends
                    // in Happy01 to Happy04 after the character's name.
                    SoundManager.Instance.Play(GameManager.instance.GetCharacterName((int)currentReward.characterId) + "Happy0" + UnityEngine.Random.Range(1, 5), SoundManager.SoundType.Soundeffect);
                }
                break;
            case RewardType.Clothes:
                if (SoundManager.Instance.AllowSoundeffect)
                {
                    SoundManager.Instance.Play(GameManager.instance.GetCharacterName((int)currentReward.characterId) + "Happy0" + UnityEngine.Random.Range(1, 5), SoundManager.SoundType.Soundeffect);
                }
                break;
            case RewardType.Background:
                break;
            case RewardType.PowerUp:
                break;
        }
    }

    /// <summary>
    /// Buying charges CurrentGumballCost and only draws the reward. The grant happens later, in
    /// SaveReward.
    /// </summary>
    public void PayForReward()
    {
        if (GameManager.instance.currentCoins >= GameManager.instance.CurrentGumballCost)
        {
            // The check above guarantees coins are at least the cost. For example, 120 coins with
            // a cost of 100 leaves 20.
            GameManager.instance.currentCoins = Mathf.Clamp(GameManager.instance.currentCoins - GameManager.instance.CurrentGumballCost, 0, GameManager.instance.currentCoins);
            GetRandomReward();
            // Plays "Buy" on the Animator three parents up, so this component must sit at that
            // depth in the hierarchy.
            this.transform.parent.parent.parent.GetComponent<Animator>().Play("Buy");
            Capsule.FireReset();
        }
        else
        {
            UIManager.Instance.Switch(Layer.NoMoney);
        }
    }

    /// <summary>
    /// Draws a reward, overrides it on the first purchase, hides both previews and tints the
    /// gumballs. The result is only stored in tempReward.
    /// </summary>
    private void GetRandomReward()
    {
        var reward = GetNewReward(UnityEngine.Random.Range(0f, 1f), RandomGenerator.Instance.Next(0, 100) / 100);

        // The cost equals the starting cost only while rewardsObtainedCounter is zero, per
        // Gumball.UpdateGumballPrice, as long as additionalGumballCost is nonzero.
        var isFirstPurchase = GameManager.instance.CurrentGumballCost == GameManager.instance.startingGumballCost;
        Tutorial.SetActive(isFirstPurchase);

        if (isFirstPurchase)
        {
            DebugPrint.Print("First gumball. Get a character!");
            reward = new Reward();
            reward.rewardType = RewardType.Character;
            // A random character id from 1 to 4, ignoring the drawn reward.
            reward.characterId = (GameCharacter)UnityEngine.Random.Range(1, 5);
        }

        // Both previews stay hidden until SaveReward enables the one that matches the reward type.
        skeletonGraphic.gameObject.SetActive(false);
        rewardIcon.gameObject.SetActive(false);

        SetColor(reward.rewardType);
        tempReward = reward;
    }

    /// <summary>
    /// Grants the pending reward: it unlocks the item, sets up the matching preview, saves the
    /// relevant state, counts the reward and commits user data. It returns at once when nothing is
    /// pending.
    /// </summary>
    private void SaveReward()
    {

        if (tempReward == null)
        {
            return;
        }

        // Copied before the switch so that PlaySound and Gumball can still read it after
        // tempReward is cleared.
        currentReward = tempReward;

        switch (currentReward.rewardType)
        {
            case RewardType.Character:
                UnlockCharacter((int)currentReward.characterId);
                // The Spine skin, data asset and material are set before Initialize(true) rebuilds
                // the graphic with them.
                skeletonGraphic.initialSkinName = CharacterSelection.GetDefaultSkinName((int)currentReward.characterId);
                skeletonGraphic.skeletonDataAsset = GameManager.instance.characterSkeletonDataAssets[(int)currentReward.characterId].skeletonDataAsset;
                skeletonGraphic.material = GameManager.instance.characterSkeletonDataAssets[(int)currentReward.characterId].material;
                skeletonGraphic.Initialize(true);
                skeletonGraphic.gameObject.SetActive(true);
                break;
            case RewardType.Clothes:
                UnlockClothes((int)currentReward.characterId, currentReward.clothesId);
                // For clothes, the skin is the outfit's clothesName, not the character's default
                // skin.
                skeletonGraphic.initialSkinName = GameManager.instance.unlockedCharacters[(int)currentReward.characterId].availableClothes[currentReward.clothesId].clothesName;
                skeletonGraphic.skeletonDataAsset = GameManager.instance.characterSkeletonDataAssets[(int)currentReward.characterId].skeletonDataAsset;
                skeletonGraphic.material = GameManager.instance.characterSkeletonDataAssets[(int)currentReward.characterId].material;
                skeletonGraphic.Initialize(true);
                skeletonGraphic.gameObject.SetActive(true);
                GameManager.instance.SaveClothesStatus((int)currentReward.characterId);
                break;
            case RewardType.Background:
                UnlockBackground(currentReward.backgroundId);
                rewardIcon.sprite = currentReward.rewardIcon;
                rewardIcon.gameObject.SetActive(true);
                GameManager.instance.SaveBackgroundStatus();
                break;
            case RewardType.PowerUp:
                UnlockPowerUp(currentReward.powerUpId);
                rewardIcon.sprite = currentReward.rewardIcon;
                rewardIcon.gameObject.SetActive(true);
                GameManager.instance.SaveAvailableRewards();
                break;
        }

        // Raising this counter raises the price and click count computed in
        // Gumball.UpdateGumballPrice.
        GameManager.instance.rewardsObtainedCounter++;
        // Persists notifications queued by the unlock methods above.
        GameManager.instance.notificationsManager.SaveNotificationToJson();
        GameUserData.OnlyCommitUserData();

        // Clearing it stops a later enable from granting the same reward twice.
        tempReward = null;
    }

    /// <summary>
    /// Types not listed keep Color.white.
    /// </summary>
    private void SetColor(RewardType rewardType)
    {
        Color tempColor = Color.white;
        switch (rewardType)
        {
            case RewardType.Character:
                tempColor = CharacterColor;
                break;
            case RewardType.Clothes:
                tempColor = CharacterColor;
                break;
            case RewardType.Background:
                tempColor = BackgroundColor;
                break;
            case RewardType.PowerUp:
                tempColor = PowerUpColor;
                break;
        }

        GumBallOneImage.color = tempColor;
        GumBallTwoImage.color = tempColor;
    }

    /// <summary>
    /// Builds the eligible rewards, gives each one its type weight as a running sum, and picks the
    /// first whose running sum exceeds a uniform draw.
    /// </summary>
    private Reward GetNewReward(float rewardTypeProbability, float subcategoryRewardProbability)
    {
        // The list is a new list, but it holds the same Reward objects, so the probability values
        // written below land on GameManager.instance.availableRewards entries.
        var availableRewards = new List<Reward>(GameManager.instance.availableRewards);
        var filteredRewardIndexes = new List<int>();

        for (int i = 0; i < availableRewards.Count; i++)
        {
            var reward = availableRewards[i];
            // A reward is eligible when it passes the unlock rules and has not been received.
            // Power-ups always qualify.
            if (RewardAvailableToBeUnlockedFilter(reward))
            {
                if (!AlreadyReceivedReward(reward))
                {
                    filteredRewardIndexes.Add(i);
                }
            }
        }

        // With nothing eligible, one index, 25 plus RandomGenerator.Next(0, 3), is used as the
        // only candidate.
        if (filteredRewardIndexes.Count == 0)
        {
            filteredRewardIndexes.Add(25 + RandomGenerator.Instance.Next(0, 3));
        }

        List<Reward> orderedRewards = new List<Reward>();
        var totalProbability = 0f;
        for (int i = 0; i < filteredRewardIndexes.Count; i++)
        {
            // The type weight is replaced by the cumulative total. For example, weights of 0.2,
            // 0.5 and 0.3 become 0.2, 0.7 and 1.0.
            availableRewards[filteredRewardIndexes[i]].probability = GetProbabilityBasedOnType(availableRewards[filteredRewardIndexes[i]].rewardType);
            totalProbability += availableRewards[filteredRewardIndexes[i]].probability;
            availableRewards[filteredRewardIndexes[i]].probability = totalProbability;
            
            orderedRewards.Add(availableRewards[filteredRewardIndexes[i]]);
        }

        orderedRewards.OrderBy(x => x.probability);
        float randomReward = RandomGenerator.Instance.NextFloat(0f, totalProbability);
        // The pick uses this fresh draw in [0, totalProbability). With the totals above, a draw of
        // 0.65 is not below 0.2 but is below 0.7, so the second reward is returned.
        rewardTypeProbability = UnityEngine.Random.Range(0f, totalProbability);
        for (int i = 0; i < orderedRewards.Count; i++)
        {
            if (rewardTypeProbability < availableRewards[filteredRewardIndexes[i]].probability)
            {
                return availableRewards[filteredRewardIndexes[i]];
            }
        }

        // Reached when no running sum exceeds the draw, for example when every weight is 0 so that
        // both the total and the draw are 0. It then picks uniformly among the candidates.
        return availableRewards[filteredRewardIndexes[RandomGenerator.Instance.Next(0, filteredRewardIndexes.Count)]];
    }
    
    /// <summary>
    /// Types not listed get weight 0.
    /// </summary>
    private float GetProbabilityBasedOnType(RewardType rewardType)
    {
        switch (rewardType)
        {
            case RewardType.Background:
                return GameManager.instance.backgroundsRewardProbability;
            case RewardType.Character:
                return GameManager.instance.characterProbability;
            case RewardType.Clothes:
                return GameManager.instance.clothesRewardProbability;
            case RewardType.PowerUp:
                return GameManager.instance.powerUpRewardProbability;
        }
        
        return 0f;
    }

    /// <summary>
    /// Returns true for a positive value that does not exceed the type's configured probability.
    /// For example, 0.3 against a clothes probability of 0.4 returns true.
    /// </summary>
    private bool RewardTypeProbabilityFilter(RewardType rewardType, float probability)
    {
        if (probability <= 0)
        {
            return false;
        }

        switch (rewardType)
        {
            case RewardType.PowerUp:
                if (probability <= GameManager.instance.powerUpRewardProbability)
                {
                    return true;
                }
                break;
            case RewardType.Clothes:
                if (probability <= GameManager.instance.clothesRewardProbability)
                {
                    return true;
                }
                break;
            case RewardType.Background:
                if (probability <= GameManager.instance.backgroundsRewardProbability)
                {
                    return true;
                }
                break;
            case RewardType.Character:
                if (probability <= GameManager.instance.characterProbability)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// Characters must unlock in id order, clothes need their character unlocked, backgrounds must
    /// still be locked, and power-ups always pass.
    /// </summary>
    private bool RewardAvailableToBeUnlockedFilter(Reward reward)
    {
        switch (reward.rewardType)
        {
            case RewardType.PowerUp:
                return true;
            case RewardType.Clothes:
                if (GameManager.instance.unlockedCharacters[(int)reward.characterId].unlocked)
                {
                    return true;
                }
                break;
            case RewardType.Background:
                if (!GameManager.instance.unlockedBackgrounds[reward.backgroundId].unlocked)
                {
                    return true;
                }
                break;
            case RewardType.Character:
                // Character id 0 has no predecessor, so it can never pass this filter.
                int previousCharacter = ((int)reward.characterId) - 1;
                if (previousCharacter >= 0 &&
                    GameManager.instance.unlockedCharacters[previousCharacter].unlocked &&
                    !GameManager.instance.unlockedCharacters[(int)reward.characterId].unlocked)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// Power-ups fall through as false, so they are never treated as already received.
    /// </summary>
    private bool AlreadyReceivedReward(Reward reward)
    {
        bool alreadyReceived = false;

        switch (reward.rewardType)
        {
            case RewardType.Background:
                alreadyReceived = GameManager.instance.unlockedBackgrounds[reward.backgroundId].unlocked;
                break;
            case RewardType.Character:
                alreadyReceived = GameManager.instance.unlockedCharacters[(int)reward.characterId].unlocked;
                break;
            case RewardType.Clothes:
                alreadyReceived = GameManager.instance.unlockedCharacters[(int)reward.characterId].availableClothes[reward.clothesId].unlocked;
                break;
                //Power ups may change overtime so they won't be registered
        }

        return alreadyReceived;
    }

    private void UnlockCharacter(int characterId)
    {
        GameManager.instance.unlockedCharacters[characterId].unlocked = true;
        // Also marks outfit 0 unlocked, which queues a NewCloth notification if that outfit was
        // locked.
        UnlockClothes(characterId, 0);

        GameManager.instance.SaveUnlockedCharacters();
        GameManager.instance.SaveClothesStatus(characterId);
    }

    private void UnlockClothes(int characterId, int clothId)
    {
        // The early return avoids duplicate notifications for an outfit that is already owned.
        if (GameManager.instance.unlockedCharacters[characterId].availableClothes[clothId].unlocked)
        {
            return;
        }

        GameManager.instance.unlockedCharacters[characterId].availableClothes[clothId].unlocked = true;
        GameManager.instance.notificationsManager.AddNewClothOnCharacterNotification(characterId, clothId);
    }

    /// <summary>
    /// Adds a background notification on every call, whether or not the background was already
    /// unlocked.
    /// </summary>
    private void UnlockBackground(int backgroundId)
    {
        GameManager.instance.unlockedBackgrounds[backgroundId].unlocked = true;
        GameManager.instance.notificationsManager.AddNewBackgroundNotification(backgroundId);
    }

    /// <summary>
    /// Ids 0, 1 and 2 each raise one power-up stock. Any other id changes nothing.
    /// </summary>
    private void UnlockPowerUp(int powerUpId)
    {
        switch (powerUpId)
        {
            case 0:
                GameManager.instance.rocketPowerUpCount++;
                break;
            case 1:
                GameManager.instance.helmetPowerUpCount++;
                break;
            case 2:
                GameManager.instance.doubleCoinsPowerUpCount++;
                break;
        }
    }
}
