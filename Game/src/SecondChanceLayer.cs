/*
 * Each frame, checks the heart image's fill; once it reaches zero, it hides the in-game and
 * second-chance layers and uses up the second chance.
 */
using UnityEngine;
using UnityEngine.UI;
using TinyRoar.Framework;

public class SecondChanceLayer : MonoBehaviour
{
    public Image hearthImage;

    void Update()
    {
        if(hearthImage.fillAmount <= 0)
        {
            UIManager.Instance.Switch(Layer.Ingame, UIAction.Hide);
            UIManager.Instance.Switch(Layer.SecondChance, UIAction.Hide);
            GameManager.instance.secondChanceAvailable = false;
            GameManager.instance.SecondChance();
            // Refilling the image stops the trigger from firing again on the next frame.
            hearthImage.fillAmount = 1;
        }
    }
}
