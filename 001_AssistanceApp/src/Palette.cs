/*
 * Holds the app's colours as static read-only Color values, parsed once from hex strings when the
 * class is first used. The numbered entries are general colours and a few named entries serve
 * particular uses. The aliases at the end reuse numbered entries under readable names.
 */
using Xamarin.Forms;


namespace AssistanceApp
{
    /// <summary>
    /// Colors to be used throughout the app
    /// </summary>
    public static class Palette
    {
        /// <summary>
        /// Color.FromHex accepts strings with or without a leading '#', so both spellings used in
        /// this table give the same kind of value. Six-digit strings produce fully opaque colours.
        /// </summary>
        public static readonly Color _001 = Color.FromHex("ffffff");
        public static readonly Color _002 = Color.FromHex("252561");
        public static readonly Color _003 = Color.FromHex("1F1F51");
        /// <summary>
        /// Uses the same hex string as _002 and _ChatAgentBubble. Each is a separate field, so
        /// changing one string leaves the others as they are.
        /// </summary>
        public static readonly Color _004 = Color.FromHex("252561");
        public static readonly Color _005 = Color.FromHex("3fa1dd");
        public static readonly Color _006 = Color.FromHex("000000");
        public static readonly Color _007 = Color.FromHex("999999");
        public static readonly Color _008 = Color.FromHex("4ca5dc");
        public static readonly Color _009 = Color.FromHex("5c5353");
        public static readonly Color _010 = Color.FromHex("333333");
        public static readonly Color _011 = Color.FromHex("747474");
        public static readonly Color _012 = Color.FromHex("eeeeee");
        public static readonly Color _013 = Color.FromHex("979797");
        public static readonly Color _014 = Color.FromHex("F4862F");
        public static readonly Color _015 = Color.FromHex("DA332C");
        public static readonly Color _016 = Color.FromHex("F4C72E");
        public static readonly Color _017 = Color.FromHex("#C0C0C0");
        public static readonly Color _018 = Color.FromHex("#09096d");
        public static readonly Color _020 = Color.FromHex("#A3A3A3");
        public static readonly Color _019 = Color.FromHex("368ED1");
        public static readonly Color _021 = Color.FromHex("626567");
        public static readonly Color _022 = Color.FromHex("D0D3D4");
        public static readonly Color _023 = Color.FromHex("#444444");
        public static readonly Color _024 = Color.FromHex("#777777");
        public static readonly Color _025 = Color.FromHex("#006400");
        public static readonly Color _026 = Color.FromHex("#E0E0E0");
        public static readonly Color _027 = Color.FromHex("#f5f5f5");
        public static readonly Color _029 = Color.FromHex("#ebebeb");

        /// <summary>
        /// The only eight-digit entry: FromHex reads the first pair as alpha, so this colour is
        /// partly transparent, unlike the six-digit entries.
        /// </summary>
        public static readonly Color _SemiTransparentBackground = Color.FromHex("A6252561");
        public static readonly Color _ChatAgentBubble = Color.FromHex("252561");
        public static readonly Color _ChatGuestBubble = Color.FromHex("0881FE");
        public static readonly Color _ChatVisitorBubble = Color.FromHex("E3E3E8");

        public static readonly Color _CorpDarkBlue = Color.FromHex("#232762");
        public static readonly Color _CorpMediumBlue = Color.FromHex("#2f4696");
        public static readonly Color _CorpLightBlue = Color.FromHex("#6988C0");
        public static readonly Color _MediumBlue = Color.FromHex("#32639E");

        /// <summary>
        /// Named aliases of the colours above, as the chat home page uses them.
        /// NavigationBarBlack is the navigation bar colour of every other page.
        /// </summary>
        public static readonly Color White = _001;
        /// <summary>
        /// Color is a struct, so each alias holds a copy of the value read during type
        /// initialisation. Static initialisers run in declaration order, so an alias moved above
        /// its source field would pick up the default Color instead.
        /// </summary>
        public static readonly Color Black = _006;
        public static readonly Color NearBlack = _010;
        public static readonly Color OffBlack = _023;
        public static readonly Color DarkGrey = _011;
        public static readonly Color Gray = _013;
        public static readonly Color Grey = _012;
        public static readonly Color Orange = _014;
        public static readonly Color NavigationBarBlack = _004;



	}
}
