/*
 * Runs the first-launch onboarding: a splash image, then a non-cyclical carousel of three welcome
 * pages with page indicators. OnAppearing shows the splash, subscribes to the
 * OnBoardingSubmitClick message, fills the page list the first time, waits 1.5 seconds and then
 * calls DrawScreen to replace the splash with the carousel. The message only counts on the last
 * page, where it clears the first-launch setting and raises SkipOnBoarding. OnDisappearing drops
 * the subscription. On Android, the carousel's swipe events step the selected page by one within
 * its bounds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class Page_PreLoginWelcome : Page_Base
    {
        public event EventHandler SkipOnBoarding;
        ActivityIndicator progress;

        List<PreLoginWelcome> lstData;
        /// <summary>
        /// Created once and reused by every DrawPageLoadingScreen call.
        /// </summary>
        CachedImage imageSplash = null;
        Size screenSize;
        CustomCarouselView carouselView;
        CustomIndicatorsControl alertIndicatorsControl;

        #region Constructor
        public Page_PreLoginWelcome() : base()
        {
            lstData = new List<PreLoginWelcome>();

            imageSplash = new CachedImage
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = AppImages.SPLASH_LOAD,
                Aspect = Aspect.Fill
            };

            screenSize = Xamarin.Forms.Device.Info.ScaledScreenSize;

            // Non-cyclical, so the first and last welcome pages are ends of the list rather than
            // wrapping round.
            carouselView = new CustomCarouselView()
            {
                IsCyclical = false,
                ItemTemplate = new DataTemplate(typeof(PreLoginWelcomeView)),
                IsPanInteractionEnabled = true,
                VerticalSwipeThresholdDistance = 2000,
                SwipeThresholdDistance = 20,
                BackgroundColor = Palette._004,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };

            alertIndicatorsControl = new CustomIndicatorsControl();

            ShowNavBar(false);

            BackgroundColor = Palette._004;
            // Swipe handlers are attached once here rather than in OnAppearing, so repeated
            // appearances do not add duplicate handlers.
            AddSwipeEvent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Appends three pages each call; OnAppearing calls it only while the list is still
        /// empty.
        /// </summary>
        void GetData()
        {
            var preLoginWelcome = new PreLoginWelcome();
            preLoginWelcome.TopImageSource = AppImages.PRELOGIN_KNOWBEFOREGO;
            preLoginWelcome.Title = Phrases.Phrase_KnowBeforeYouGo.ToUpper();
            preLoginWelcome.Detail = Phrases.Phrase_KnowBeforeYouGoDetail;
            lstData.Add(preLoginWelcome);

            var preLoginWelcome2 = new PreLoginWelcome();
            preLoginWelcome2.TopImageSource = AppImages.PRELOGIN_CALLASSISTANCE;
            preLoginWelcome2.Title = Phrases.Phrase_CallforAssistance.ToUpper();
            preLoginWelcome2.Detail = Phrases.Phrase_CallforAssistanceDetail;
            lstData.Add(preLoginWelcome2);

            var preLoginWelcome3 = new PreLoginWelcome();
            preLoginWelcome3.TopImageSource = AppImages.PRELOGIN_GETLOCALALERT;
            preLoginWelcome3.Title = Phrases.Phrase_GetLocalAlerts.ToUpper();
            preLoginWelcome3.ButtonCaption = Phrases.Phrase_GotIt;
            // Only the third page gets a button caption and a detail caption, and its detail text
            // depends on the platform.
            preLoginWelcome3.DetailCaption = Phrases.Phrase_EnsurePrivacyConserveBattery;

            if(Device.RuntimePlatform == Device.iOS)
                preLoginWelcome3.Detail = Phrases.Phrase_iOSPreloginLocationService;
            else
                preLoginWelcome3.Detail = Phrases.Phrase_AndroidPreloginLocationService;

            // The platform phrase is turned into a FormattedString so that its <b>…</b> part can
            // be shown in bold.
            preLoginWelcome3.Detail = PrepareString(preLoginWelcome3.Detail.ToString());

            lstData.Add(preLoginWelcome3);

        }

        /// <summary>
        /// Splits the text at the first &lt;b&gt; and &lt;/b&gt; tags into three spans: plain, bold
        /// and plain. For 'Allow &lt;b&gt;Always&lt;/b&gt; access', the split gives 'Allow ' and
        /// 'Always&lt;/b&gt; access' and the closing tag sits at index 6. The spans are therefore
        /// 'Allow ', a bold 'Always' and, after trimming, 'access'. Text without &lt;b&gt; becomes
        /// one plain span, and an empty or null string gives an empty FormattedString. Anything
        /// after a second &lt;b&gt; is not added.
        /// </summary>
        FormattedString PrepareString(string strDetail)
        {
            var title = new FormattedString();

            if (!string.IsNullOrEmpty(strDetail))
            {
                var seperator = "</b>";
                var subString = strDetail.Split(new[] { "<b>" }, StringSplitOptions.RemoveEmptyEntries);

                title.Spans.Add(new Span
                {
                    Text = subString[0],
                });

                if (subString.Length > 1)
                {
                    var indexOfSeperator = subString[1].IndexOf(seperator);
                    var boldTextSpan = subString[1].Substring(0, indexOfSeperator);
                    var remainingSpan = subString[1].Substring(indexOfSeperator + seperator.Length);
                    title.Spans.Add(new Span
                    {
                        Text = boldTextSpan,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 22,
                        FontFamily = "Gotham-BoldItalic"
                    });

                    title.Spans.Add(new Span
                    {
                        Text = remainingSpan.Trim(),
                    });
                }
            }

            return title;
        }

        void AddSwipeEvent()
        {
            // Swipe events are subscribed only on Android; elsewhere the carousel is left to its
            // pan interaction alone.
            if (Device.RuntimePlatform == Device.Android)
            {
                carouselView.SwipedLeft += (sender, e) =>
                {
                    // A left swipe moves forward one page and a right swipe moves back one.
                    cardViewSwipeGesture_OnSwiped(sender, e, 1);
                };
                carouselView.SwipedRight += (sender, e) =>
                {
                    cardViewSwipeGesture_OnSwiped(sender, e, -1);
                };
            }
        }

        void cardViewSwipeGesture_OnSwiped(object sender, EventArgs e, int swipeDirection = 0)
        {

            var selectedCarouselView = carouselView.SelectedItem as PreLoginWelcome;

            if (selectedCarouselView == null)
                return;

            int pos = carouselView.SelectedIndex;

            pos = pos + swipeDirection;

            // Out-of-range moves are ignored. On the last of three pages (index 2), a left swipe
            // gives 3, which is not below ItemsCount, so the selection stays.
            if (pos >= 0 && pos < carouselView.ItemsCount && Device.RuntimePlatform == Device.Android)
            {
                carouselView.SelectedIndex = pos;
            }

        }
        #endregion

        #region Page Setup

        protected async override void OnAppearing()
        {
            // The splash is shown first so that it covers the 1.5-second delay before the carousel
            // is drawn.
            DrawPageLoadingScreen();
            base.OnAppearing();
            // The subscription accepts the message from any ContentView sender, and pressing
            // submit before the last page does nothing.
            MessagingCenter.Subscribe<ContentView>(this, "OnBoardingSubmitClick", (view) =>
            {
                if (carouselView.SelectedIndex == (carouselView.ItemsCount) - 1)
                {
                    Service.LocalCache.Settings.FirstTimeAppLaunch = false;

                    if (SkipOnBoarding != null)
                    {
                        SkipOnBoarding(this, EventArgs.Empty);
                    }
                }
            });

            ShowNavBar(false);

            if (lstData.Count == 0)
                GetData();

            // OnAppearing is async void, so the page appears with the splash and DrawScreen runs
            // only after this delay completes.
            await Task.Delay(1500);

            DrawScreen();
        }

        protected override void OnDisappearing()
        {
            // Removing the subscription here pairs with the Subscribe in OnAppearing, so each
            // appearance holds one subscription.
            MessagingCenter.Unsubscribe<ContentView>(this, "OnBoardingSubmitClick");
        }

        protected override void DrawScreen()
        {

            Grid grid = new Grid
            {
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }

            };

            // The carousel is kept between calls, so it is detached from any earlier parent layout
            // before being placed into the new StackLayout below.
            alertIndicatorsControl.ItemTemplate = new DataTemplate(typeof(IndicatorItemViewTemplate));
            // Added once; later DrawScreen calls reuse the indicators already present.
            if (!carouselView.Children.Contains(alertIndicatorsControl))
                carouselView.Children.Add(alertIndicatorsControl);
            (carouselView.Parent as Layout<View>)?.Children.Remove(carouselView);
            carouselView.WidthRequest = screenSize.Width;
            // Sizes come from the scaled screen size in device-independent units.
            carouselView.HeightRequest = screenSize.Height - 20;

            // An empty list leaves the carousel's previous ItemsSource in place.
            if (lstData != null && lstData.Count > 0)
            {
                carouselView.ItemsSource = lstData;
            }

            var contentView = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                Margin = 0,
                Children ={
                    new StackLayout(){
                       Children ={
                            carouselView
                        }
                    }
                }
            };

            grid.Children.Add(contentView, 0, 0);
            Padding = 0;
            // Clears any background image so that the palette colour shows behind the grid.
            BackgroundImage = string.Empty;
            BackgroundColor = Palette._004;
            Content = grid;
        }

        /// <summary>
        /// Shows only the full-screen splash image in a one-cell grid; DrawScreen later replaces
        /// this content.
        /// </summary>
        protected void DrawPageLoadingScreen()
        {
            Grid grid = new Grid
            {
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            grid.Children.Add(imageSplash, 0, 0);
            Padding = 0;
            BackgroundImage = string.Empty;
            BackgroundColor = Palette._004;
            Content = grid;
        }
        #endregion
    }
}
