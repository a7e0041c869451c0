// Stand-in for the TinyRoar framework's Vector2i: a pair of ints.
using System;

namespace TinyRoar.Framework
{
	[Serializable]
	public struct Vector2i
	{
		public int x;
		public int y;
	}
}
