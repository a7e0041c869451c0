// Stand-in for the TinyRoar framework's RandomGenerator: random numbers drawn from UnityEngine.Random.
using UnityEngine;

namespace TinyRoar.Framework
{
	public class RandomGenerator : Singleton<RandomGenerator>
	{
		/// <summary>
		/// min included, max excluded.
		/// </summary>
		public int Next(int min, int max)
		{
			return Random.Range(min, max);
		}

		public float NextFloat(float min, float max)
		{
			return Random.Range(min, max);
		}
	}
}
