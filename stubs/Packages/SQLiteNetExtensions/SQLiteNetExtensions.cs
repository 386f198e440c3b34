// Stands in for SQLiteNetExtensions: the one-to-many relation attributes and the *WithChildren operations the
// app calls, written on sqlite-net's own table mappings (table, key and column names come from there).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Attributes
{
	[Flags]
	public enum CascadeOperation
	{
		None = 0,
		CascadeRead = 1,
		CascadeInsert = 2,
		CascadeDelete = 4,
		All = CascadeRead | CascadeInsert | CascadeDelete
	}

	/// <summary>
	/// A list of the child rows whose [ForeignKey] holds this row's primary key. Never a column itself.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class OneToManyAttribute : IgnoreAttribute
	{
		public CascadeOperation CascadeOperations { get; set; }
	}

	/// <summary>
	/// The column holding the primary key of a row of foreignType (indexed, as sqlite-net does for [Indexed]).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ForeignKeyAttribute : IndexedAttribute
	{
		public ForeignKeyAttribute(Type foreignType)
		{
			ForeignType = foreignType;
		}

		public Type ForeignType { get; }
	}
}

namespace SQLiteNetExtensions.Extensions
{
	/// <summary>
	/// One [OneToMany] property of a parent type: the child table and the child column pointing back.
	/// The app's relations all cascade every operation.
	/// </summary>
	sealed class OneToMany
	{
		public PropertyInfo Property;
		public TableMapping Child;
		public TableMapping.Column ForeignKey;

		public static IEnumerable<OneToMany> Of(SQLiteConnection conn, Type parent)
		{
			foreach (var property in parent.GetRuntimeProperties())
			{
				if (property.GetCustomAttribute<OneToManyAttribute>(true) == null)
					continue;
				var childType = property.PropertyType.GetGenericArguments()[0];
				var foreignKey = childType.GetRuntimeProperties()
					.First(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType == parent).Name;
				var child = conn.GetMapping(childType);
				yield return new OneToMany { Property = property, Child = child, ForeignKey = child.FindColumnWithPropertyName(foreignKey) };
			}
		}

		public IEnumerable Items(object parent) => (IEnumerable)Property.GetValue(parent) ?? new object[0];
	}

	public static class ReadOperations
	{
		public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn) where T : new()
		{
			var rows = conn.Table<T>().ToList();
			foreach (var row in rows)
				ReadChildren(conn, row);
			return rows;
		}

		/// <summary>
		/// Like Get: throws InvalidOperationException when no row has that key.
		/// </summary>
		public static T GetWithChildren<T>(this SQLiteConnection conn, object pk) where T : new()
		{
			var row = conn.Get<T>(pk);
			ReadChildren(conn, row);
			return row;
		}

		/// <summary>
		/// Like Find: null when no row has that key.
		/// </summary>
		public static T FindWithChildren<T>(this SQLiteConnection conn, object pk) where T : new()
		{
			var row = conn.Find<T>(pk);
			if (row != null)
				ReadChildren(conn, row);
			return row;
		}

		/// <summary>
		/// Fills each [OneToMany] list with the rows pointing at this row.
		/// </summary>
		static void ReadChildren(SQLiteConnection conn, object element)
		{
			foreach (var relation in OneToMany.Of(conn, element.GetType()))
			{
				var pk = conn.GetMapping(element.GetType()).PK.GetValue(element);
				var list = (IList)Activator.CreateInstance(relation.Property.PropertyType);
				foreach (var child in conn.Query(relation.Child, $"select * from \"{relation.Child.TableName}\" where \"{relation.ForeignKey.Name}\" = ?", pk))
					list.Add(child);
				relation.Property.SetValue(element, list);
			}
		}
	}

	public static class WriteOperations
	{
		public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element)
		{
			conn.RunInTransaction(() => Save(conn, element));
		}

		/// <summary>
		/// Writes each row and its children (the app's children have none of their own, so recursive changes nothing).
		/// </summary>
		public static void InsertOrReplaceAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive)
		{
			conn.RunInTransaction(() =>
			{
				foreach (var element in elements)
					Save(conn, element);
			});
		}

		/// <summary>
		/// Deletes the row after the loaded children in its lists (the app always asks for recursive).
		/// </summary>
		public static void Delete(this SQLiteConnection conn, object element, bool recursive)
		{
			conn.RunInTransaction(() => Remove(conn, element));
		}

		static void Remove(SQLiteConnection conn, object element)
		{
			foreach (var relation in OneToMany.Of(conn, element.GetType()))
				foreach (var child in relation.Items(element))
					Remove(conn, child);
			conn.Delete(element);
		}

		/// <summary>
		/// Inserts the row (a new auto-increment key is left to the database) or replaces it by key. Then each
		/// child in its lists points back to it and is written; rows that pointed to it and are no longer in
		/// the list lose their foreign key.
		/// </summary>
		static void Save(SQLiteConnection conn, object element)
		{
			var map = conn.GetMapping(element.GetType());
			if (map.PK != null && map.PK.IsAutoInc && Convert.ToInt64(map.PK.GetValue(element)) == 0)
				conn.Insert(element);
			else
				conn.InsertOrReplace(element);
			foreach (var relation in OneToMany.Of(conn, element.GetType()))
			{
				var pk = map.PK.GetValue(element);
				var table = relation.Child.TableName;
				var fk = relation.ForeignKey.Name;
				var childPk = relation.Child.PK.Name;
				var keys = new List<object> { pk };
				foreach (var child in relation.Items(element))
				{
					relation.ForeignKey.SetValue(child, pk);
					Save(conn, child);
					keys.Add(relation.Child.PK.GetValue(child));
				}
				var kept = keys.Count > 1 ? $" and \"{childPk}\" not in ({string.Join(",", keys.Skip(1).Select(k => "?"))})" : "";
				conn.Execute($"update \"{table}\" set \"{fk}\" = null where \"{fk}\" = ?{kept}", keys.ToArray());
			}
		}
	}
}
