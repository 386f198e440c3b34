/*
 * Maps the Language table keyed by Locale, with a display name and culture code for each locale.
 */
using SQLite.Net.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("Language")]
    public class Language_ORM : Base_ORM
    {
        [PrimaryKey]
        public string Locale { get; set; }
        public string Name { get; set; }
        public string CultureCode { get; set; }
    }
}
