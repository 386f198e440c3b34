/*
 * Builds a list row that shows an item's bound CountryName, with its CountryID bound into a hidden
 * label placed ahead of the name in the same horizontal stack.
 */
using SELLATIA.MobileSDK.Model;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class CountryCell : ViewCell
    {
        public Label countryNameLabel { get; private set; }
        public Label countryIDLabel { get; private set; }

        public CountryCell()
        {
            // With IsVisible false the label takes no layout space, but it still holds the bound
            // ID, readable through countryIDLabel.
            this.countryIDLabel = new Label()
            {
                IsVisible = false
            };
            this.countryIDLabel.SetBinding(Label.TextProperty, new Binding(path: "CountryID", mode: BindingMode.Default));

            this.countryNameLabel = new Label
            {
                FontFamily = "Gotham-Book",
                FontSize = 14,
                TextColor = Palette._006,
                Margin = new Thickness (15, 0, 0, 0),
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center
            };
            this.countryNameLabel.SetBinding(Label.TextProperty, new Binding("CountryName"));

            StackLayout mainStackLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15, 5, 10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    this.countryIDLabel,
                    this.countryNameLabel,
                }
            };
            this.View = mainStackLayout;
        }
    }
}
