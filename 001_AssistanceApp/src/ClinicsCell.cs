/*
 * Builds a list row that shows an item's bound CountryName and CityName on one line, joined by a
 * fixed comma label, so any item exposing those two properties renders as "Country, City".
 */
using Xamarin.Forms;

namespace AssistanceApp
{
    public class ClinicsCell : ViewCell
    {
        public Label separatorLabel { get; private set; }
        public Label countryNameLabel { get; private set; }
        public Label cityNameLabel { get; private set; }

        public ClinicsCell()
        {
            this.StyleId = "disclosure";
            // The separator has no binding, so the comma always shows, even when CityName is
            // empty.
            this.separatorLabel = new Label
            {
                FontFamily = "Gotham-Book",
                FontSize = 14,
                TextColor = Palette._006,
                Text = ", "
            };

            this.countryNameLabel = new Label
            {
                FontFamily = "Gotham-Book",
                FontSize = 14,
                TextColor = Palette._006,
                LineBreakMode = LineBreakMode.WordWrap
            };
            this.countryNameLabel.SetBinding(Label.TextProperty, new Binding("CountryName"));

            this.cityNameLabel = new Label
            {
                FontFamily = "Gotham-Book",
                FontSize = 14,
                TextColor = Palette._011,
                LineBreakMode = LineBreakMode.WordWrap
            };
            this.cityNameLabel.SetBinding(Label.TextProperty, new Binding("CityName"));

            // Spacing 0 keeps the three labels touching. The separator's own trailing space is the
            // only gap between the country and the city.
            var stackLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15, 5, 10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { this.countryNameLabel, this.separatorLabel, this.cityNameLabel }
            };

            this.View = stackLayout;
        }
    }
}
