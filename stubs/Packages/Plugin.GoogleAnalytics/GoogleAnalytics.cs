// Stands in for Plugin.GoogleAnalytics: keeps the hits the app sends (no analytics service here). Only the
// members the app calls.
using System;
using System.Collections.Generic;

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
		/// <summary>
		/// Every hit sent, one line each, e.g. "event Background/DataSync/Content/0".
		/// </summary>
		public readonly List<string> Hits = new List<string>();

		public string UserId { get; set; }

		void Hit(string line)
		{
			lock (Hits)
				Hits.Add(line);
		}

		public void SetCustomDimension(int index, string value) => Hit($"dimension {index}={value}");
		public void SendView(string screenName) => Hit("view " + screenName);
		public void SendEvent(string category, string action, string label = null, long value = 0) => Hit($"event {category}/{action}/{label}/{value}");
		public void SendException(string description, bool isFatal) => Hit($"exception {description} fatal={isFatal}");
		public void SendTiming(TimeSpan time, string category, string variable, string label) => Hit($"timing {category}/{variable}/{label} {time.TotalMilliseconds}ms");
	}

	public class GoogleAnalytics
	{
		public static GoogleAnalytics Current { get; } = new GoogleAnalytics();

		public Config Config { get; } = new Config();
		public Tracker Tracker { get; } = new Tracker();
	}
}
