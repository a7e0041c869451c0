// Stand-in for the TinyRoar framework's SoundManager: plays the host's clips by name on child
// objects "Audio: NAME"; one music at a time, kept until StopMusic; sound effects go after their
// clip.
using System.Collections.Generic;
using UnityEngine;

namespace TinyRoar.Framework
{
	public class SoundManager : MonoSingleton<SoundManager>
	{
		public enum SoundType
		{
			Music,
			Soundeffect
		}

		/// <summary>
		/// Filled by the host; looked up by clip name.
		/// </summary>
		public List<AudioClip> audioClips = new List<AudioClip>();

		public bool AllowMusic { get; private set; } = true;
		public bool AllowSoundeffect { get; private set; } = true;

		private readonly List<GameObject> _music = new List<GameObject>();

		#region Settings

		/// <summary>
		/// Turning music off stops the playing music.
		/// </summary>
		public void EnableDisableSound(SoundType type, bool enable)
		{
			if (type == SoundType.Music)
			{
				AllowMusic = enable;
				if (!enable)
				{
					StopMusic();
				}
			}
			else
			{
				AllowSoundeffect = enable;
			}
		}

		/// <summary>
		/// Brings the playing sounds back in line with the Allow flags.
		/// </summary>
		public void RestoreSounds()
		{
			EnableDisableSound(SoundType.Music, AllowMusic);
			EnableDisableSound(SoundType.Soundeffect, AllowSoundeffect);
		}

		#endregion

		#region Playing

		/// <summary>
		/// Does nothing when the type is not allowed. pitchVariation moves the pitch at random by up
		/// to that much around 1.
		/// </summary>
		public void Play(string name, SoundType type, bool loop = false, float volume = 1f, float delay = 0f, float pitchVariation = 0f)
		{
			if (type == SoundType.Music ? !AllowMusic : !AllowSoundeffect)
			{
				return;
			}

			if (delay > 0)
			{
				Timer.Instance.Add(delay, () => Play(name, type, loop, volume, 0f, pitchVariation));
				return;
			}

			// New music replaces the music playing.
			if (type == SoundType.Music)
			{
				StopMusic();
			}

			AudioClip clip = GetAudioClip(name);

			GameObject audioObj = new GameObject("Audio: " + name);
			audioObj.transform.SetParent(transform, false);

			AudioSource audioSource = audioObj.AddComponent<AudioSource>();
			audioSource.clip = clip;
			audioSource.loop = loop;
			audioSource.volume = volume;
			audioSource.pitch = 1f + Random.Range(-pitchVariation, pitchVariation);
			audioSource.Play();

			if (type == SoundType.Music)
			{
				_music.Add(audioObj);
			}
			else
			{
				Destroy(audioObj, clip ? clip.length : 0f);
			}
		}

		/// <summary>
		/// Play with the delay before the volume.
		/// </summary>
		public void PlaySound(string name, SoundType type, bool loop = false, float delay = 0f, float volume = 1f, float pitchVariation = 0f)
		{
			Play(name, type, loop, volume, delay, pitchVariation);
		}

		/// <summary>
		/// Destroys every music child at once, so a Find for it right after sees none.
		/// </summary>
		public void StopMusic()
		{
			foreach (GameObject musicObj in _music)
			{
				if (musicObj)
				{
					DestroyImmediate(musicObj);
				}
			}

			_music.Clear();
		}

		/// <summary>
		/// Null when the host gave no clip of that name.
		/// </summary>
		public AudioClip GetAudioClip(string name)
		{
			return audioClips.Find(clip => clip && clip.name == name);
		}

		#endregion
	}
}
