/*
 * Builds a technical-support screen each time the page appears. DrawScreen assembles an about box
 * of caption/value rows for app version, membership number, device model, OS version and device
 * id, headed by an about-this-app strip. Above them sits a centred header whose e-mail label hands
 * a mailto URI to the system when tapped. Below a separator, a button sends debug information
 * through Service. These pieces are stacked in flat frames inside a scroll view, which
 * SetFloatingButton turns into the page content.
 */
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Animations;
using System;

namespace AssistanceApp {
    /// <summary>
    /// Holds no state of its own. Every value shown is read from Service.LocalCache, CurrentUser,
    /// App.XDevice or Phrases at the moment the screen is drawn.
    /// </summary>
    public class Page_TechnicalSupport : Page_Base {
        /// <summary>
        /// The constructor builds nothing; the layout exists only after the page has appeared once.
        /// </summary>
        public Page_TechnicalSupport () {}

        /// <summary>
        /// Rebuilds the whole layout on every appearance, replacing Content each time. Values such
        /// as the membership number therefore reflect their state when the page is shown, not when
        /// it was created.
        /// </summary>
        protected override void OnAppearing () {
            DrawScreen ();
        }

        protected override void DrawScreen () {
            // The navigation bar is switched on each time the screen is drawn, before the title is
            // set.
            ShowNavBar (true);
            // Title and every caption come from Phrases, so this page shows whatever text that
            // class currently supplies.
            Title = Phrases.Phrase_TechnicalSupport;

            // constants
            int col1Width = 160;

            // main box
            var innerContentStack = new StackLayout {
                Padding = new Thickness (35, 12, 32, 20),
                BackgroundColor = Palette._001,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = {
                    new StackLayout {
                        // Each row is a horizontal stack of a caption fixed at col1Width (160)
                        // followed by its value. All five values therefore start at the same
                        // horizontal offset, whatever the caption length. To add a row, copy this
                        // pattern so the column stays aligned.
                        VerticalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new Label {
                                // The app version is read from the local cache at draw time.
                                Text = Phrases.Phrase_AppVersion, 
                                FontFamily = "Gotham-Medium",
                                FontSize = 14,
                                TextColor = Palette._010,
                                WidthRequest = col1Width,
                            },
                            new Label { 
                                Text = Service.LocalCache.CurrentAppVersion,
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Palette._010
                            },
                        },
                    },
                    new StackLayout {
                        VerticalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new Label {
                                // The membership number depends on CurrentUser. With no user, the
                                // value label shows an empty string instead of dereferencing null.
                                Text = Phrases.Phrase_MembershipNumber, 
                                FontFamily = "Gotham-Medium",
                                FontSize = 14,
                                TextColor = Palette._010,
                                WidthRequest = col1Width,
                            },
                            new Label { 
                                Text = CurrentUser != null ? CurrentUser.MembershipNumber : "",
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Palette._010
                            },
                        },
                    },
                    new StackLayout {
                        VerticalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new Label {
                                // This row's value label has no bold attribute, whereas the other
                                // four value labels are bold.
                                Text = Phrases.Phrase_DeviceModel, 
                                FontFamily = "Gotham-Medium",
                                FontSize = 14,
                                TextColor = Palette._010,
                                WidthRequest = col1Width,
                            },
                            new Label { 
                                Text = Service.LocalCache.PhoneModel,
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                TextColor = Palette._010
                            },
                        },
                    },
                    new StackLayout {
                        VerticalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new Label {
                                // The OS version comes from App.XDevice.FirmwareVersion, not from
                                // the local cache like the model and app version.
                                Text = Phrases.Phrase_OSVersion, 
                                FontFamily = "Gotham-Medium",
                                FontSize = 14,
                                TextColor = Palette._010,
                                WidthRequest = col1Width,
                            },
                            new Label { 
                                Text = App.XDevice.FirmwareVersion,
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Palette._010
                            },
                        },
                    },
                    new StackLayout {
                        VerticalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new Label {
                                // The device id stored in settings is turned into text with
                                // ToString, so its format follows that type's default string form.
                                Text = Phrases.Phrase_DeviceID, 
                                FontFamily = "Gotham-Medium",
                                FontSize = 14,
                                TextColor = Palette._010,
                                WidthRequest = col1Width,
                            },
                            new Label { 
                                Text = Service.LocalCache.Settings.DeviceId.ToString(),
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Palette._010
                            },
                        },
                    },
                },
            };
            // inner box header
            var innerContentViewHeader = new StackLayout {
                Padding = new Thickness (55, 15, 35, 20),
                BackgroundColor = Palette._012,
                HorizontalOptions = LayoutOptions.Start,
                Children = { new StackLayout {
                        // The inner header holds a single caption. The outer stack's Start option
                        // keeps it to the left, and its 55-unit left padding indents it.
                        VerticalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new Label {
                                // Rendered on the alternate background colour so the strip reads
                                // as a heading bar above the white rows.
                                Text = Phrases.Phrase_AboutThisApp,
                                FontFamily = "Gotham-Medium",
                                FontSize = 14,
                                TextColor = Palette._021,
                            },
                        },
                    },
                },
            };
            // outer box header
            var outerContentViewHeader = new StackLayout {
                Padding = new Thickness (0, 15, 0, 20),
                BackgroundColor = Palette._001,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = {
                    new Label {
                        // These two bold 18-point lines are centred by HorizontalTextAlignment,
                        // while CenterAndExpand on their stack centres the block itself.
                        Text = Phrases.Phrase_NeedFurtherTechnicalSupport,
                        FontFamily = "Gotham-Bold",
                        FontSize = 18,
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = Palette._009,
                    },
                    new Label {
                        Text = Phrases.Phrase_Contact,
                        FontFamily = "Gotham-Bold",
                        FontSize = 18,
                        TextColor = Palette._009,
                        HorizontalTextAlignment = TextAlignment.Center,
                    },
                    new Label {
                        Margin = new Thickness (0, 10, 0, 0),
                        Text = Phrases.Phrase_TechnicalSupportMail,
                        FontFamily = "Gotham-Bold",
                        FontSize = 18,
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = Palette._018,
                        GestureRecognizers = {
                            new TapGestureRecognizer {
                                // Tapping the address builds the mailto URI from the same phrase
                                // that is displayed, so changing that phrase changes both the
                                // shown address and the recipient. For example, a phrase of x@y
                                // gives mailto:x@y.
                                Command = new Command (() => {
                                    // Device.OpenUri passes the URI to the operating system, which
                                    // decides which mail handler opens it.
                                    Device.OpenUri (new Uri ("mailto:" + Phrases.Phrase_TechnicalSupportMail));
                                }),
                            },
                        },
                    },
                },
            };

            // outer box
            var outerContentView = new ScrollView {
                BackgroundColor = Palette._012,
                Padding = new Thickness (10, 0, 10, 10),
                Content = new StackLayout {
                    Spacing = 0,
                    Children = {
                        new BoxView {
                            // The stack's Spacing is 0, so this 17-unit spacer is the only gap
                            // above the first frame. It is painted in the scroll view's background
                            // colour, so it reads as empty space.
                            HeightRequest = 17,
                            CornerRadius = 0,
                            Color = Palette._012,
                            BackgroundColor = Palette._012,
                        },
                        new Frame { // stop shadow from showing
                            Padding = 0, 
                            Margin = new Thickness (0, 0, 0, 0),
                            HasShadow = false,
                            CornerRadius = 0, 
                            BackgroundColor = Palette._001,
                            Content = outerContentViewHeader, 
                        },

                        new Frame { // stop shadow from showing
                            Padding = 0, 
                            Margin = new Thickness (0, 0, 0, 0),
                            HasShadow = false,
                            CornerRadius = 0, 
                            BackgroundColor = Palette._012,
                            Content = innerContentViewHeader, 
                        },

                        new Frame { // stop shadow from showing
                            Padding = 0, 
                            Margin = new Thickness (0, 0, 0, 0),
                            HasShadow = false,
                            CornerRadius = 0, 
                            BackgroundColor = Palette._001,
                            Content = innerContentStack, 
                        },

                        Separator (5),

                        new StackLayout {
                            Padding = new Thickness (0, 400, 0, 10),
                            VerticalOptions = LayoutOptions.Start,
                            HorizontalOptions = LayoutOptions.Center,
                            Children = {
                                new CustomButton {
                                    // The surrounding stack's 400-unit top padding places this
                                    // button well below the about box, with the help text directly
                                    // beneath it. Its command wraps an async lambda, so the tap
                                    // returns at once while Service.SendDebugInfo runs. Nothing on
                                    // this page shows the result of the send.
                                    Text = Phrases.Phrase_SendDebugInfo,
                                    FontAttributes = FontAttributes.Bold,
                                    CornerRadius = 22,
                                    BackgroundColor = Palette._004,
                                    TextColor = Palette._001,
                                    Command = new Command (async () => {
                                        await Service.SendDebugInfo ();
                                    })
                                },
                                new Label {
                                    Text = Phrases.Phrase_HelpTroubleshoot,
                                    FontFamily = "Gotham-Book",
                                    FontSize = 14,
                                    TextColor = Palette._010
                                }
                            }
                        }
                    },
                },
            };

            // build page
            Content = SetFloatingButton (outerContentView);
        }
    }
}
