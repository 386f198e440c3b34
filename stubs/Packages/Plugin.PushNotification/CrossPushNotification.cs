// Stands in for Plugin.PushNotification: registration hands out the push token the start set, through the
// OnTokenRefresh event a platform head hooks up; the start raises the other events itself.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.PushNotification.Abstractions;

namespace Plugin.PushNotification.Abstractions
{
	public class PushNotificationDataEventArgs : EventArgs
	{
		public PushNotificationDataEventArgs(IDictionary<string, object> data)
		{
			Data = data;
		}

		public IDictionary<string, object> Data { get; }
	}

	public class PushNotificationTokenEventArgs : EventArgs
	{
		public PushNotificationTokenEventArgs(string token)
		{
			Token = token;
		}

		public string Token { get; }
	}

	public class PushNotificationErrorEventArgs : EventArgs
	{
		public PushNotificationErrorEventArgs(string message)
		{
			Message = message;
		}

		public string Message { get; }
	}
}

namespace Plugin.PushNotification
{
	public static class CrossPushNotification
	{
		public static PhonePushNotification Current { get; } = new PhonePushNotification();
	}

	public class PhonePushNotification
	{
		public string Token { get; set; }

		public event EventHandler<PushNotificationTokenEventArgs> OnTokenRefresh;

		public Task RegisterForPushNotifications()
		{
			OnTokenRefresh?.Invoke(this, new PushNotificationTokenEventArgs(Token));
			return Task.CompletedTask;
		}

		public void UnregisterForPushNotifications()
		{
		}
	}
}
