/*
 * Defines a list cell that shows an icon beside a two-line text stack. The icon binds to Icon, the
 * upper label to SectionID and the lower label to Title, all read from the cell's binding context.
 * The images, labels and layouts are built once in the constructor, and the bindings fill them
 * with the values of whatever item the cell is showing.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace AssistanceApp {
    public class CountryGuideCell : ViewCell {
        public Label sectionLabel { get; private set; }
        public Label titleLabel { get; private set; }
        private CachedImage cellImage;

        public CountryGuideCell() {
            titleLabel = new Label
            {
                FontFamily = "Gotham-Book",
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                TextColor = Palette._024
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));

            sectionLabel = new Label
            {
                FontFamily = "Gotham-Book",
                FontSize = 18,
                TextColor = Palette._023
            };
            // The larger, unbolded label shows the section id above the bolder, smaller title.
            sectionLabel.SetBinding(Label.TextProperty, new Binding("SectionID"));

            // Images stay cached for 90 days, are scaled down to the view's size and are not
            // retried on failure. The default icon shows both while loading and after an error, so
            // a missing or broken Icon value still leaves the row with a picture.
            cellImage = new CachedImage {
                CacheDuration = System.TimeSpan.FromDays(90),
                DownsampleToViewSize = true,
                RetryCount = 0,
                RetryDelay = 250,
                BitmapOptimizations = false,
                HeightRequest = 100,
                LoadingPlaceholder = AppImages.ICON_Super_Default,
                ErrorPlaceholder = AppImages.ICON_Super_Default                
            };
            cellImage.SetBinding(CachedImage.SourceProperty, new Binding("Icon"));


            var stackLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(10, 0, 0, 0),
                Children =
                    {
                        sectionLabel,
                        titleLabel
                    }
            };

            var onDemandCell = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(10, 5, 10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children = 
                    {
						cellImage,
                        stackLayout
                    }
            };


            // The row puts the 100-unit-high icon first and the text stack after it, indented 10
            // units from the icon.
            View = onDemandCell;
        }
    }
}
