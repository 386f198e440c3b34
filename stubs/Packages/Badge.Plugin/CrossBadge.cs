// Stands in for Badge.Plugin: the number on the app icon, which the app only clears (no icon here).
namespace Badge.Plugin
{
	public static class CrossBadge
	{
		public static PhoneBadge Current { get; } = new PhoneBadge();
	}

	public class PhoneBadge
	{
		public void ClearBadge()
		{
		}
	}
}
