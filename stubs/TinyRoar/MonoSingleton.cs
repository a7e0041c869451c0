// Stand-in for the TinyRoar framework's MonoSingleton: the scene's component of type T (inactive
// ones too), or a new GameObject holding one when the scene has none.
using UnityEngine;

namespace TinyRoar.Framework
{
	public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				// A destroyed component counts as null (Unity null rules), so it is looked up again.
				if (!_instance)
				{
					_instance = FindObjectOfType<T>(true);
					if (!_instance)
					{
						_instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}

				return _instance;
			}
		}
	}
}
