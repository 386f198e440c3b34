// Stands in for SQLite.Net-PCL: the connection type and attributes the app uses, handed to sqlite-net-pcl
// ([PrimaryKey] and [AutoIncrement] are sqlite-net's own, through the app's global using aliases).
using System.Collections;

namespace SQLite.Net
{
	/// <summary>
	/// A sqlite-net connection plus the one SQLite.Net-PCL member sqlite-net lacks.
	/// </summary>
	public class SQLiteConnection : SQLite.SQLiteConnection
	{
		public SQLiteConnection(string databasePath) : base(databasePath)
		{
		}

		public int InsertOrReplaceAll(IEnumerable objects)
		{
			return InsertAll(objects, "OR REPLACE");
		}
	}
}

namespace SQLite.Net.Attributes
{
	public class TableAttribute : SQLite.TableAttribute
	{
		public TableAttribute(string name) : base(name)
		{
		}
	}

	public class IgnoreAttribute : SQLite.IgnoreAttribute
	{
	}
}
