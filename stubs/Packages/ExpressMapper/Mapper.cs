// Stands in for ExpressMapper: Register<A,B>() with custom members, and Map<A,B> copying public properties of
// the same name (assignable or convertible) plus the registered members. Only the members the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace ExpressMapper
{
	public interface IMemberConfiguration<T, TN>
	{
		IMemberConfiguration<T, TN> Member<TMember, TNMember>(Expression<Func<TN, TNMember>> dest, Expression<Func<T, TMember>> src);
	}

	public static class Mapper
	{
		/// <summary>
		/// Custom members per (source, destination) pair: destination property name and the source value.
		/// </summary>
		static readonly Dictionary<(Type, Type), Dictionary<string, Func<object, object>>> members = new Dictionary<(Type, Type), Dictionary<string, Func<object, object>>>();

		sealed class Configuration<T, TN> : IMemberConfiguration<T, TN>
		{
			public Dictionary<string, Func<object, object>> Members;

			public IMemberConfiguration<T, TN> Member<TMember, TNMember>(Expression<Func<TN, TNMember>> dest, Expression<Func<T, TMember>> src)
			{
				var read = src.Compile();
				Members[((MemberExpression)dest.Body).Member.Name] = o => read((T)o);
				return this;
			}
		}

		public static IMemberConfiguration<T, TN> Register<T, TN>()
		{
			lock (members)
				return new Configuration<T, TN> { Members = members[(typeof(T), typeof(TN))] = new Dictionary<string, Func<object, object>>() };
		}

		public static TN Map<T, TN>(T src)
		{
			if (src == null)
				return default(TN);
			Dictionary<string, Func<object, object>> custom;
			lock (members)
				members.TryGetValue((typeof(T), typeof(TN)), out custom);
			var result = Activator.CreateInstance<TN>();
			object boxed = result;
			foreach (var to in typeof(TN).GetRuntimeProperties().Where(p => p.CanWrite && p.SetMethod.IsPublic))
			{
				object value;
				if (custom != null && custom.TryGetValue(to.Name, out var read))
					value = read(src);
				else
				{
					var from = typeof(T).GetRuntimeProperty(to.Name);
					if (from == null || !from.CanRead || !from.GetMethod.IsPublic)
						continue;
					value = from.GetValue(src);
				}
				if (value != null && !to.PropertyType.IsInstanceOfType(value))
					value = Convert.ChangeType(value, Nullable.GetUnderlyingType(to.PropertyType) ?? to.PropertyType);
				to.SetValue(boxed, value);
			}
			return (TN)boxed;
		}
	}
}
