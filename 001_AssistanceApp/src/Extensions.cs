using System;
using System.Text;
using Xamarin.Forms;

namespace AssistanceApp
{
    public static class Extensions
    {
        const string ChatCommandPrefix = "[cmd]";

        /// <summary>
        /// The member's name, e.g. "Home" for ChatLoginSource.Home.
        /// </summary>
        public static string ToName(this Enum value)
        {
            return Enum.GetName(value.GetType(), value) ?? value.ToString();
        }

        /// <summary>
        /// Type, message and stack trace of the exception and of each inner exception.
        /// </summary>
        public static string ToDetailedString(this Exception ex)
        {
            var sb = new StringBuilder();
            for (var e = ex; e != null; e = e.InnerException)
            {
                sb.AppendLine($"{e.GetType().FullName}: {e.Message}").AppendLine(e.StackTrace);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Marks a chat text as a command: it is sent to the agent but never shown or stored.
        /// </summary>
        public static string ChatCommand(this string text)
        {
            return ChatCommandPrefix + text;
        }

        public static bool IsChatCommand(this string text)
        {
            return text != null && text.StartsWith(ChatCommandPrefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// Adds the child and returns the layout, so calls can be chained.
        /// </summary>
        public static T AddView<T>(this T layout, View child) where T : Layout<View>
        {
            layout.Children.Add(child);
            return layout;
        }

        public static Grid AddView(this Grid grid, View child, int column, int row)
        {
            grid.Children.Add(child, column, row);
            return grid;
        }
    }
}
