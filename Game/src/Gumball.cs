/*
 * Drives the gumball screen: it toggles the tutorial hand and ads button, moves to the customizing
 * layer after a character or clothes reward, and recomputes the gumball price and click count from
 * the number of rewards obtained.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using TinyRoar.Framework;

public class Gumball : MonoBehaviour
{
    public GameObject tutorialHand;
    public GameObject showAdsButton;

    public void HideTutorialHand()
    {
        tutorialHand.SetActive(false);
    }

    public void HideShowAdsButton()
    {
        showAdsButton.SetActive(false);
    }

    public void ShowAdsButton(bool state)
    {
        showAdsButton.SetActive(state);
    }

    public void GoToCharacterScreen()
    {
        StartCoroutine(GotoCharacterScreenCoroutine());
    }

    /// <summary>
    /// After 0.2 seconds, it switches to customizing only when GetRewardContainer.currentReward is
    /// a character or clothes. Other rewards stay on the gumball layer.
    /// </summary>
    public IEnumerator GotoCharacterScreenCoroutine()
    {
        yield return new WaitForSeconds(0.2f);
        if (GetRewardContainer.currentReward.rewardType == RewardType.Character || GetRewardContainer.currentReward.rewardType == RewardType.Clothes)
        {
            var gumBall = LayerManager.Instance.GetLayerEntry(Layer.Gumball);
            gumBall.GameObject.GetComponentInChildren<Animator>().Play("FadeOut");

            // The gumball layer is hidden with 0.16f passed alongside its FadeOut, and the
            // customizing layer is shown at once with FadeIn.
            UIManager.Instance.Switch(Layer.Gumball, UIAction.Hide, 0.16f);
            UIManager.Instance.Switch(Layer.Customizing, UIAction.Show, 0f);
            
            var customizing = LayerManager.Instance.GetLayerEntry(Layer.Customizing);
            customizing.GameObject.GetComponentInChildren<Animator>().Play("FadeIn");
        }

        yield return null;
    }

    /// <summary>
    /// Updates the gumball price and clicks based on how much gumballs the player has obtained
    /// </summary>
    public void UpdateGumballPrice()
    {
        DebugPrint.Print("UpdateGumballPrice");
        // The cast applies to Pow before the integer division. With 3 rewards and 0 extra clicks,
        // this gives 2 + 8 / 2 = 6, which is then clamped between the starting and maximum clicks.
        GameManager.instance.CurrentGumballClicks = Mathf.Clamp(2 + (int)Mathf.Pow(2, (GameManager.instance.rewardsObtainedCounter + GameManager.instance.additionalGumballClicks)) / 2,
                                                    GameManager.instance.startingGumballClicks,
                                                    GameManager.instance.maxGumballClicks);
        // The price grows linearly. For example, a start of 100, 3 rewards and a step of 50 give
        // 250.
        GameManager.instance.CurrentGumballCost = GameManager.instance.startingGumballCost + (GameManager.instance.rewardsObtainedCounter * GameManager.instance.additionalGumballCost);
    }
}
