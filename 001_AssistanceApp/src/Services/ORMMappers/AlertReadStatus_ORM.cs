/*
 * Maps the AlertReadStatus table, one read flag per alert, keyed by AlertID so each alert has one
 * row.
 */
using SQLite.Net.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("AlertReadStatus")]
    public class AlertReadStatus_ORM
    {
        public AlertReadStatus_ORM() { }
        [PrimaryKey]
        public int AlertID { get; set; }
        public bool IsRead { get; set; }
    }
}
