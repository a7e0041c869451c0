// Stand-in for the TinyRoar framework's Events: holds the gameplay status and reports each change.
using System;

namespace TinyRoar.Framework
{
	public class Events : Singleton<Events>
	{
		/// <summary>
		/// Raised with the old and the new status when the status changes.
		/// </summary>
		public event Action<GameplayStatus, GameplayStatus> OnGameplayStatusChange;

		private GameplayStatus _gameplayStatus = GameplayStatus.Menu;

		public GameplayStatus GameplayStatus
		{
			get { return _gameplayStatus; }
			set
			{
				if (value == _gameplayStatus)
				{
					return;
				}

				GameplayStatus oldStatus = _gameplayStatus;
				_gameplayStatus = value;
				OnGameplayStatusChange?.Invoke(oldStatus, value);
			}
		}
	}
}
