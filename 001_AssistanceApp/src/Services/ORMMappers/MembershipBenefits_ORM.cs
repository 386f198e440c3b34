/*
 * Maps the MembershipBenefits table of benefit text per membership type, with no primary key
 * attribute declared.
 */
using SQLite.Net.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("MembershipBenefits")]
    public class MembershipBenefits_ORM
    {
        public int BenefitID { get; set; }
        public string MembershipType { get; set; }
        public string Body { get; set; }
    }
}
