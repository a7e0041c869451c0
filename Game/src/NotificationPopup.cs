using UnityEngine;

/// <summary>
/// This class controls the notification popup, showing or hiding it based on the notification id and type given by the attached button
/// </summary>
public class NotificationPopup : MonoBehaviour
{

    public GameObject popupObj;
    public NotificationButtonType notificationButtonType;
    /// <summary>
    /// -1 means no id. Per-character buttons and background arrows compare against this value.
    /// </summary>
    public int notificationId = -1;


    #region Enum
    /// <summary>
    /// List of buttons which can have a notification popup attached to them. The enum item order should match what's appearing on the interface!
    /// </summary>
    public enum NotificationButtonType
    {
        CustomizationButton,
        ClothSelectionLeftArrow,
        ClothSelectionRightArrow,
        CharacterAndClothesButton, //one popup for each character - each character button has a notificationId attached
        BackgroundsButton,
        CharacterSelectionButton,
        BackgroundSelectionLeftArrow,
        BackgroundSelectionRightArrow,
    }
    #endregion Enum

    #region MonoBehaviours

    /// <summary>
    /// Adds this class as a delegate to keep track of new updates on the notifications
    /// </summary>
    private void Start()
    {
        // The handler stays subscribed while the object is disabled, until OnDestroy removes it,
        // and OnEnable refreshes the badge again.
        NotificationsManager.OnNotificationPopupUpdate += UpdateNotificationPopup;
    }

    private void OnDestroy()
    {
        NotificationsManager.OnNotificationPopupUpdate -= UpdateNotificationPopup;
    }

    /// <summary>
    /// The first time the popup will toggle visibility is onEnable, since it controlsare related to Character Selection, Background Selection or Customization
    /// </summary>
    private void OnEnable()
    {
        UpdateNotificationPopup();
    }
    #endregion MonoBehaviours

    #region Base Methods

    /// <summary>
    /// popup is here so the popup check can be performed only once even if the scripts are called constantly
    /// </summary>
    public void UpdateNotificationPopup()
    {
        // Unity's bool check also treats a destroyed GameManager as missing.
        if (!GameManager.instance)
        {
            return;
        }

        popupObj.SetActive(false);
        ShowNotification();
    }

    /// <summary>
    /// Shows or hides the popup depending if there are notifications to check
    /// </summary>
    public void ShowNotification()
    {
        // An empty list, or one where every match is viewed, hides the badge.
        popupObj.SetActive(ThereIsAnUnviewedNotification(notificationButtonType));
    }

    /// <summary>
    /// Checks if there is any unviewed notification and 
    /// </summary>
    /// <returns> true if there is a new notification</returns>
    public bool ThereIsAnUnviewedNotification(NotificationButtonType notificationButtonType)
    {
        // A single matching unviewed notification is enough to show the badge.
        for (var i = 0; i < GameManager.instance.notificationsManager.GetWrapper().notificationsList.Count; i++)
        {
            if (NotificationTypeBasedOnButton(GameManager.instance.notificationsManager.GetWrapper().notificationsList[i],
                                GameManager.instance.notificationsManager.GetWrapper().notificationsList[i].notificationType,
                                notificationButtonType) && !GameManager.instance.notificationsManager.GetWrapper().notificationsList[i].viewed)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Based on when the notifications appear and on its type, check if that notification is pertinence to that popup.
    /// i.e: This popup is for the right arrow at the cloth selection, so it will return true it the notification is a new cloth, is being shown at the cloth
    /// selection, is for that character and for the cloth to the right and if the notification referes to a new cloth, then it will return true
    /// </summary>
    private bool NotificationTypeBasedOnButton(NotificationsManager.Notification notification,
                                NotificationsManager.NotificationType notificationType,
                                NotificationButtonType notificationButtonType)
    {
        switch (notificationType)
        {
            case NotificationsManager.NotificationType.NewCharacter:

                //(this notificationId == the character id, so since we already know the notification is new, only do the check if we are trying to display
                //it in the button displays the character avatar, so ONLY the Custmization button, the character selection is the character selection screen, also ONLY
                //if the selected character is the new character, so it will show up when navigating through the screens

                //1. new notification - for every button, if it is the character and clothes button

                if ((notificationButtonType == NotificationButtonType.CustomizationButton ||
                    notificationButtonType == NotificationButtonType.CharacterAndClothesButton ||
                    notificationButtonType == NotificationButtonType.CharacterSelectionButton) &&
                    notificationId == notification.notificationId)
                {
                    return true;
                }

                //2. new notification - only for the customization button
                if (notificationButtonType == NotificationButtonType.CustomizationButton)
                {
                    return true;
                }
                break;

            //Based on the new background - we don't care about these ids since you can only buy one background and not a "background outfit"
            case NotificationsManager.NotificationType.NewBackground:

                //1. new notification - for every button

                if (notificationButtonType == NotificationButtonType.CustomizationButton ||
                    notificationButtonType == NotificationButtonType.BackgroundsButton)
                {
                    return true;
                }

                //2. new notification - for the bg selection left and right arrow if the background is not the one being used

                if (notificationButtonType == NotificationButtonType.BackgroundSelectionRightArrow ||
                    notificationButtonType == NotificationButtonType.BackgroundSelectionLeftArrow)
                {
                    if (notificationId != BackgroundSelection.selectedBackground)
                    {
                        return true;
                    }
                }
                break;

            //Based on the new cloth for a character - we only care about the character id since different characters have unique clothes ids
            case NotificationsManager.NotificationType.NewCloth:

                //1. new notification - for the customization, character avatar at the customization, character and clothfrom the customization screen, and for
                //every button

                if (notificationButtonType == NotificationButtonType.CustomizationButton ||
                    (notificationButtonType == NotificationButtonType.CharacterAndClothesButton ||
                    notificationButtonType == NotificationButtonType.CharacterSelectionButton) &&
                    notificationId == notification.notificationId)
                {
                    return true;
                }

                //2. new notification - for the cloth left and right arrow if it's for the right character and cloth the player is trying to switch to
                if (notificationButtonType == NotificationButtonType.ClothSelectionLeftArrow ||
                    notificationButtonType == NotificationButtonType.ClothSelectionRightArrow)
                    if (notificationId == notification.notificationId &&
                        notification.subNotificationId != CharacterSelection.selectedCloth)
                    {
                        return true;
                    }
                break;
        }
        return false;
    }

    #endregion Base Methods
}
