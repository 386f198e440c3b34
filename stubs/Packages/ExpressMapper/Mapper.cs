// Stands in for ExpressMapper: Register<A,B>() with custom members, and Map<A,B> copying the public properties
// of the same name plus the registered members. Only the members the app calls.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ExpressMapper
{
	/// <summary>
	/// The custom members of one (source, destination) pair: destination property name and the source value.
	/// </summary>
	public sealed class MemberConfiguration<T, TN>
	{
		internal readonly Dictionary<string, Func<object, object>> Members = new Dictionary<string, Func<object, object>>();

		public MemberConfiguration<T, TN> Member<TMember, TNMember>(Expression<Func<TN, TNMember>> dest, Expression<Func<T, TMember>> src)
		{
			var read = src.Compile();
			Members[((MemberExpression)dest.Body).Member.Name] = o => read((T)o);
			return this;
		}
	}

	public static class Mapper
	{
		static readonly Dictionary<(Type, Type), Dictionary<string, Func<object, object>>> members = new Dictionary<(Type, Type), Dictionary<string, Func<object, object>>>();

		public static MemberConfiguration<T, TN> Register<T, TN>()
		{
			var configuration = new MemberConfiguration<T, TN>();
			lock (members)
				members[(typeof(T), typeof(TN))] = configuration.Members;
			return configuration;
		}

		public static TN Map<T, TN>(T src)
		{
			Dictionary<string, Func<object, object>> custom;
			lock (members)
				members.TryGetValue((typeof(T), typeof(TN)), out custom);
			object result = Activator.CreateInstance<TN>();
			foreach (var to in typeof(TN).GetProperties())
			{
				if (custom.TryGetValue(to.Name, out var read))
					to.SetValue(result, read(src));
				else
				{
					var from = typeof(T).GetProperty(to.Name);
					if (from != null)
						to.SetValue(result, from.GetValue(src));
				}
			}
			return (TN)result;
		}
	}
}
