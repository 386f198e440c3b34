using System.Text.RegularExpressions;

namespace AssistanceApp.Helpers
{
    /// <summary>
    /// Format checks for the e-mail and phone fields.
    /// </summary>
    public static class Validation
    {
        /// <summary>
        /// One "@" with a non-empty name before it and a dotted domain after it, no spaces, e.g.
        /// "ann@example.com".
        /// </summary>
        public static bool IsEmailAddress(string text)
        {
            return text != null && Regex.IsMatch(text.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
        }

        /// <summary>
        /// Digits with optional spaces, dashes, dots and brackets and an optional leading "+",
        /// e.g. "44", "+44 20 7946-0000", "(020) 7946 0000".
        /// </summary>
        public static bool IsPhoneNumber(string text)
        {
            return text != null && Regex.IsMatch(text.Trim(), @"^\+?[0-9 ().\-]*[0-9][0-9 ().\-]*$");
        }
    }
}
