using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TinyRoar.Framework;

/// <summary>
/// This class controls the way the notifications are created, updated and saves them
/// </summary>
public class NotificationsManager : MonoBehaviour
{
    #region Notification Buttons
    //List the buttons on the UI so they can have a the notification popup on them. These buttons may also clear the notifications after being pressed
    public GameObject customizationButtonNotification;
    public GameObject clothSelectionLeftArrowButtonNotification;
    public GameObject clothSelectionRightArrowButtonNotification;
    public GameObject charactersAndClothesButtonNotification;
    public GameObject backgroundsButtonNotification;
    public GameObject[] characterSelectionButtonNotification;
    public GameObject backgroundSelectionLeftArrowButtonNotification;
    public GameObject backgroundSelectionRightArrowButtonNotification;
    #endregion Notification Buttons
    #region Notification Wrapper

    /// <summary>
    /// List of Notifications/Criterias for stuff to be readed in new characters, clothes or backgrounds, between sessions and social interactions
    /// </summary>
    [System.Serializable]
    public class NotificationWrapper
    {
        [SerializeField] public List<Notification> notificationsList = new List<Notification>();
    }

    #endregion Notification Wrapper

    #region Notification
    /// <summary>
    /// Store information for each notification which will be shown on the right button, in the right section, for the right character, clothes or background.
    /// A notification can only have one objecty - a character, a cloth on a character, or a background
    /// </summary>
    [System.Serializable]
    public class Notification
    {
        public NotificationType notificationType;
        /// <summary>
        /// Holds the character id for NewCharacter and NewCloth, and the background id for
        /// NewBackground.
        /// </summary>
        public int notificationId = -1; // Not needed, but stays for Json parsing!
        /// <summary>
        /// Holds the outfit index for NewCloth and stays -1 otherwise.
        /// </summary>
        public int subNotificationId = -1;// used to complement the notificationId because a cloth needs the character Id to indentify which character is the one wearing that cloth
        public bool viewed;

        /// <summary>
        /// Standard constructor for most cases using just notificationId, for situations where two objects are involved (notificationId and subNotificationId),
        /// consult the constructor below
        /// </summary>
        /// <param name="notificationId"></param>
        /// <param name="notificationType"></param>
        public Notification(int notificationId, NotificationType notificationType)
        {
            this.notificationId = notificationId;
            this.notificationType = notificationType;
        }

        /// <summary>
        /// Constructor for NewCloth(notificationId = CharacterId, subNotificationId = ClothOutfit), since the cloth needs the character information as well
        /// </summary>
        public Notification(int notificationId, int subNotificationId, NotificationType notificationType)
        {
            this.notificationId = notificationId;
            this.subNotificationId = subNotificationId;
            this.notificationType = notificationType;
        }
    }

    /// <summary>
    /// JsonUtility stores enums as integers, so reordering these values changes the type of saved
    /// notifications on load.
    /// </summary>
    [System.Serializable]
    public enum NotificationType
    {
        NewCharacter,
        NewCloth,
        NewBackground,
    }
    #endregion Notification

    /// <summary>
    /// This delegate lets us to know when any notification is updated - this updatingis done by NotificationPopup.cs,
    /// which will toggle the notification around the right buttons based on the new update status
    /// </summary>
    public delegate void NotificationPopupUpdate();
    /// <summary>
    /// Only the Remove methods raise this event; the Add methods do not, so badges refresh when one
    /// of those runs or a popup is enabled.
    /// </summary>
    public static event NotificationPopupUpdate OnNotificationPopupUpdate;

    [SerializeField] NotificationWrapper notificationWrapper = new NotificationWrapper();

    private void Awake()
    {
        // Reset before loading, so without a saved key the list starts empty.
        notificationWrapper = new NotificationWrapper();
        LoadNotificationFromJson();
    }

    /// <summary>
    /// Returns a list of notifications - if the list is null, return a new empty one
    /// </summary>
    /// <returns></returns>
    public NotificationWrapper GetWrapper()
    {
        // The fallback wrapper is not stored, so anything added to it is lost.
        return (notificationWrapper != null ? notificationWrapper : new NotificationWrapper());
    }

    /// <summary>
    /// Add a new character at the end of the list - right now the only place it's being used is when the character
    /// is unlocked 
    /// </summary>
    public void AddNewCharacterNotification(int characterId)
    {
        var notification = new Notification(characterId, NotificationType.NewCharacter);
        GetWrapper().notificationsList.Add(notification);
    }

