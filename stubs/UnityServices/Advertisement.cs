// Stand-in for Unity Ads: an ad is always ready and every shown ad reports Skipped, unless a test's own
// call to FinishNextAds lets the next ones finish.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Skipped = 1,
		Finished = 2,
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static int adsToFinish;

		/// <summary>For a test only: the next <paramref name="count"/> ads are watched to the end.</summary>
		public static void FinishNextAds(int count) => adsToFinish = count;

		public static bool IsReady() => true;
		public static bool IsReady(string placementId) => true;

		public static void Show() => Show(null, null);

		public static void Show(string placementId, ShowOptions options)
		{
			ShowResult result = adsToFinish > 0 ? ShowResult.Finished : ShowResult.Skipped;
			if (adsToFinish > 0)
			{
				adsToFinish--;
			}
			Console.WriteLine("Ad shown: " + (placementId ?? "video") + " " + result);
			options?.resultCallback?.Invoke(result);
		}
	}
}
