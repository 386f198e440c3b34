// Stands in for XLabs.Ioc: the Resolver the app asks for services, and a SimpleContainer a platform start
// fills and hands to it.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace XLabs.Ioc
{
	public interface IResolver
	{
		T Resolve<T>() where T : class;
	}

	public interface IDependencyContainer
	{
		IDependencyContainer Register<T>(T instance) where T : class;
		IResolver GetResolver();
	}

	/// <summary>
	/// One instance per service type.
	/// </summary>
	public class SimpleContainer : IDependencyContainer, IResolver
	{
		readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		public IDependencyContainer Register<T>(T instance) where T : class
		{
			lock (services)
				services[typeof(T)] = instance;
			return this;
		}

		public IResolver GetResolver() => this;

		public T Resolve<T>() where T : class
		{
			lock (services)
				return services.TryGetValue(typeof(T), out var service) ? (T)service : null;
		}
	}

	public static class Resolver
	{
		static IResolver current;

		public static void SetResolver(IResolver resolver)
		{
			current = resolver;
		}

		/// <summary>
		/// The registered service; when none is, the one registered with Xamarin.Forms' DependencyService.
		/// </summary>
		public static T Resolve<T>() where T : class
		{
			return current?.Resolve<T>() ?? DependencyService.Get<T>();
		}
	}
}
