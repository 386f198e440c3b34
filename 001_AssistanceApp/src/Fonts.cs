/*
 * Constants naming the Gotham font faces. FontNames holds the book, bold and medium names, and the
 * other classes are compile-time aliases of them, so editing FontNames changes every alias.
 */
namespace AssistanceApp
{
    /// <summary>
    /// Names of the Gotham font family, under the names the pages use.
    /// </summary>
    public static class FontNames
    {
        public const string BookFont = "Gotham-Book";
        public const string BoldFont = "Gotham-Bold";
        public const string MediumFont = "Gotham-Medium";
    }

    public static class Fonts
    {
        public const string GothamBook = FontNames.BookFont;
    }

    public static class CustomFonts
    {
        public const string Gotham_Book = FontNames.BookFont;
        public const string Gotham_Bold = FontNames.BoldFont;
        public const string Gotham_Medium = FontNames.MediumFont;
        /// <summary>
        /// This is the only face with no FontNames entry, so editing FontNames leaves it unchanged.
        /// </summary>
        public const string Gotham_BookItalic = "Gotham-BookItalic";
    }

    public static class SELLATIA_Font
    {
        public const string Gotham_Book = FontNames.BookFont;
    }
}
