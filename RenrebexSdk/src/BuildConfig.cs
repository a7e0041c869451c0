namespace Renrebex.Util
{
	public static class BuildConfig
	{
		/// <summary>
		/// True in prod-or-devel (Debug) builds, false in Release builds.
		/// </summary>
#if DEBUG
		public static bool IsProdOrDevel => true;
#else
		public static bool IsProdOrDevel => false;
#endif
	}
}
