using SQLite.Net.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    /// <summary>
    /// Terms and conditions section row; no primary key is declared.
    /// </summary>
    [Table("TermsAndConditions")]
    public class TermsAndConditions_ORM : Base_ORM
    {
        public int SectionID { get; set; }
        public string Heading { get; set; }
        public string Body { get; set; }
    }
}
