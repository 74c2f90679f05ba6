// Ad network stand-in (interstitial ads): no network; a requested ad is ready at once and shown ads are counted for the host.
namespace Ads
{
	public class InterstitialAd
	{
		private bool loaded;

		/// <summary>
		/// Ads shown since the last Reset, over all instances.
		/// </summary>
		public static int ShownCount { get; private set; }

		public static void Reset()
		{
			ShownCount = 0;
		}

		public bool IsLoaded { get { return loaded; } }

		public void Request()
		{
			loaded = true;
		}

		/// <summary>
		/// Shows the loaded ad, which is then used up; false when none is loaded.
		/// </summary>
		public bool Show()
		{
			if (!loaded) return false;
			loaded = false;
			ShownCount++;
			return true;
		}
	}
}
