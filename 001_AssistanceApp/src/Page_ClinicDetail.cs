/*
 * Builds a scrollable detail page for one clinic from the Clinic_ORM handed to the constructor,
 * titled with the clinic's country name. The constructor stores the clinic and then calls
 * DrawScreen. DrawScreen stacks three sections: a name banner, a contact card from the Header
 * getter, and a services section from the ClinicContent getter. Both getters read CurrentClinic,
 * so it must be set before DrawScreen runs. Each getter builds new views on every read.
 */
using AssistanceApp.Services.ORMMappers;
using System;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class Page_ClinicDetail : Page_Base
    {
        public Clinic_ORM CurrentClinic { get; set; }
        /// <summary>
        /// string.Format("{0}", ...) turns the country name into the base title; a null CountryName
        /// becomes an empty string, but a null clinic throws before the body runs.
        /// </summary>
        public Page_ClinicDetail(Clinic_ORM clinic) : base(string.Format("{0}", clinic.CountryName))
        {
            // This must stay ahead of DrawScreen, because every label below reads CurrentClinic
            // and would otherwise see null.
            CurrentClinic = clinic;

            DrawScreen();
        }

        /// <summary>
        /// Reports this page to analytics under the fixed name "Clinic Selected", with the clinic's
        /// name as the detail.
        /// </summary>
        protected override void Analytics_TrackPageView()
        {
            Analytics_TrackPageView("Clinic Selected", CurrentClinic.ClinicName);
        }

        /// <summary>
        /// Builds the whole view tree once and makes it the page content. Later changes to
        /// CurrentClinic do not appear on screen unless this runs again.
        /// </summary>
        void DrawScreen()
        {
            ScrollView scrollContent = new ScrollView();
            // Zero spacing lets the banner and the header, which share the Palette._012
            // background, join with no gap.
            StackLayout content = new StackLayout()
            {
                Spacing = 0
            };

            // The name banner has no bottom or right padding, so the header's 15-unit padding
            // below it supplies the space under the name.
            content.Children.Add(new StackLayout()
            {
                Padding = new Thickness(15, 15, 0, 0),
                BackgroundColor = Palette._012,
                Children =
                {
                    new Label()
                    {
                        Text = CurrentClinic.ClinicName,
                        TextColor = Palette._006,
                        FontFamily = "Gotham-Book",
                        FontSize = 18
                    }
                }
            });
            // Each read of Header or ClinicContent creates new controls, so they are read once
            // here and added in display order: banner, card, services.
            content.Children.Add(Header);
            content.Children.Add(ClinicContent);

            scrollContent.Content = content;
            // Wrapping everything in a ScrollView lets long address, hours or services text scroll
            // instead of being cut off.
            Content = scrollContent;
        }

        /// <summary>
        /// Builds the contact card: an inner white-on-Palette._001 box inside a 15-unit frame,
        /// holding address and hours rows, each followed by a separator, then a right-aligned email
        /// link.
        /// </summary>
        StackLayout Header
        {
            get
            {
                // The email label and arrow are created first so both sit in one horizontal row,
                // which makes a tap on either trigger the same gesture.
                Label label_Email = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    Text = Phrases.Phrase_EmailUs,
                    FontSize = 12,
                    FontFamily = "Gotham-Book",
                    TextColor = Colors.TextButtonLightTextColor
                };

                Image img_Email = new Image
                {
                    Source = AppImages.ICON_RightArrow,
                    VerticalOptions = LayoutOptions.Center
                };


                return new StackLayout
                {
                    BackgroundColor = Palette._012,
                    Padding = new Thickness(15),
                    Children =
                    {
                        new StackLayout
                        {
                            // This inner padding of 10 insets the rows from the card edge, on top
                            // of the outer 15.
                            Padding = new Thickness(10),
                            BackgroundColor = Palette._001,
                            Children =
                            {
                                new StackLayout
                                {
                                    // Ten units above and below each row, with no side padding,
                                    // because the card's own padding already handles the sides.
                                    Padding = new Thickness(0, 10, 0, 10),
                                    Orientation = StackOrientation.Horizontal,
                                    VerticalOptions = LayoutOptions.Center,
                                    Children =
                                    {
                                        new Image
                                        {
                                            // The check-in icon is 30×30, while the clock icon
                                            // below is 26×26. The 7-unit right margin keeps the
                                            // same gap to the text in both rows.
                                            WidthRequest = 30,
                                            HeightRequest = 30,
                                            Source = AppImages.ICON_CheckIn,
                                            VerticalOptions = LayoutOptions.Center,
                                            Margin = new Thickness(0,0,7,0)
                                        },
                                        new Label
                                        {
                                            VerticalTextAlignment = TextAlignment.Center,
                                            TextColor = Palette._011,
                                            Text = CurrentClinic.Address,
                                            FontFamily = "Gotham-Book",
                                            FontSize = 14,
                                            LineBreakMode = LineBreakMode.WordWrap
                                        }
                                    }
                                },
                                Separator(1),
                                new StackLayout
                                {
                                    Padding = new Thickness(0, 10, 0, 10),
                                    Orientation = StackOrientation.Horizontal,
                                    VerticalOptions = LayoutOptions.Center,
                                    Children =
                                    {
                                        new Image
                                        {
                                            // This icon is smaller than the address icon, so the
                                            // two rows are not quite the same height.
                                            WidthRequest = 26,
                                            HeightRequest = 26,
                                            Source = AppImages.App_clockIcon,
                                            VerticalOptions = LayoutOptions.Center,
                                            Margin = new Thickness(0,0,7,0)
                                        },
                                        new Label
                                        {
                                            VerticalTextAlignment = TextAlignment.Center,
                                            TextColor = Palette._011,
                                            Text = CurrentClinic.Hours,
                                            FontFamily = "Gotham-Book",
                                            FontSize = 14,
                                            LineBreakMode = LineBreakMode.WordWrap
                                        }
                                    }
                                },
                                Separator(1),
                                new StackLayout
                                {
                                    HorizontalOptions = LayoutOptions.End,
                                    Spacing = 0,
                                    Orientation = StackOrientation.Horizontal,
                                    Children =
                                    {
                                        label_Email,
                                        img_Email
                                    },
                                    GestureRecognizers =
                                    {
                                        new TapGestureRecognizer
                                        {
                                            // The recognizer sits on the whole email row, so taps
                                            // on the label, the arrow or the space between them
                                            // all land here.
                                            Command = new Command(()=>
                                            {
                                                // Prefixes the stored address with "mailto:" and
                                                // hands the Uri to the device to open. A null
                                                // EmailAddress concatenates as empty, leaving just
                                                // "mailto:".
                                                Device.OpenUri(new Uri("mailto:"+ CurrentClinic.EmailAddress ));
                                            })
                                        }
                                    }
                                }
                            }
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Builds the services section: a heading, then the clinic's services text, word-wrapped so
        /// long lists flow down the scroll view.
        /// </summary>
        StackLayout ClinicContent
        {
            get
            {
                return new StackLayout
                {
                    Padding = new Thickness(20),
                    Children =
                    {
                        new Label
                        {
                            // The heading uses the same colour and size as the clinic name banner,
                            // so the two titles look alike.
                            Text = Phrases.Phrase_Services,
                            TextColor = Palette._006,
                            Margin = new Thickness(0,0,0,0),
                            FontFamily = "Gotham-Book",
                            FontSize = 18
                        },
                        new Label
                        {
                            Margin = new Thickness(0,10,0,0),
                            TextColor = Palette._011,
                            Text = CurrentClinic.Services,
                            FontFamily = "Gotham-Book",
                            FontSize = 14,
                            LineBreakMode = LineBreakMode.WordWrap
                        }
                    }
                };
            }
        }
    }
}
