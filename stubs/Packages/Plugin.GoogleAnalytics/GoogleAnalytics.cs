// Stands in for Plugin.GoogleAnalytics: takes the hits the app sends and drops them (no analytics service
// here). Only the members the app calls.
using System;

namespace Plugin.GoogleAnalytics
{
	public class Config
	{
		public string TrackingId { get; set; }
		public string AppName { get; set; }
		public string AppVersion { get; set; }
	}

	public class Tracker
	{
		public string UserId { get; set; }

		public void SetCustomDimension(int index, string value) { }
		public void SendView(string screenName) { }
		public void SendEvent(string category, string action, string label = null, long value = 0) { }
		public void SendException(string description, bool isFatal) { }
		public void SendTiming(TimeSpan time, string category, string variable, string label) { }
	}

	public class GoogleAnalytics
	{
		public static GoogleAnalytics Current { get; } = new GoogleAnalytics();

		public Config Config { get; } = new Config();
		public Tracker Tracker { get; } = new Tracker();
	}
}
