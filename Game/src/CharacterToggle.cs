/*
 * One entry in the character picker: a Toggle in its parent's ToggleGroup with a Spine preview, a
 * lock overlay, a selection marker and a notification badge. Init must run before use. Selecting
 * the entry passes CharacterID and ClothesID to the character selection, while deselecting it
 * fades the animation out and freezes the preview afterwards. Clicking an unlocked entry that is
 * not selected plays its configured animation once and then loops idle.
 */
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using UnityEngine.EventSystems;

public class CharacterToggle : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{

	#region Serialized Properties...

	[SerializeField] private SkeletonGraphic skeletonGraphic;
	[SerializeField] private Image backgroundImage;
	[SerializeField] private GameObject selectedGameObject;
	[SerializeField] private GameObject lockedGameObject;
	[SerializeField] private GameObject notificationGameObject;

	[SpineAnimation][SerializeField] private string animation;

	[SerializeField] private Color backgroundColor = Color.cyan;

	#endregion


	#region Public Properties...

	[HideInInspector] public int CharacterID;
	[HideInInspector] public int ClothesID;

	#endregion

	#region Private Properties...

	private Toggle toggle;
	private bool lastState;
	private int timer;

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
			Singleton<LayerManager>.Instance.GetLayerEntry(Layer.Customizing).GameObject.GetComponentInChildren<Animator>().Play("FadeOut");
			MonoSingleton<UIManager>.Instance.Switch(Layer.Customizing, UIAction.Hide, 0.16f);
			MonoSingleton<UIManager>.Instance.Switch(Layer.Gumball, UIAction.Show, 0);
			Singleton<LayerManager>.Instance.GetLayerEntry(Layer.Gumball).GameObject.GetComponentInChildren<Animator>().Play("FadeIn");
		}

		// If we can't afford the Gumball...
		else
		{
			MonoSingleton<UIManager>.Instance.Switch(Layer.NoMoney, UIAction.Show, 0);
		}
	}

	public void SetColor(Color color)
	{
		backgroundImage.color = color;
	}

	public void SetSkeletonAndSkin(int charID, int skinID)
	{
		// Returns without changing anything when charID is past the asset array or when its
		// skeleton asset is unset.
		if(GameManager.instance.characterSkeletonDataAssets.Length <= charID || GameManager.instance.characterSkeletonDataAssets[charID].skeletonDataAsset == null)
		{
			return;
		}

		skeletonGraphic.skeletonDataAsset = GameManager.instance.characterSkeletonDataAssets[charID].skeletonDataAsset;
		// Initialize(true) rebuilds the skeleton from the new asset before the skin is applied to
		// it.
		skeletonGraphic.Initialize(true);

		if(skeletonGraphic.Skeleton != null)
		{
			skeletonGraphic.Skeleton.SetSkin(GameManager.instance.unlockedCharacters[charID].availableClothes[skinID].clothesName);
			skeletonGraphic.Skeleton.SetSlotsToSetupPose();
		}

		// The preview is frozen, so it holds its pose until a click unfreezes it.
		skeletonGraphic.freeze = true;
	}

	public void SetActive()
	{
		toggle.isOn = true;
	}

	public void SetNotification(bool state)
	{
		notificationGameObject.SetActive(state);
	}

	public void SetUnlocked(bool state)
	{
		lockedGameObject.SetActive(!state);

		toggle.interactable = state;
		// Locked entries are also dimmed to a dark grey.
		skeletonGraphic.color = state ? Color.white : new Color (0.3f, 0.3f, 0.3f);
	}

	private void ToggleChanged(bool state)
	{
		if (state == lastState)
		{
			return;
		}

		selectedGameObject.SetActive(state);

		if (state)
		{
			GameManager.instance.characterSelection.SetCharacterAndCloth(CharacterID, ClothesID);
		}
		else
		{
			// The animation mixes to empty over 0.5 s, and a freeze is scheduled at 0.6 s, after
			// the mix ends. The timer id is kept so that a later click can cancel the freeze.
			skeletonGraphic.AnimationState.SetEmptyAnimations(0.5f);
			timer = Singleton<Timer>.Instance.Add(0.6f, () =>
			{
				skeletonGraphic.freeze = true;
			});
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

		// Cancels any freeze still pending from a recent deselect before the preview is unfrozen
		// and animated.
		Singleton<Timer>.Instance.Stop(timer);

		skeletonGraphic.freeze = false;
		// The configured animation plays once, and idle is then queued to loop after it.
		skeletonGraphic.AnimationState.SetAnimation(0, animation, false);
		skeletonGraphic.AnimationState.AddAnimation(0, "idle", true, 0);
	}
}
