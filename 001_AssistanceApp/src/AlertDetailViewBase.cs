/*
 * Displays one alert as a rounded card: a bold title and a date label bound to the
 * BindingContext's Title and DateFormatted, above a WebView that shows the alert body. The
 * constructor builds the controls and loads the HTML template from the platform IBaseUrl service.
 * It then calls DrawCell to lay them out. When the BindingContext becomes an Alert_ORM, its Body
 * is placed into the template and the WebView reloads.
 */
using AssistanceApp.Services.ORMMappers;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class AlertDetailViewBase : ContentView
    {
        protected Label titleLabel { get; private set; }
        protected Label dateLabel { get; private set; }
        protected WebView webView { get; private set; }
        protected string htmlTemplate { get; set; }
        protected HtmlWebViewSource htmlSource { get; set; }
        private double screenHeight { get; set; }

        public AlertDetailViewBase()
        {
            // Read once here, so the card height set in DrawCell does not follow later changes to
            // the main page's height. MainPage must already be set when this view is created.
            screenHeight = Application.Current.MainPage.Height;

            titleLabel = new Label
            {
                FontFamily = "Gotham-Medium",
                FontSize = 20,
                TextColor = Palette._006,
                LineBreakMode = LineBreakMode.WordWrap,
                FontAttributes = FontAttributes.Bold
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");

            dateLabel = new Label
            {
                FontFamily = "Gotham-Book",
                FontSize = 14,
                TextColor = Palette._011
            };
            dateLabel.SetBinding(Label.TextProperty, "DateFormatted");

            htmlTemplate = DependencyService.Get<IBaseUrl>().AlertDetailHTML;
            webView = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Palette._026
            };

            DrawCell();
        }

        /// <summary>
        /// Builds fresh layouts on each call but reuses the label and WebView instances that the
        /// constructor created.
        /// </summary>
        protected void DrawCell()
        {
            var titleDateLayout = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 0),
                VerticalOptions = LayoutOptions.Start,
                Children ={
					titleLabel,
					dateLabel
				}
            };

            var detailsLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 0,
                Padding = 0,
                Children ={ webView }
            };

            var detailsContent = new StackLayout
            {

                Children ={
					titleDateLayout,
					detailsLayout
				}
            };

            // The height request keeps 78% of the stored screen height. For a height of 800 it is
            // 800 - 176 = 624.
            Frame innerFrame = new Frame
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 0,
                Padding = new Thickness(0, 0, 0, 8),
                HasShadow = false,
                IsClippedToBounds = true,
                CornerRadius = 5,
                Content = detailsContent,
                BackgroundColor = Palette._026,
                HeightRequest = screenHeight - ((screenHeight * 22) / 100),
            };

            Margin = new Thickness(10);
            Content = innerFrame;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var alertORM = BindingContext as Alert_ORM;
            if (alertORM != null)
            {
                // Only the [[ALERT_DETAIL]] marker in the template is replaced by the body. For
                // any BindingContext that is not an Alert_ORM, the WebView keeps its previous
                // source.
                htmlSource = new HtmlWebViewSource()
                {
                    Html = htmlTemplate.Replace("[[ALERT_DETAIL]]", alertORM.Body)
                };
                webView.Source = htmlSource;
            }
        }
    }
}
