/*
 * Shows the benefits text for the current member's membership type as HTML in a full-size WebView.
 * The WebView is wrapped by the base page's floating-button helper.
 */
using Xamarin.Forms;
using SELLATIA.MobileSDK.Model;
using MembershipBenefits = AssistanceApp.Services.ORMMappers.MembershipBenefits_ORM;

namespace AssistanceApp
{
    public class Page_Settings_MemberBenefits : Page_Base
    {

        MembershipBenefits data;

        public Page_Settings_MemberBenefits()
        {
            DrawScreen();
        }

        void DrawScreen()
        {
            ShowNavBar(true);
            Title = Phrases.Phrase_MemberBenefits;

            // The cached benefits entry is looked up by the signed-in member's membership type.
            // This happens once, because DrawScreen runs only from the constructor.
            data = Service.LocalCache.GetMembershipBenefits(CurrentUser.Membership.MembershipType);

            BackgroundColor = Palette._001;
            Padding = new Thickness(10, 0, 10, 10);
            Content = SetFloatingButton(BindPageData(data), false);

        }

        public WebView BindPageData(MembershipBenefits data)
        {
            WebView webView = new WebView();

            var htmlSource = new HtmlWebViewSource();
            if (!string.IsNullOrEmpty(data.Body))
            {
                // Html starts as null, which string concatenation treats as empty, so the result
                // is the viewport tag followed by the body. The tag fits the page to the device
                // width and caps zoom at scale 1. With an empty body, no HTML is set and the view
                // stays blank.
                htmlSource.Html = htmlSource.Html + "<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/>" + data.Body;
            }
            webView.Source = htmlSource;

            webView.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            webView.VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            webView.Navigating += (sender, e) =>
            {
            };

            webView.Navigated += (sender, e) =>
            {

            };
            return webView;
        }
    }
}
