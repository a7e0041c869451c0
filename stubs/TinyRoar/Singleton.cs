// Stand-in for the TinyRoar framework's Singleton: one plain instance of T, made on first use and
// made anew after the host resets (Host.Generation changes).
using UnityEngine;

namespace TinyRoar.Framework
{
	public class Singleton<T> where T : class, new()
	{
		private static T _instance;
		private static int _generation;

		public static T Instance
		{
			get
			{
				if (_instance == null || _generation != Host.Generation)
				{
					_instance = new T();
					_generation = Host.Generation;
				}

				return _instance;
			}
		}
	}
}
