/*
 * A tappable capsule that counts clicks up to neededClicks and steps through crack animations as
 * the count grows. neededClicks is read from GameManager on each reset. Each instance subscribes
 * Reset to the static OnReset event in Start and unsubscribes in OnDestroy, so FireReset resets
 * every live capsule.
 */
using System.Collections.Generic;
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.UI;

public class Capsule : MonoBehaviour
{
	#region Delegates...

	public delegate void ResetCapsule();
	public static event ResetCapsule OnReset;

	public static void FireReset()
	{
		if(OnReset != null)
		{
			OnReset();
		}
	}
	#endregion

	#region Public Properties...

	public Gumball gumball;

	public int neededClicks = 50;
	public int currentClicks = 0;
	#endregion

	#region Private Properties...

	private int currentState = 0;

	[SerializeField] private Animator animator;
	[SerializeField] private Text counterText;

	[SerializeField] private List<string> animations;
	#endregion

	private void Start()
	{
		GetComponent<Button>().onClick.AddListener(ClickCapsule);

		OnReset += Reset;

		Reset();
	}

	private void OnDestroy()
	{
		OnReset -= Reset;
	}

	private void Reset()
	{
		gumball.ShowAdsButton(false);

		neededClicks = GameManager.instance.CurrentGumballClicks;

		currentState = 0;
		currentClicks = 0;

		gumball.HideShowAdsButton();

		// The index is clamped, so a state past the end of the list reuses the last animation.
		animator.Play(animations[Mathf.Clamp(currentState, 0, animations.Count - 1)]);

		UpdateText ();
	}

	private void ClickCapsule()
	{
		if(currentClicks >= neededClicks)
		{
			return;
		}

		currentClicks++;


		// Once there are more than five clicks and at least five rewards obtained, the ad button
		// appears if a rewarded video is loaded, or always in the editor.
		if(currentClicks > 5 && GameManager.instance.rewardsObtainedCounter >= 5)
		{
			if(Renrebex.Game.Main.NativeInterface &&
				Renrebex.Game.Main.NativeInterface.Video.IsRewardedVideoLoaded() ||
				Application.isEditor)
			{
				gumball.ShowAdsButton(true);
			}

		}

		// The thresholds are quarters computed with integer math. For 50 needed clicks, the state
		// advances at clicks 12, 25, 37 and 50.
		if(currentClicks >= (currentState + 1) * neededClicks / 4 || currentClicks >= neededClicks)
		{
			currentState++;

			MonoSingleton<SoundManager>.Instance.Play("Crack0" + Random.Range(1,3), SoundManager.SoundType.Soundeffect);
		}

		animator.Play("CapsuleTap");

		animator.Play(animations[Mathf.Clamp(currentState, 0, animations.Count - 1)]);

		UpdateText ();
	}

	public void OpenCapsule()
	{
		animator.Play("CapsuleOpen");

		UpdateText ();
	}

	private void UpdateText()
	{
		counterText.text = currentClicks + "/" + neededClicks;
	}
}
