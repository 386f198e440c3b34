using System;
using System.IO;
using System.Text;

namespace SELLATIA.MobileSDK.Chat.Extensions
{
    /// <summary>
    /// Object extensions.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Asserts the is not null.
        /// </summary>
        /// <param name="input">Input.</param>
        /// <param name="paramName">Parameter name.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static void AssertIsNotNull<T>(this T input, string paramName)
        {
            // With an unconstrained T, a value type is never null here, so the check only ever
            // throws for references and empty nullables.
            if (input == null)
            {
                // The caller's name is passed on so the exception points at the argument at the
                // call site, not at this helper.
                throw new ArgumentNullException(paramName);
            }
        }

        /// <summary>
        /// Asserts the is not null.
        /// </summary>
        /// <param name="input">Input.</param>
        /// <param name="paramName">Parameter name.</param>
        /// <param name="message">Message.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static void AssertIsNotNull<T>(this T input, string paramName, string message)
        {
            // Same rule as the overload above; the message only changes the exception text.
            if (input == null)
            {
                throw new ArgumentNullException(paramName, message);
            }
        }

        /// <summary>
        /// Asserts the is not null or empty.
        /// </summary>
        /// <param name="input">Input.</param>
        /// <param name="paramName">Parameter name.</param>
        public static void AssertIsNotNullOrEmpty(this string input, string paramName)
        {
            // Null and empty are kept apart so callers can tell a missing argument
            // (ArgumentNullException) from a blank one (ArgumentException).
            if (input == null)
                throw new ArgumentNullException(paramName);
            // Null was already rejected above, so this only catches the empty string;
            // whitespace-only input still passes.
            if (string.IsNullOrEmpty(input))
                throw new ArgumentException(string.Empty, paramName);
        }

        /// <summary>
        /// Asserts the is not null or empty.
        /// </summary>
        /// <param name="input">Input.</param>
        /// <param name="paramName">Parameter name.</param>
        /// <param name="message">Message.</param>
        public static void AssertIsNotNullOrEmpty(this string input, string paramName, string message)
        {
            // Same split as the overload above, with the caller's message on both exceptions.
            if (input == null)
                throw new ArgumentNullException(paramName, message);
            // ArgumentException takes the message first and the parameter name second, the reverse
            // of ArgumentNullException.
            if (string.IsNullOrEmpty(input))
                throw new ArgumentException(message, paramName);
        }

        /// <summary>
        /// Converts to stream.
        /// </summary>
        /// <returns>The to stream.</returns>
        /// <param name="content">Content.</param>
        public static Stream ConvertToStream(this string content)
        {
            // The bytes are UTF-8 with no byte-order mark, and the stream starts at position 0.
            // For example, "é" becomes two bytes. The caller owns the stream and must dispose it.
            return new MemoryStream(Encoding.UTF8.GetBytes(content));
        }
    }
}
