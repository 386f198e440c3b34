/*
 * Maps the AppMessage table of message texts; the primary key is MessageName, not MessageId, so
 * rows are identified by name.
 */
using SQLite.Net.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("AppMessage")]
    public class AppMessage_ORM : Base_ORM
    {
        public int MessageId { get; set; }
        [PrimaryKey]
        public string MessageName { get; set; }
        public string MessageContent { get; set; }
    }
}
