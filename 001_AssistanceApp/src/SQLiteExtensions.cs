using System;
using System.Linq;
using System.Linq.Expressions;
using SQLite.Net;
namespace AssistanceApp
{
	public static class SQLiteExtensions
	{
		/// <summary>
		/// Inserts when pk is null or no row with that key exists, otherwise updates. Returns the
		/// row count reported by SQLite.Net.
		/// </summary>
		public static int Save<T>(this SQLiteConnection db, object pk, object obj) where T: class, new() 
		{
			//if pk is null then the row is not saved in the database
			if (pk == null || db.Find<T>(pk) == null)
			{
				return db.Insert(obj);
			}

			return db.Update(obj);

		}

		public static void Delete<T>(this SQLiteConnection db, Expression<Func<T, bool>> predicate) where T : class, new()
		{
			// ToList loads the matches first, so rows are not deleted while the query is still
			// being read.
			foreach (var item in db.Table<T>().Where(predicate).ToList())
			{
				db.Delete(item);
			}
		}
		
	}
}
