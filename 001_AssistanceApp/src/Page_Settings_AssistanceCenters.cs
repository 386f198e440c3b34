/*
 * Lists assistance centers for the user to call. The list comes from the local cache, with a 24/7
 * assistance entry placed first that uses the current location's dial number. DrawScreen builds it
 * on every appearance. Tapping a row opens a tel: link; Android asks for confirmation first, and
 * other platforms dial at once.
 */
using Rg.Plugins.Popup.Services;
using System;
using XLabs.Forms.Controls;
using Xamarin.Forms;
using SELLATIA.MobileSDK.Model;
using AssistanceCenter = AssistanceApp.Services.ORMMappers.AssistanceCenter_ORM;

namespace AssistanceApp
{
    public class Page_Settings_AssistanceCenters : Page_Base
    {
        public Page_Settings_AssistanceCenters(bool call = false)
        {
        }
    
        public Page_Settings_AssistanceCenters() {
        }


        protected override void OnAppearing()
        {
            DrawScreen();
        }

        protected override void DrawScreen()
        {
            Title = Phrases.Phrase_AssistanceCenters;


            var call = new Label
            {
                Text = Phrases.Phrase_CallForAssistance,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Palette._006,
                FontSize = 18,
                FontFamily = "Gotham-Book"

            };


            var lblHeader = new Label
            {
                Text = Phrases.Phrase_AssistanceCenterPageHeader,
                 HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Palette._011,
                FontFamily = "Gotham-Book",
                FontSize = 10,
                LineBreakMode = LineBreakMode.WordWrap

            };

            // The result must be a mutable list, because the next line inserts into it.
            var assistenceCenterList = Service.LocalCache.GetAssistanceCenters(Constants.ASSISTANCE_CENTERS_TO_DISPLAY);
            // Index 0 puts the 24/7 entry above the cached centers; its number comes from
            // CurrentLocation rather than the cache.
            assistenceCenterList.Insert(0, new AssistanceCenter() { CenterName = Phrases.Phrase_247Assistance, PhoneNumber = CurrentLocation.DialNumber });

            // Plain text cells show the center name with its phone number as the detail line.
            var dataTemplate = new DataTemplate(typeof(TextCell));
            dataTemplate.SetBinding(TextCell.TextProperty, "CenterName");
            dataTemplate.SetBinding(TextCell.DetailProperty, "PhoneNumber");

            var lvMenu = new ListView
            {
                RowHeight = 40,
                SeparatorVisibility=SeparatorVisibility.Default,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = dataTemplate,
                BackgroundColor = Palette._001,
                Footer = new StackLayout(),                
            };

            lvMenu.ItemsSource = assistenceCenterList;

            lvMenu.ItemTapped += async (sender, args) => {
           
                var selectedItem = args.Item as AssistanceCenter;
                // Skips taps whose item is not an AssistanceCenter_ORM.
                if (selectedItem == null)
                    return;

                // Clears the highlight so the row can be tapped again.
                lvMenu.SelectedItem = null;
                // Starts as true, so platforms other than Android dial without the confirmation
                // dialog.
                bool answer = true;
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                     answer = await DisplayAlert("", selectedItem.PhoneNumber, Phrases.Phrase_Call, Phrases.Phrase_Cancel);
                }

                if (answer)
                {
                    string _phoneString = "";
                    // A null phone number leaves an empty string, which produces the URI "tel:".
                    if (selectedItem.PhoneNumber != null)
                        _phoneString = selectedItem.PhoneNumber.Replace(" ", "");
                    Device.OpenUri(new Uri(string.Format("tel:{0}", _phoneString)));
                }
            };

            StackLayout sl = new StackLayout();
            sl.BackgroundColor = Palette._001;
            sl.Padding = 15;    
            sl.Children.Add(call);
            sl.Children.Add(lblHeader);
            sl.Children.Add(lvMenu);

            Content = SetFloatingButton(sl, false);
        }
    }
}
