/*
 * Maps the ContentType table: one UpdateDate string per content type, keyed by the type name.
 */
using SQLite.Net.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("ContentType")]
    public class ContentType_ORM
    {
        [PrimaryKey]
        public string ContentType { get; set; }
        public string UpdateDate { get; set; }
    }
}
