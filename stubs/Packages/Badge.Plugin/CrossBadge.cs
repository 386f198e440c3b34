// Stands in for Badge.Plugin: the number on the app icon, which the app only clears.
namespace Badge.Plugin
{
	public static class CrossBadge
	{
		public static PhoneBadge Current { get; } = new PhoneBadge();
	}

	public class PhoneBadge
	{
		public int Count { get; set; }

		public void ClearBadge()
		{
			Count = 0;
		}
	}
}
