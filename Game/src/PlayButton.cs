/*
 * Wires its Button to start a round: the game is reset, the Ingame layer is shown, and the
 * GameOver and Main layers are hidden with arguments of 0.75 and 0.5.
 */
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayButton : MonoBehaviour
{
	#region Functions...

	void Start()
	{
		GetComponent<Button>().onClick.AddListener(Play);
	}

	private void Play()
	{
		DebugPrint.Print(">>> Pressed Play Button " + name);

		GameManager.instance.ResetGame(false);

		MonoSingleton<UIManager>.Instance.Switch(Layer.Ingame, UIAction.Show);
		MonoSingleton<UIManager>.Instance.Switch(Layer.GameOver, UIAction.Hide, 0.75f);
		MonoSingleton<UIManager>.Instance.Switch(Layer.Main, UIAction.Hide, 0.5f);
	}
	#endregion
}
