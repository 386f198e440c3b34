/*
 * Restyles the PanCardView page indicators. The constructor builds Frame styles based on the
 * library defaults, adds a background colour setter to each, and assigns them as the selected and
 * unselected indicator styles.
 */
using PanCardView.Controls;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class CustomIndicatorsControl : IndicatorsControl
    {
        public CustomIndicatorsControl()
        {
            Style selectedStyle = new Style(typeof(Frame))
            {
                BasedOn = PanCardView.Controls.Styles.DefaultIndicatorItemStyles.DefaultSelectedIndicatorItemStyle
            };

            // Palette._021 marks the current page's indicator and Palette._022 marks the other
            // pages. Each setter is added before its style is assigned.
            Setter selectedBgColorSetter = new Setter
            {
                Property = BackgroundColorProperty,
                Value = Palette._021
            };

            selectedStyle.Setters.Add(selectedBgColorSetter);

            SelectedIndicatorStyle = selectedStyle;

            Style unselectedStyle = new Style(typeof(Frame))
            {
                BasedOn = PanCardView.Controls.Styles.DefaultIndicatorItemStyles.DefaultSelectedIndicatorItemStyle
            };

            Setter unselectedBgColorSetter = new Setter
            {
                Property = BackgroundColorProperty,
                Value = Palette._022
            };

            unselectedStyle.Setters.Add(unselectedBgColorSetter);

            UnselectedIndicatorStyle = unselectedStyle;
        }
    }
}
