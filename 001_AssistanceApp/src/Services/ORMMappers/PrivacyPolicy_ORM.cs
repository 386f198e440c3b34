/*
 * Maps the PrivacyPolicy table of sections, each holding a heading and body with a section ID.
 */
using SQLite.Net.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("PrivacyPolicy")]
    public class PrivacyPolicy_ORM
    {
        public int SectionID { get; set; }
        public string Heading { get; set; }
        public string Body { get; set; }
    }
}
