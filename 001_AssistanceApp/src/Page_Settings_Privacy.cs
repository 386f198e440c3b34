using System;
using Xamarin.Forms;
using System.Collections.Generic;
using SELLATIA.MobileSDK.Model;
using PrivacyPolicy = AssistanceApp.Services.ORMMappers.PrivacyPolicy_ORM;
using Acr.UserDialogs;
using System.Text.RegularExpressions;

namespace AssistanceApp
{
    public class Page_Settings_Privacy : Page_Base
    {
        List<PrivacyPolicy> listData;

        public Page_Settings_Privacy()
        {
            DrawScreen();
        }
        protected override void DrawScreen()
        {
            ShowNavBar(true);
            Title = Phrases.Phrase_PrivacyPolicy;
            
			listData = Service.LocalCache.GetPrivacyPolicy();
            StackLayout stcPrivacy = new StackLayout
            {
                Children = { BindPageData(listData) }
            };
            ScrollView scroll = new ScrollView { BackgroundColor = Palette._001, Padding = 10, Content = stcPrivacy };
            Content = scroll;
        }
        public WebView BindPageData(List<PrivacyPolicy> listData)
        {
            WebView webView = new WebView();

            webView.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            webView.VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            webView.Navigating += (sender, e) =>
            {
                onStartNavigating(sender, e);
            };
            webView.Navigated += (sender, e) =>
            {
                onFinishNavigating(sender, e);
            };

            var htmlSource = new HtmlWebViewSource();
            // The viewport tag is appended first so it comes before every section. It fits content
            // to the device width with zoom capped at scale 1.
            htmlSource.Html += "<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/>";
            foreach (PrivacyPolicy item in listData)
            {
                // A section without a heading or a body simply leaves that part out. An empty list
                // produces a page holding only the viewport tag.
                if (!string.IsNullOrEmpty(item.Heading))
                {
                    htmlSource.Html = htmlSource.Html + "<span style='background-color:#262662;color:#ffffff;word-wrap: break-word;'>" + item.Heading + "</span><BR>";
                }
                if (!string.IsNullOrEmpty(item.Body))
                {
                    // Every "rel=" in the body becomes "href=". The rewritten body is stored back
                    // on the cached item.
                    item.Body = System.Text.RegularExpressions.Regex.Replace(item.Body, "rel=", "href=");
                    htmlSource.Html = htmlSource.Html + "<BR><span style='word-wrap: break-word;'>"+ item.Body+"<span><BR><BR>";
                }
            }
            webView.Source = htmlSource;
            return webView;
        }
        void onFinishNavigating(object s, WebNavigatedEventArgs e)
        {
        }

        void onStartNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("file://") != true)
            {
                e.Cancel = true;
                UserDialogs.Instance.HideLoading();
                Device.OpenUri(new Uri(e.Url));
            }
        }
    }
}
