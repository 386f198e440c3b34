/*
 * Contract returning a SQLite.Net connection from GetDB.
 */
using SQLite.Net;

namespace AssistanceApp.Services
{
    public interface ILocalDB
    {
        SQLiteConnection GetDB();
    }
}
