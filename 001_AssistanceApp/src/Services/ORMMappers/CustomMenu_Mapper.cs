/*
 * Maps the HamBurgerMenu table of menu entries, copied field by field from the SDK's CustomMenu.
 * MenuID is the key, so one row is kept per menu ID; the parameterless constructor lets SQLite
 * create rows when reading.
 */
using SQLite.Net.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("HamBurgerMenu")]
    public class CustomMenu_Mapper
    {
        public CustomMenu_Mapper() { }
        public CustomMenu_Mapper (SELLATIA.MobileSDK.Model.CustomMenu menuItem)
        {
            this.MenuID = menuItem.MenuID;
            this.MenuTitle = menuItem.MenuTitle;
            this.ModuleName = menuItem.ModuleName;
            this.MenuIcon = menuItem.MenuIcon;
        }

        [PrimaryKey]
        public int MenuID { get; set; }
        public string MenuTitle { get; set; }
        public string ModuleName { get; set; }
        public string MenuIcon { get; set; }
    }
}
