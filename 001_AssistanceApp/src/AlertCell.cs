/*
 * Builds an alert card with the summary shown and no disclosure style, drawing its layout when
 * constructed.
 */
using Xamarin.Forms;

namespace AssistanceApp
{
	public class AlertCell : AlertViewBase
	{
		public AlertCell() : base()
        {
            ShowSummary = true;
            ShowDisclosure = false;
			DrawCell();
		}
	}
}
