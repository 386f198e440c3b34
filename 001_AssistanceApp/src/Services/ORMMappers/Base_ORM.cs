/*
 * Empty base class that several table mappers derive from; it adds no columns.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    public class Base_ORM
    {
    }
}
