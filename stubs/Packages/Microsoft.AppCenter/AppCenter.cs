// Stands in for Microsoft.AppCenter (with Analytics and Crashes): keeps the errors the app reports, which the
// phone stand-in prints, and drops its events (no App Center here). Only the members the app calls.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		public static bool Configured { get; private set; }

		public static void Start(string appSecret, params Type[] services)
		{
			Configured = true;
		}
	}
}

namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics
	{
		public static void TrackEvent(string name, IDictionary<string, string> properties = null)
		{
		}
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public static class Crashes
	{
		public static readonly List<Exception> Errors = new List<Exception>();

		public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
		{
			lock (Errors)
				Errors.Add(exception);
		}
	}
}
