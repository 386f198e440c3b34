/*
 * Builds a settings page with two pickers, one for content language and one for interface
 * language, both filled from the cached interface-language list with a "Default" entry added at
 * the top. Each picker starts on the stored setting and applies the user's choice through the
 * language service. On iOS the choice is applied when the picker loses focus; on other platforms
 * it is applied when the selected index changes. An interface change needs a network connection,
 * is skipped when the locale is unchanged, and rebuilds the whole page on success so the text uses
 * the new phrases. A content change is followed by an alert sync.
 */
using SELLATIA.MobileSDK.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AssistanceApp
{
    /////======Overview======/////

    //This page is used by the user to adjust language settings.

    public class Page_Settings_Language : Page_Base
    {

        /// <summary>
        /// After GetLanguages runs, this holds the same list instance as interfaceLanguages, so
        /// both pickers show identical entries, including the Default one.
        /// </summary>
        List<Language> contentLanguages;
        List<Language> interfaceLanguages;
        Label lblContent, lblInterface;
        BindablePicker expickerContent, expickerInterface;

        /// <summary>
        /// The page is built here, and SetInterfaceLanguage builds it again after a successful
        /// interface change.
        /// </summary>
        public Page_Settings_Language() {
            DrawScreen();
        }

        /// <summary>
        /// The Default entry takes the device culture's two-letter code if the service supports it,
        /// and "en" otherwise. For example, a supported device culture "de" makes entry 0 "Default
        /// (&lt;name of the de entry&gt;)" with locale "de".
        /// </summary>
        void GetLanguages() {
            interfaceLanguages = Service.LocalCache.GetInterfaceLanguages(Service.LocalCache.Settings.CurrentInterfaceLanguage);

            var currentCultureLanguageCode = Service.Language.GetCurrentCulture().TwoLetterISOLanguageName;
            var defaultInterfaceLanguageCode = "en";
            if (Service.Language.SupportedInterfaceLanguage(currentCultureLanguageCode)) {
                defaultInterfaceLanguageCode = currentCultureLanguageCode;
            }

            var defaultLanguage = interfaceLanguages.FirstOrDefault(l => l.locale == defaultInterfaceLanguageCode);

            // Entry 0 now shares its locale with a real entry further down the list, so a locale
            // lookup with FirstOrDefault matches this Default entry first whenever the stored
            // locale equals the default code.
            interfaceLanguages.Insert(0, new Language() { name = $"{Phrases.Phrase_Default} ({defaultLanguage.name})", locale = defaultLanguage.locale, cultureCode = defaultLanguage.cultureCode });
            // This copies the reference, not the list.
            contentLanguages = interfaceLanguages;
            Service.Language.SupportedInterfaceLanguage(currentCultureLanguageCode);
        }

        protected override void DrawScreen() {
            ShowNavBar(true);
            Title = Phrases.Phrase_Settings_Languages;

            // Runs before any control is made, because both pickers take their ItemsSource from
            // the lists it fills.
            GetLanguages();

            Image downarrow = new Image { Source = AppImages.Down_Arrow_Chooser, HorizontalOptions = LayoutOptions.End, WidthRequest = 18, HeightRequest = 9, Margin = new Thickness(0, 0, 0, 4), VerticalOptions = LayoutOptions.End };

            // Content Language
            lblContent = new Label() {
                Text = Phrases.Phrase_ContentLanguage,
                TextColor = Palette._009,
                FontFamily = "Gotham-Book",
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 10, 0, 5)
            };

            expickerContent = new BindablePicker() {
                DisplayMemberPath = "name",
                SelectedValuePath = "locale",
                HasBorder = false,
                AutomationId = "expickerContent",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0),
            };
            expickerContent.ItemsSource = (contentLanguages).AsEnumerable();
            if (contentLanguages != null) {
                // Choice order is the stored content locale, then "en", then index 0. When the
                // stored locale equals the default code, this match is the Default entry at index
                // 0.
                var displayLanguage = contentLanguages.Where(x => x.locale.Equals(Service.LocalCache.Settings.CurrentContentLanguage)).FirstOrDefault();
                if (displayLanguage != default(Language)) {
                    // The picker index is found by display name in the picker's Items, not by
                    // position in contentLanguages.
                    expickerContent.SelectedIndex = expickerContent.Items.IndexOf(displayLanguage.name);
                }
                else {
                    displayLanguage = contentLanguages.Where(x => x.locale.Equals("en")).FirstOrDefault(); //Fallback to English if language not found.
                    if (displayLanguage != default(Language)) {
                        expickerContent.SelectedIndex = expickerContent.Items.IndexOf(displayLanguage.name);
                    }
                    else {
                        // Index 0 is the Default entry inserted by GetLanguages.
                        expickerContent.SelectedIndex = 0; //Fallback to Default if English not available in this chooser.
                    }
                }
            }

            TapGestureRecognizer tapContent = new TapGestureRecognizer();
            // Tapping anywhere on the row, picker or arrow, opens the picker. Unfocusing first
            // lets a tap re-open a picker that still reports focus.
            tapContent.Tapped += (s, e) => {
                Device.BeginInvokeOnMainThread(() => {
                    if (expickerContent.IsFocused) {
                        expickerContent.Unfocus();
                    }
                    expickerContent.Focus();
                });
            };

            StackLayout stackContent = new StackLayout { VerticalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Children = { expickerContent, downarrow } };
            stackContent.GestureRecognizers.Add(tapContent);

            // Interface Language
            Image downarrow1 = new Image { Source = AppImages.Down_Arrow_Chooser, HorizontalOptions = LayoutOptions.End, WidthRequest = 18, HeightRequest = 9, Margin = new Thickness(0, 0, 0, 4), VerticalOptions = LayoutOptions.End };
            lblInterface = new Label() {
                Text = Phrases.Phrase_InterfaceLanguage,
                TextColor = Palette._009,
                FontFamily = "Gotham-Book",
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 10, 0, 5)
            };

            expickerInterface = new BindablePicker() {
                DisplayMemberPath = "name",
                SelectedValuePath = "locale",
                HasBorder = false,
                AutomationId = "expickerInterface",
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            expickerInterface.ItemsSource = (interfaceLanguages).AsEnumerable();
            if (interfaceLanguages != null) {
                // The current interface locale is looked up the same way as the content locale,
                // but with no "en" or index-0 fallback.
                expickerInterface.SelectedIndex = expickerInterface.Items.IndexOf(interfaceLanguages.Where(x => x.locale.Equals(Service.LocalCache.Settings.CurrentInterfaceLanguage)).FirstOrDefault().name);
            }

            TapGestureRecognizer tapInterface = new TapGestureRecognizer();
            tapInterface.Tapped += (s, e) => {
                Device.BeginInvokeOnMainThread(() => {
                    if (expickerInterface.IsFocused) {
                        expickerInterface.Unfocus();
                    }
                    expickerInterface.Focus();
                });
            };

            StackLayout stackInterface = new StackLayout { VerticalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Children = { expickerInterface, downarrow1 } };
            stackInterface.GestureRecognizers.Add(tapInterface);

            // The handlers are attached only after both initial SelectedIndex values are set, so
            // setting up the page does not trigger a language change.
            if (Device.OS == TargetPlatform.iOS) {
                expickerContent.Unfocused += ExpickerContent_Unfocused;
                expickerInterface.Unfocused += ExpickerInterface_Unfocused;
            }
            else {
                expickerContent.SelectedIndexChanged += ExpickerContent_SelectedIndexChanged;
                expickerInterface.SelectedIndexChanged += ExpickerInterface_SelectedIndexChanged;
            }

            StackLayout contentsAll = new StackLayout {
                Padding = new Thickness(20, 10, 20, 50),
                Children = {

                        new Label {
                            Text = Phrases.Phrase_HeaderContentSetting,
                            FontFamily = "Gotham-Book",
                            FontSize = 14,
                            LineBreakMode = LineBreakMode.WordWrap,
                            HeightRequest = 50,
                            MinimumWidthRequest = 50,
                            TextColor = Palette._009,
                        },

                        lblContent,  Separator(1), stackContent, Separator(1),
                        lblInterface, Separator(1), stackInterface, Separator(1)
                    }
            };

            // Wrapping contentsAll in an inner StackLayout inside the ScrollView keeps the padded
            // column scrollable on small screens.
            var scroll = new ScrollView { BackgroundColor = Palette._001, Content = new StackLayout { Children = { contentsAll } } };
            Content = SetFloatingButton(scroll, false);
        }

        /// <summary>
        /// Every path that shows the loading dialog also hides it, including the unchanged-locale
        /// return and the catch block.
        /// </summary>
        async Task SetInterfaceLanguage()
        {
            try
            {
                // The selected value is read before the network check, so an empty selection fails
                // here and goes to the catch block, which only logs.
                var interfaceLanguageLocale = expickerInterface.SelectedValue.ToString();
                if (!Service.NetworkService.IsConnected()) {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }

                var currentInterfaceLanguage = Service.LocalCache.Settings.CurrentInterfaceLanguage;
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading();

                // On iOS this runs on every unfocus, even when the user kept the same entry. This
                // check stops a reload then, and also when the Default entry shares the current
                // locale.
                if (currentInterfaceLanguage == interfaceLanguageLocale) {
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    return;
                }

                if (await Service.Language.ChangeInterfaceLanguage(interfaceLanguageLocale)) {
                    // Rebuilds all controls and re-fetches the language lists, so labels and
                    // picker entries appear in the newly chosen language.
                    DrawScreen();
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                }
                else {
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_LanguageDataError, Phrases.Phrase_OK);
                }
            }
            catch (Exception ex)
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                LogManager.ShowDebug("Error on SetInterfaceLanguage {0}", new object[] { ex.ToString() });
            }
        }

        void ExpickerInterface_Unfocused(object sender, FocusEventArgs e) {
            // The task is handed off and not awaited, so the event handler returns at once.
            TaskErrorHandler.FireAndForgetSafeAsync(SetInterfaceLanguage());
        }

        void ExpickerInterface_SelectedIndexChanged(object sender, EventArgs e) {
            TaskErrorHandler.FireAndForgetSafeAsync(SetInterfaceLanguage());
        }

        /// <summary>
        /// Unlike the interface path, this has no network check and no unchanged-locale check, so
        /// on iOS it runs on every unfocus of the content picker. SyncAlerts runs only after
        /// ChangeContentLanguage has completed.
        /// </summary>
        async Task SetContentLanguage() {
            await Service.Language.ChangeContentLanguage(expickerContent.SelectedValue.ToString());
            await SyncAlerts();
        }

        void ExpickerContent_Unfocused(object sender, FocusEventArgs e) {
            TaskErrorHandler.FireAndForgetSafeAsync(SetContentLanguage());
        }

        void ExpickerContent_SelectedIndexChanged(object sender, EventArgs e) {
            TaskErrorHandler.FireAndForgetSafeAsync(SetContentLanguage());
        }

    }
}
