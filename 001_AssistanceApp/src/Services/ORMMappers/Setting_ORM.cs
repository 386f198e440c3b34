/*
 * Maps the Settings table as key-value strings keyed by SettingKey, so each key can have only one
 * row; the parameterless constructor serves SQLite when reading.
 */
using SQLite.Net.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("Settings")]
    public class Setting_ORM
    {
        public Setting_ORM() { }
        public Setting_ORM(string settingKey, string settingValue)
        {
            this.SettingKey = settingKey;
            this.SettingValue = settingValue;
        }

        [PrimaryKey]
        public string SettingKey { get; set; }
        public string SettingValue { get; set; }
    }
}
