// Stand-in for the TinyRoar framework's DebugPrint: log lines go to standard output.
using System;

namespace TinyRoar.Framework
{
	public static class DebugPrint
	{
		public static void Print(string message)
		{
			Console.WriteLine(message);
		}

		public static void Print<T>(T message)
		{
			Console.WriteLine(message);
		}
	}
}
