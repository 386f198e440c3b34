using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELLATIA.MobileSDK
{
	public static class RegexUtilities
	{
		static readonly Regex hyperlink = new Regex(@"https?://[^\s<>""]+", RegexOptions.IgnoreCase);

		public static bool IsContainsHyperlink(string text)
		{
			return !string.IsNullOrEmpty(text) && hyperlink.IsMatch(text);
		}

		/// <summary>
		/// The http(s) links in the text, in the order they appear.
		/// </summary>
		public static List<string> GetHyperLinks(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return new List<string>();
			}
			return hyperlink.Matches(text).Cast<Match>().Select(m => m.Value).ToList();
		}
	}
}
