/*
 * Sets the attached AudioSource clip to the selected character's name plus "Falling" when both
 * managers exist and sound effects are allowed; it does not call Play itself.
 */
using UnityEngine;
using TinyRoar.Framework;

public class PlayFallingSound : MonoBehaviour
{
    void OnEnable()
    {
        if (!SoundManager.Instance || !GameManager.instance)
        {
            return;
        }

        if (SoundManager.Instance.AllowSoundeffect)
        {
            GetComponent<AudioSource>().clip = SoundManager.Instance.GetAudioClip(GameManager.instance.GetCharacterName(GameManager.instance.selectedCharacter) + "Falling");
        }
    }
}
