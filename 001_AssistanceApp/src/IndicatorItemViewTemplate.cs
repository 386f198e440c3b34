/*
 * Adds nothing to IndicatorItemView; the prelogin page sets it as the indicator item template.
 */
using PanCardView.Controls;

namespace AssistanceApp
{
    public class IndicatorItemViewTemplate : IndicatorItemView
    {
        public IndicatorItemViewTemplate()
        {
        }
    }
}
