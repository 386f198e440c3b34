/*
 * A Label subclass that adds two public fields, a highlight string and a highlight color, and no
 * behaviour.
 */
using Xamarin.Forms;

namespace AssistanceApp
{
	public class OverlayRequirementLabel : Label
	{
		public string HighlightText;
        public Color HighlightTextColor;
    }
}
