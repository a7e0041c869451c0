/*
 * Double-coins overlay. On enable it shows the coins collected this round and plays the player's
 * Hit animation, unless Hit or Falling is already playing. Once the heart image's fill reaches
 * zero, it hides the layer and ends the game.
 */
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.UI;

public class DoubleCoinsLayer : MonoBehaviour
{
    [SerializeField] private Text coinsText;

    public Image hearthImage;

    private GameObject player;

    private void Awake()
    {
        player = GameObject.FindGameObjectWithTag("Player");
    }

    private void OnEnable()
    {
        if(GameManager.instance == null)
        {
            return;
        }

        coinsText.text = GameManager.instance.currentCoinsPerRound.ToString();

        var anim = player ? player.GetComponent<Animator>() : null;
        if (player && anim)
        {
            if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Hit") && !anim.GetCurrentAnimatorStateInfo(0).IsName("Falling"))
            {
                anim.SetTrigger("Hit");
            }
        }
    }

    private void Update()
    {
        if(hearthImage.fillAmount <= 0)
        {
            // gameover by coins
            MonoSingleton<UIManager>.Instance.Switch(Layer.DoubleCoins, UIAction.Hide);
            GameManager.instance.GameOver(true);
            // Reset the fill to full so the next time the layer is shown it does not end the game
            // at once.
            hearthImage.fillAmount = 1;
        }
    }
}
