/*
 * One entry in the background picker: a Toggle in its parent's ToggleGroup that shows an image, a
 * selection marker, a lock overlay and a notification badge. Init must run before SetActive,
 * SetUnlocked and the click handler, because they use the cached toggle. Switching the toggle on
 * selects this backgroundID through the BackgroundSelection found under the root object. The lock
 * overlay's button opens either the gumball screen or the no-money screen, depending on the coins.
 */
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BackgroundToggle : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
	#region Serialized Properties...

	[SerializeField] private Image backgroundImage;
	[SerializeField] private GameObject selectedGameObject;
	[SerializeField] private GameObject lockedGameObject;
	[SerializeField] private GameObject notifications;

	#endregion

	#region Public Properties...

	public int backgroundID;
	#endregion

	#region Private Properties...

	private Toggle toggle;
	private bool lastState;

	#endregion

	#region Booleans...

	private bool firstSet = true;

	#endregion

	public void Init()
	{
		toggle = GetComponent<Toggle>();
		toggle.group = transform.parent.GetComponent<ToggleGroup>();

		toggle.onValueChanged.AddListener(ToggleChanged);

		selectedGameObject.SetActive(false);

		// Locked Element Button...
		var button = lockedGameObject.GetComponentInChildren<Button>(true);

		button.onClick.AddListener(() =>
		{
			ClickOnLockedElement();
		});
	}

	private void ClickOnLockedElement()
	{
		// If we can afford the Gumball...
		if (GameManager.instance.currentCoins >= GameManager.instance.CurrentGumballCost)
		{
			// With enough coins, the selection layer plays its fade-out and is hidden with a 0.16
			// argument, while the Gumball layer is shown and faded in.
			Singleton<LayerManager>.Instance.GetLayerEntry(Layer.BackgroundSelection).GameObject.GetComponentInChildren<Animator>().Play("FadeOutToMain");
			MonoSingleton<UIManager>.Instance.Switch(Layer.BackgroundSelection, UIAction.Hide, 0.16f);
			MonoSingleton<UIManager>.Instance.Switch(Layer.Gumball, UIAction.Show, 0);
			Singleton<LayerManager>.Instance.GetLayerEntry(Layer.Gumball).GameObject.GetComponentInChildren<Animator>().Play("FadeIn");
		}

		// If we can't afford the Gumball...
		else
		{
			MonoSingleton<UIManager>.Instance.Switch(Layer.NoMoney, UIAction.Show, 0);
		}
	}

	public void SetActive()
	{
		toggle.isOn = true;
	}

	private static void PlaySound()
	{
		if (MonoSingleton<SoundManager>.Instance.AllowSoundeffect)
		{
			MonoSingleton<SoundManager>.Instance.Play("ButtonShow02", SoundManager.SoundType.Soundeffect);
		}
	}

	public void SetBackgroundImage(Sprite sprite)
	{
		backgroundImage.sprite = sprite;
	}

	public void SetNotification(bool state)
	{
		// The badge is looked up by the child name Notifications on every call, which replaces the
		// serialized reference.
		notifications = this.transform.Find("Notifications").gameObject;
		notifications.SetActive(state);
	}

	public void SetUnlocked(bool state)
	{
		if (lockedGameObject)
		{
			lockedGameObject.SetActive(!state);
		}

		// A locked entry cannot be picked through its toggle. Clicks on it reach the lock
		// overlay's button instead.
		toggle.interactable = state;
	}

	private void ToggleChanged(bool state)
	{
		// lastState turns repeated callbacks with the same value into no-ops, so ChangeBackground
		// runs once for each switch-on.
		if (state == lastState)
		{
			return;
		}

		selectedGameObject.SetActive(state);

		if (state)
		{
			this.transform.root.GetComponentInChildren<BackgroundSelection>(true).ChangeBackground(backgroundID);
		}

		lastState = state;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// We would not allow more or less than one toggle...
		if (toggle.isOn || !toggle.interactable)
		{
			return;
		}

		// The sound plays only for a click that will newly select an unlocked entry.
		PlaySound();
	}
}
