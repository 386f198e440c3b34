/*
 * Maps the Country table keyed by CountryID; the nullable ints and the Favorite flag can be stored
 * as NULL when a country has no such value.
 */
using SQLite.Net.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("Country")]
    public class Country_ORM : Base_ORM
    {
        [PrimaryKey]
        public int CountryID { get; set; }
        public int? TSSCountryID { get; set; }
        public string CountryName { get; set; }
        public string ChatCountry { get; set; }
        public string CountryCode { get; set; }
        public int? CallingCode { get; set; }
        public int? CenterID { get; set; }
        public bool? Favorite { get; set; }
    }
}
