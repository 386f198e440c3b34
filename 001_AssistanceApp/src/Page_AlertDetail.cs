/*
 * Shows the details of one alert, which is either handed in directly or looked up by its id. Each
 * time the page appears, ShowAlertAsync runs without being awaited. For an id, it tries the local
 * cache and then the remote session, and it maps and caches anything it fetches. ShowAlert then
 * picks either the not-found screen or DrawScreen. DrawScreen lays out the title and date above a
 * web view that renders the alert body inside an HTML template, then marks the alert read.
 */
using System;
using Xamarin.Forms;

using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Model;

using AssistanceApp;
using AssistanceApp.Services;
using AssistanceApp.Services.ORMMappers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace AssistanceApp {
    public class Page_AlertDetail : Page_Base {
        /// <summary>
        /// Set either by the object constructor or by the lookup in ShowAlertAsync. While it is
        /// null, ShowAlert draws the not-found screen and no page view is tracked.
        /// </summary>
        public Alert_ORM CurrentAlert { get; set; }
        /// <summary>
        /// Zero means no lookup is needed; only a positive id makes ShowAlertAsync query the cache
        /// and the remote session.
        /// </summary>
        int currentAlertId = 0;

        /// <summary>
        /// CurrentAlert stays null until ShowAlertAsync resolves this id when the page appears.
        /// </summary>
        public Page_AlertDetail (int alertId) {
            currentAlertId = alertId;
        }

        /// <summary>
        /// Leaves currentAlertId at 0, so ShowAlertAsync skips loading and draws the given alert
        /// straight away.
        /// </summary>
        public Page_AlertDetail (Alert_ORM alert) {
            CurrentAlert = alert;
        }

        protected override void OnAppearing () {
            base.OnAppearing ();
            // The load is started without awaiting, so OnAppearing returns at once. Because this
            // reruns on every appearance, the alert is looked up again and the screen redrawn each
            // time.
            TaskErrorHandler.FireAndForgetSafeAsync (ShowAlertAsync ());
        }

        private async Task ShowAlertAsync () {
            if (currentAlertId > 0) {
                // Disposing the handle when the using block ends hides the loading indicator
                // whether the lookup hits, misses or throws.
                using (UserDialogs.Instance.Loading ()) {
                    LogManager.ShowDebug ("PAGE_ALERT_DETAIL: Loading alert {0} from Push Notification", currentAlertId);
                    CurrentAlert = Service.LocalCache.GetAlert (currentAlertId);
                    if (CurrentAlert == null) {
                        //Pull it from Middleware
                        LogManager.ShowDebug("PAGE_ALERT_DETAIL: Alert {0} is not in SQLite so pulling from Middleware", currentAlertId);
                        try {
                            // Requests the alert in the current content language. Only the first
                            // element of the returned list is used, so an empty list leaves
                            // CurrentAlert null.
                            List<Alert> Alerts = await Service.SELLATIAMobileClient.Session.GetAlert(currentAlertId, Service.LocalCache.Settings.CurrentContentLanguage);
                            if (Alerts.Count > 0) {
                                Alert sellatiaAlert = Alerts[0];
                                // The country name and read flag come from the local cache rather
                                // than from the remote alert, so any read status already recorded
                                // on the device is kept.
                                CurrentAlert = new AssistanceApp.Services.ORMMappers.Alert_ORM () {
                                    CountryID = sellatiaAlert.CountryID,
                                    AlertID = sellatiaAlert.AlertID,
                                    AlertType = sellatiaAlert.AlertType,
                                    IsSpecialAdvisory = sellatiaAlert.IsSpecialAdvisory,
                                    Title = sellatiaAlert.Title,
                                    Body = sellatiaAlert.Body,
                                    LiveAt = sellatiaAlert.LiveAt,
                                    CountryName = Service.LocalCache.GetCountry (sellatiaAlert.CountryID).CountryName,
                                    DateSort = sellatiaAlert.DateSort,
                                    isRead = Service.LocalCache.GetAlertReadStatus (sellatiaAlert.AlertID),
                                    SeverityLevelId = sellatiaAlert.SeverityLevelId
                                };
                                // Caching the mapped alert lets the next open of the same id be
                                // served locally, without a remote call.
                                Service.LocalCache.AddAlert (CurrentAlert);
                            }
                        }
                        catch (Exception ex) {
                            // The exception is logged and not rethrown. If it happens before
                            // CurrentAlert is assigned, CurrentAlert stays null and ShowAlert
                            // shows the not-found message.
                            LogManager.LogException (ex, "PAGE_ALERT_DETAIL: Exception on GetAlert");
                        }

                        // Reached after the remote attempt whether it found the alert, missed or
                        // failed, and clears the app-wide push-processing flag.
                        App.processingPushNotification = false;
                    }

                }
            }

            ShowAlert ();
        }

        private void ShowAlert () {
            LogManager.ShowDebug ("PAGE_ALERT_DETAIL: Showing Alert {0}", currentAlertId);
            if (CurrentAlert == null) {
                LogManager.ShowDebug ("PAGE_ALERT_DETAIL: ShowAlert: CurrentAlert is null. Showing not found.");
                DrawNotFoundScreen ();
                return;
            }     
            DrawScreen();
        }

        /// <summary>
        /// Tracks the view with the alert title as its detail, and only once an alert is available.
        /// </summary>
        protected override void Analytics_TrackPageView () {
            if (CurrentAlert != null) {
                Analytics_TrackPageView ("Alert Selected", CurrentAlert.Title);
            }
        }

        private void DrawNotFoundScreen () {
            LogManager.ShowDebug("Showing Alert not found message");
            var l = new StackLayout { // padding composition of the screen contents
                Padding = new Thickness (10, 10, 10, 0),
                BackgroundColor = Palette._001,
                VerticalOptions = LayoutOptions.Start,
                Children = {
                    new Label { 
                        FontFamily = "Gotham-Book",
                        FontSize = 14,
                        TextColor = Palette._009,
                        LineBreakMode = LineBreakMode.WordWrap,
                        Text = Phrases.Phrase_AlertNotFoundMessage,
                    },
                },
            };
            Content = SetFloatingButton(l);
        }


        protected override void DrawScreen() {
            // Relies on CurrentAlert being non-null; ShowAlert checks that before calling here.
            Title = CurrentAlert.SeverityLevelTitle;

            var WebViewAlertBody = new StackLayout { // padding composition of the screen contents
                Padding = new Thickness (10, 10, 10, 0),
                Children = {
                    new Label { 
                        FontFamily = "Gotham-Medium",
                        FontSize = 20,
                        TextColor = Palette._006,
                        LineBreakMode = LineBreakMode.WordWrap,
                        Text = CurrentAlert.Title,
                        FontAttributes = FontAttributes.Bold
                    },
                    new Label { 
                        FontFamily = "Gotham-Book",
                        FontSize = 14,
                        TextColor = Palette._011,
                        Text = CurrentAlert.DateFormatted
                    },
                },
            };

            // Android gets the stock WebView and other platforms get the custom subclass. The cast
            // gives both branches of the conditional the common WebView type.
            var webViewAlert = Device.RuntimePlatform == Device.Android ? new WebView() : (WebView)new CustomWebview();
            webViewAlert.HorizontalOptions = LayoutOptions.FillAndExpand;
            webViewAlert.VerticalOptions = LayoutOptions.FillAndExpand;
            string HTMLSourceString = DependencyService.Get<IBaseUrl>().AlertDetailHTML;
            // The template's [[ALERT_DETAIL]] marker is replaced by the alert's HTML body. If Body
            // is null, string.Replace removes the marker and leaves the template without alert
            // content.
            webViewAlert.Source = new HtmlWebViewSource {
                Html = HTMLSourceString.Replace ("[[ALERT_DETAIL]]", CurrentAlert.Body)
            };
            // On Android only, a loading indicator is shown when the web view starts navigating
            // and hidden when navigation finishes.
            if (Device.RuntimePlatform == Device.Android) {
                webViewAlert.Navigating += (object sender, WebNavigatingEventArgs e) => {
                    UserDialogs.Instance.ShowLoading ();
                };
                webViewAlert.Navigated += (object sender, WebNavigatedEventArgs e) => {
                    UserDialogs.Instance.HideLoading ();
                };
            }

            var webViewAlertStack = new StackLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = {
                    webViewAlert
                }
            };

            var contentViews = new StackLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Palette._001,
                Children = {
                    WebViewAlertBody,
                    webViewAlertStack
                }
            };

            var scrollView = new ScrollView {
                Content = contentViews,
            };

            BackgroundColor = Palette._001;

            Content = SetFloatingButton(contentViews);

            // The alert is marked read after the layout is built, on every draw, so simply viewing
            // it updates its read status in the cache.
            Service.LocalCache.MarkAlertRead(CurrentAlert);
        }
    }
}
