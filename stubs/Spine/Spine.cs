// Stand-in for the Spine runtime for Unity (Spine, Spine.Unity): skeleton components that keep
// their data asset, current skin, flip and the animations set on them. No skeletal animation or
// rendering: the members the game calls, keeping what it sets.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
	public class Skin
	{
		public string Name { get; }
		public Skin(string name) { Name = name; }
	}

	public class Skeleton
	{
		public Skin Skin { get; private set; }
		public bool flipX;

		public Skeleton(string skinName) { Skin = new Skin(skinName); }

		public void SetSkin(string skinName) => Skin = new Skin(skinName);

		/// <summary>Nothing is drawn, so the setup pose holds no state here.</summary>
		public void SetSlotsToSetupPose() { }
	}

	public class TrackEntry
	{
		public string Animation;
		public bool Loop;
		public float Delay;
	}

	public class AnimationState
	{
		/// <summary>Queued animations per track, the current one first; an empty track means no animation.</summary>
		public readonly Dictionary<int, List<TrackEntry>> tracks = new Dictionary<int, List<TrackEntry>>();

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			var entry = new TrackEntry { Animation = animationName, Loop = loop };
			tracks[trackIndex] = new List<TrackEntry> { entry };
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			var entry = new TrackEntry { Animation = animationName, Loop = loop, Delay = delay };
			if (!tracks.TryGetValue(trackIndex, out var list)) tracks[trackIndex] = list = new List<TrackEntry>();
			list.Add(entry);
			return entry;
		}

		public void SetEmptyAnimations(float mixDuration)
		{
			foreach (var list in tracks.Values) list.Clear();
		}
	}
}

namespace Spine.Unity
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SpineAnimation : Attribute { }

	public class SkeletonDataAsset : ScriptableObject
	{
		public string defaultSkin = "default";
	}

	/// <summary>Skeleton driven by an Animator on the same object.</summary>
	public class SkeletonAnimator : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName = "default";
		[NonSerialized] Skeleton current;

		public Skeleton skeleton => current ?? Initialize(false);
		public Skeleton Skeleton => skeleton;

		/// <summary>Builds the skeleton from the data asset, anew when overwrite is set.</summary>
		public Skeleton Initialize(bool overwrite)
		{
			if (current == null || overwrite) current = new Skeleton(string.IsNullOrEmpty(initialSkinName) ? "default" : initialSkinName);
			return current;
		}
	}

	/// <summary>Skeleton drawn as a UI graphic.</summary>
	public class SkeletonGraphic : Graphic
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName = "default";
		public bool freeze;
		[NonSerialized] Skeleton current;
		[NonSerialized] AnimationState state;

		public Skeleton Skeleton => current ?? Initialize(false);
		public AnimationState AnimationState => state ??= new AnimationState();

		public Skeleton Initialize(bool overwrite)
		{
			if (current == null || overwrite)
			{
				current = new Skeleton(string.IsNullOrEmpty(initialSkinName) ? "default" : initialSkinName);
				state = new AnimationState();
			}
			return current;
		}
	}
}