    public void AddNewClothOnCharacterNotification(int characterId, int clothId)
    {
        var notification = new Notification(characterId, clothId, NotificationType.NewCloth);
        GetWrapper().notificationsList.Add(notification);
    }

    public void AddNewBackgroundNotification(int backgroundId)
    {
        var notification = new Notification(backgroundId, NotificationType.NewBackground);
        GetWrapper().notificationsList.Add(notification);
    }

    /// <summary>
    /// Clear a notification by id, type and subtype - use this method when a player is trying to buy an unbought item or and unbought cloth, by changing
    /// the character selection or character through the navigation arrows on the screen
    /// </summary>
    public void RemoveNotificationAndSave(NotificationType notificationType, int notificationId, int subNotificationId = -1)
    {
        RemoveNotification(notificationType, notificationId, subNotificationId);
        SaveNotificationToJson();
    }
    private void RemoveNotification(NotificationType notificationType, int notificationId, int subNotificationId = -1)
    {
        if (notificationWrapper == null) return;

        // Iterates backwards so RemoveAt does not skip the next entry.
        for (var i = notificationWrapper.notificationsList.Count - 1; i >= 0; i--)
        {
            var notification = notificationWrapper.notificationsList[i];
            if (notification.notificationType.Equals(notificationType) && notification.notificationId == notificationId)
            {
                // A subNotificationId of -1 removes every match of the type and id, whatever its
                // sub id.
                if (subNotificationId != -1 && !notification.subNotificationId.Equals(subNotificationId))
                {
                    continue;
                }
                notificationWrapper.notificationsList.RemoveAt(i);
            }
        }

        if (OnNotificationPopupUpdate != null)
        {
            OnNotificationPopupUpdate.Invoke();
        }
    }

    public void SaveNotificationToJson()
    {
        DebugPrint.Print("saving notifications...");
        // Stored under productName + "_Notifications" in PlayerPrefs; the same key is read by
        // LoadNotificationFromJson.
        PlayerPrefs.SetString(Application.productName + "_Notifications", JsonUtility.ToJson(notificationWrapper));
    }

    public void LoadNotificationFromJson()
    {
        DebugPrint.Print("loading notifications...");
        if (!PlayerPrefs.HasKey(Application.productName + "_Notifications"))
            return;

        var notificationsJson = PlayerPrefs.GetString(Application.productName + "_Notifications", string.Empty);

        try
        {
            notificationWrapper = JsonUtility.FromJson<NotificationWrapper>(notificationsJson);
        }
        catch (System.Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Clears all the notifications
    /// </summary>
    public void RemoveAllNotifications()
    {
        if (notificationWrapper == null) return;

        // This only changes memory; it is not saved until SaveNotificationToJson runs.
        notificationWrapper.notificationsList.Clear();

        if (OnNotificationPopupUpdate != null)
            OnNotificationPopupUpdate.Invoke();
    }

    /// <summary>
    /// Removes all the notifications which refer to a locked character, cloth or background
    /// </summary>
    public void RemoveAllInvalidNotifications()
    {
        if (notificationWrapper == null) return;

        for (var i = notificationWrapper.notificationsList.Count - 1; i >= 0; i--)
        {
            var notification = notificationWrapper.notificationsList[i];
            switch (notification.notificationType)
            {
                case NotificationType.NewBackground:
                    if (!GameManager.instance.unlockedBackgrounds[notification.notificationId].unlocked)
                    {
                        notificationWrapper.notificationsList.RemoveAt(i);
                    }
                    break;
                case NotificationType.NewCharacter:
                    if (!GameManager.instance.unlockedCharacters[notification.notificationId].unlocked)
                    {
                        notificationWrapper.notificationsList.RemoveAt(i);
                    }
                    break;
                case NotificationType.NewCloth:
                    // Because || short-circuits, the outfit flag is read only when the character
                    // is unlocked.
                    if (!GameManager.instance.unlockedCharacters[notification.notificationId].unlocked ||
                        !GameManager.instance.unlockedCharacters[notification.notificationId].availableClothes[notification.subNotificationId].unlocked)
                    {
                        notificationWrapper.notificationsList.RemoveAt(i);
                    }
                    break;
            }
        }

        if (OnNotificationPopupUpdate != null)
        {
            OnNotificationPopupUpdate.Invoke();
        }
    }
}
