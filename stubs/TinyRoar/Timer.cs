// Stand-in for the TinyRoar framework's Timer: runs actions after a delay in unscaled seconds,
// counted from the host's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TinyRoar.Framework
{
	public class Timer : Singleton<Timer>
	{
		private class Entry
		{
			public int Id;
			public float TimeLeft;
			public Action Action;
		}

		private readonly List<Entry> _entries = new List<Entry>();
		private int _lastId;

		public Timer()
		{
			Host.FrameUpdate += OnFrameUpdate;
		}

		/// <summary>
		/// Returns the id Stop takes.
		/// </summary>
		public int Add(float delay, Action action)
		{
			_lastId++;
			_entries.Add(new Entry { Id = _lastId, TimeLeft = delay, Action = action });
			return _lastId;
		}

		public void Stop(int id)
		{
			_entries.RemoveAll(entry => entry.Id == id);
		}

		private void OnFrameUpdate()
		{
			// A copy, as actions may add or stop timers.
			foreach (Entry entry in _entries.ToArray())
			{
				entry.TimeLeft -= Time.unscaledDeltaTime;
				if (entry.TimeLeft <= 0 && _entries.Remove(entry))
				{
					entry.Action();
				}
			}
		}
	}
}
