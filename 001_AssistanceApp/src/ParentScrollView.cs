/*
 * A ScrollView that the PanCardView controls can drive vertically: each reported y moves the
 * scroll position by the change since the previous y.
 */
using System.ComponentModel;
using PanCardView.Controls;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class ParentScrollView : ScrollView, IOrdinateHandlerParentView
    {
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static new void Preserve()
        {
        }

        double _prevY;

        public virtual void HandleOrdinateValue(double y, bool isFirst)
        {
            if (isFirst)
            {
                _prevY = 0;
            }

            // For example, ScrollY 100, previous y 30 and new y 50 give 80. Targets below 0 or
            // past the end of the content are skipped.
            var targetY = ScrollY + _prevY - y;
            _prevY = y;
            if (Content == null || targetY < 0 || targetY > Content.Height - Height)
            {
                return;
            }
            ScrollToAsync(0, targetY, false);
        }
    }
}
