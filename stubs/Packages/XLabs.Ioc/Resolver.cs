// Stands in for XLabs.Ioc: the Resolver the app asks for services, and a SimpleContainer a platform start
// fills and hands to it.
using System;
using System.Collections.Generic;

namespace XLabs.Ioc
{
	/// <summary>
	/// One instance per service type.
	/// </summary>
	public class SimpleContainer
	{
		readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		public SimpleContainer Register<T>(T instance) where T : class
		{
			lock (services)
				services[typeof(T)] = instance;
			return this;
		}

		public T Resolve<T>() where T : class
		{
			lock (services)
				return services.TryGetValue(typeof(T), out var service) ? (T)service : null;
		}
	}

	public static class Resolver
	{
		static SimpleContainer current;

		public static void SetResolver(SimpleContainer resolver)
		{
			current = resolver;
		}

		/// <summary>
		/// The registered service (null when none is).
		/// </summary>
		public static T Resolve<T>() where T : class
		{
			return current.Resolve<T>();
		}
	}
}
