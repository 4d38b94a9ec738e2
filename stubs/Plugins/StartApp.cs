// Stand-in for the StartApp ads plug-in (StartApp.StartAppWrapper): banners are only reported on the console.
using System;

namespace StartApp
{
	public static class StartAppWrapper
	{
		public enum BannerType { AUTOMATIC }
		public enum BannerPosition { TOP }

		public static void addBanner(BannerType type, BannerPosition position)
		{
			Console.WriteLine("StartApp banner shown (" + position + ")");
		}

		public static void removeBanner(BannerPosition position)
		{
			Console.WriteLine("StartApp banner removed (" + position + ")");
		}
	}
}
