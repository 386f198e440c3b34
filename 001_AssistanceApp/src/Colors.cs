/*
 * Named colour values for the app's screens, grouped by area. Each field is either a hex string
 * parsed by Color.FromHex, a built-in Xamarin.Forms colour, or a member of Palette. All are static
 * readonly and evaluated once, when the class is first used. Color is a struct, so callers receive
 * copies and cannot alter the shared values. Several fields repeat the same hex string but stay
 * independent, so changing one leaves the rest as they were.
 */
using Xamarin.Forms;


namespace AssistanceApp
{
    public static class Colors
    {
        /// <summary>
        /// The login colours copy Palette members, so editing the Palette member changes every
        /// field that uses it. LoginFooterBackgroundColor and LoginNavBackgroundColor read the same
        /// member.
        /// </summary>
        public static readonly Color LoginTextColor = Palette._001;
        public static readonly Color LoginBackgroundColor = Palette._004;
        public static readonly Color LoginFooterBackgroundColor = Palette._003;
        public static readonly Color LoginNavBackgroundColor = Palette._003;
        public static readonly Color LoginSeparatorColor = Palette._012;

        //Commom Colors Start here
        public static readonly Color BackgroundColor = Color.FromHex("14038c");
        public static readonly Color LinkTextColor = Palette._004;
        /// <summary>
        /// The hex strings have no leading '#', which FromHex accepts. "262662" splits into red
        /// 0x26, green 0x26 and blue 0x62, which is 38, 38 and 98, at full opacity.
        /// </summary>
        public static readonly Color TextDarkColor = Color.FromHex("262662");

        //Navigation Bar Colors
        public static readonly Color NavigationBarColor = Color.FromHex("262662");
        public static readonly Color NavigationBarTextColor = Palette._001;

        //SlideMenu Colors
        public static readonly Color SlideMenuBarColor = Color.FromHex("333333");
        public static readonly Color SlideMenuBarTextColor = Palette._001;
        /// <summary>
        /// This holds the same "333333" as SlideMenuBarColor but is a separate literal, so the
        /// search bar can be recoloured on its own.
        /// </summary>
        public static readonly Color SlideMenuBar_SearchBarColor = Color.FromHex("333333");


        //Buttons
        public static readonly Color ButtonDarkBackgroundColor = Color.FromHex("262662");
        /// <summary>
        /// The hex string "ffffff" gives the same white as the Color.White used further down; both
        /// forms produce an opaque white.
        /// </summary>
        public static readonly Color ButtonDarkBorderColor = Color.FromHex("ffffff");
        public static readonly Color ButtonDarkTextColor = Color.FromHex("ffffff");

        /// <summary>
        /// The light button's border "0099ff" differs from its background "4ca5dc".
        /// TextButtonLightTextColor uses that background hex as a text colour.
        /// </summary>
        public static readonly Color ButtonLightBackgroundColor = Color.FromHex("4ca5dc");
        public static readonly Color ButtonLightBorderColor = Color.FromHex("0099ff");
        public static readonly Color ButtonLightTextColor = Color.FromHex("ffffff");
        public static readonly Color TextButtonLightTextColor = Color.FromHex("4ca5dc");

        public static readonly Color ButtonGeenDarkBackgroundColor = Color.FromHex("008000");


        /// <summary>
        /// The plain button pairs a built-in white background with "333333" text, the same grey
        /// used by the slide menu bar.
        /// </summary>
        public static readonly Color ButtonBackgroundColor = Color.White;
        public static readonly Color ButtonTextColor = Color.FromHex("333333");

        //Entry Colors

        public static readonly Color EntryBackgroundColor = Color.FromHex("77ABE9");
        /// <summary>
        /// The entry's text and placeholder are both white, so the two are told apart only by other
        /// styling, not by colour.
        /// </summary>
        public static readonly Color EntryTextColor = Color.White;
        public static readonly Color EntryPlaceholderTextColor = Color.White;


        //Separator
        public static readonly Color SeparatorColor = Color.White;

        //SearchBar Colors
        public static readonly Color SearchBarColor = Color.FromHex("C390D4");

        //Cell Separator
        public static readonly Color CellSeparatorColor = Color.FromHex("979797");

        //lIST VIEW

        public static readonly Color AlertCellTitleColor = Color.Black;
        /// <summary>
        /// "666" is three-digit shorthand. Each digit is doubled to "666666", which gives 6 × 17 =
        /// 102 for red, green and blue, a mid grey.
        /// </summary>
        public static readonly Color AlertCellDateColor = Color.FromHex("666");

        public static readonly Color RecipeCellTitleColor = Color.Black;
        public static readonly Color RecipeCellDescriptionColor = Color.FromHex("666");

        /// <summary>
        /// This thumbnail background repeats SearchBarColor's "C390D4" as its own literal.
        /// </summary>
        public static readonly Color ImageThumbnailBackgroundColor = Color.FromHex("C390D4");

        //TemplatedPage
        public static readonly Color RecipeDetailTitleColor = Color.Black;
        public static readonly Color RecipeDetailDescriptionColor = Color.FromHex("666");

        public static readonly Color RecipeDetailDefaultEntryColor = Color.Black;


        /// <summary>
        /// "FFFFe6" mixes upper and lower case letters; FromHex reads hex digits in either case.
        /// </summary>
        public static readonly Color TagViewTAGBackgroundColor = Color.FromHex("FFFFe6");
        public static readonly Color TagViewTAGTextColor = Color.Black;


        public static readonly Color TagViewCATEGORYBackgroundColor = Color.FromHex("66a3ff");
        public static readonly Color TagViewCATEGORYTextColor = Color.Black;

        //Colors In ColorPicker
        public static readonly Color ColorPickerColorOne = Color.FromHex("FFFF00");
        /// <summary>
        /// The twelve picker colours are separate fields named One to Twelve. Nothing here gathers
        /// them into a list, so their order comes only from the names.
        /// </summary>
        public static readonly Color ColorPickerColorTwo = Color.FromHex("FFBF00");
        public static readonly Color ColorPickerColorThree = Color.FromHex("F79338");
        public static readonly Color ColorPickerColorFour = Color.FromHex("F3703C");
        public static readonly Color ColorPickerColorFive = Color.FromHex("FF0000");
        public static readonly Color ColorPickerColorSix = Color.FromHex("9F0064");
        public static readonly Color ColorPickerColorSeven = Color.FromHex("892891");
        public static readonly Color ColorPickerColorEight = Color.FromHex("5E6CB3");
        public static readonly Color ColorPickerColorNine = Color.FromHex("0000FF");
        public static readonly Color ColorPickerColorTen = Color.FromHex("009F8B");
        public static readonly Color ColorPickerColorEleven = Color.FromHex("50B948");
        public static readonly Color ColorPickerColorTwelve = Color.FromHex("BFD730");
    }
}
