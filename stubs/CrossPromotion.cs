// Stand-in for the publisher's cross-promotion plug-in (Percent.CrossPromotion): prints what it
// would show.
using System;

namespace Percent
{
	public static class CrossPromotion
	{
		public static void addShowAdsToQueue()
		{
			Console.WriteLine("cross promotion: ads queued");
		}

		public static void showPrivacyWindow(bool show)
		{
			Console.WriteLine("cross promotion: privacy window " + (show ? "shown" : "hidden"));
		}
	}
}
