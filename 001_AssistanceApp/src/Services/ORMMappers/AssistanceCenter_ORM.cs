/*
 * Maps the AssistanceCenter table: a center's ID, name and phone number, with no primary key
 * attribute declared.
 */
using SQLite.Net.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("AssistanceCenter")]
    public class AssistanceCenter_ORM : Base_ORM
    {
        public int CenterID { get; set; }
        public string CenterName { get; set; }
        public string PhoneNumber { get; set; }
    }
}
