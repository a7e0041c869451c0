/*
 * Builds and refreshes the background picker from GameManager.unlockedBackgrounds, one
 * BackgroundToggle per entry, and records which background is chosen. Init must run first: it
 * empties the container, creates the toggles and sets isInit, after which OnEnable only refreshes
 * lock and notification state. When a toggle is switched on, ChangeBackground runs: it updates the
 * displayed BackgroundSelector, clears that background's notification, saves the choice to
 * GameManager and reloads the list. The static selectedBackground is shared by these steps and is
 * copied from GameManager in Init.
 */
using System;
using System.Collections.Generic;
using TinyRoar.Framework;
using UnityEngine;

[Serializable]
public class Background
{
	public Sprite backgroundImage;
	public bool unlocked;
}

public class BackgroundSelection : MonoSingleton<BackgroundSelection>
{
	#region Public Properties...

	public BackgroundSelector backgroundSelector;

	public GameObject BackgroundButtonPrefab;
	public Transform BackgroundContainer;

	#endregion

	#region Static Properties...

	public static int selectedBackground = 0;
	#endregion

	#region Private Properties...

	private bool isInit;

	private List<BackgroundToggle> backgroundToggles = new List<BackgroundToggle>();

	#endregion

	#region Functions...

	public void Init()
	{
		DebugPrint.Print(">>> Init BackgroundSelection");

		selectedBackground = GameManager.instance.selectedBackground;

		// Clean up the Background Container...
		for (int i = 0; i < BackgroundContainer.childCount; i++)
		{
			// Destroy is deferred until the end of the frame, so childCount stays the same while
			// this loop runs and every old child is removed.
			Destroy(BackgroundContainer.GetChild(i).gameObject);
		}
		backgroundToggles.Clear();

		ReloadList(true);
		isInit = true;
	}

	private void OnEnable()
	{
		if(!GameManager.instance)
		{
			return;
		}

		if (!isInit)
		{
			return;
		}

		// Refreshing only when toggles exist keeps a list that was never built from being indexed.
		if (backgroundToggles.Count > 0)
		{
			ReloadList();
		}
	}

	private void ReloadList(bool init = false)
	{
		BackgroundToggle current = null;
		BackgroundToggle toAdd = null;

		for (int i = 0; i < GameManager.instance.unlockedBackgrounds.Count; i++)
		{
			Background background = GameManager.instance.unlockedBackgrounds[i];

			// Initialize the Background...
			if (init)
			{
				toAdd = Instantiate(BackgroundButtonPrefab, BackgroundContainer).GetComponent<BackgroundToggle>();
				toAdd.Init();
				// Each new toggle's backgroundID is its index in unlockedBackgrounds, so the ID
				// passed back to ChangeBackground is that index.
				toAdd.backgroundID = i;

				backgroundToggles.Add(toAdd);
				
				// If this Background has an image...
				if (background.backgroundImage)
				{
					toAdd.SetBackgroundImage(background.backgroundImage);
				}

				toAdd.SetUnlocked(background.unlocked);
			}
			// Once we initalized the background, we only update it ( so not creating a new one) ( unless we now come accoss a new one )
			else
			{
				// Refresh mode relies on the toggles having been created in the same order, so
				// that toggle i still matches unlockedBackgrounds[i].
				toAdd = backgroundToggles[i];

				// Check for Notification Id...
				var notification = GameManager.instance.notificationsManager.GetWrapper().notificationsList.Find(
					n => n.notificationType == NotificationsManager.NotificationType.NewBackground && n.notificationId == i);

				// The badge is cleared first and then switched on only when a NewBackground
				// notification with this index is still pending.
				toAdd.SetNotification(false);

				if (notification != null)
				{
					toAdd.SetNotification(true);
				}

				toAdd.SetUnlocked(background.unlocked);
			}

			if (i == selectedBackground)
			{
				current = toAdd;
			}
		}

		// Sets the IS ON state of the current character...
		if (current != null)
		{
			// On the first build this switches the toggle on, and its change handler then runs
			// ChangeBackground for it. Later reloads find the toggle already on, so no change
			// event fires.
			current.SetActive();
		}
	}

	public void ChangeBackground(int backgroundId)
	{
		selectedBackground = backgroundId;

		backgroundSelector.UpdateBackground(selectedBackground);

		// Reset the Notification Counter...
		GameManager.instance.notificationsManager.RemoveNotificationAndSave(NotificationsManager.NotificationType.NewBackground,
				selectedBackground); 
	

		SelectBackground();
		ReloadList();

	}

	public void SelectBackground()
	{
		GameManager.instance.selectedBackground = selectedBackground;
		GameManager.instance.SaveSelectedBackground();
	}
	#endregion
}
