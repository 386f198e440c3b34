/*
 * Builds the clinic list screen. A centered header label sits above a ListView filled from the
 * locally cached clinics, and each row is drawn by ClinicsCell. Tapping a row opens that clinic's
 * detail page.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using static AssistanceApp.Service;
using AssistanceApp.Services.ORMMappers;

namespace AssistanceApp
{
    public class Page_OurClinics : Page_Base
    {
        public Page_OurClinics() : base(Phrases.Phrase_OurClinics)
        {
            DrawScreen();
        }

        void DrawScreen()
        {
            var lblClinicsPageHeader = new Label { Text = Phrases.Phrase_ClinicsPageHeader, HorizontalOptions = LayoutOptions.Center, TextColor = Palette._011, FontFamily = "Gotham-Book", FontSize = 14, LineBreakMode = LineBreakMode.WordWrap };
            
            // The clinic list is read once, when the page is built. Clinics cached later appear
            // only on a newly created page.
            List<Clinic_ORM> clinicArr = LocalCache.GetClinics();
            var listClinics = new ListView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.Default,
                SeparatorColor = Palette._012,
                ItemTemplate = new DataTemplate(typeof(ClinicsCell)),
                ItemsSource = clinicArr,
                Margin = new Thickness(0, 10, 0, 0),
                Footer = new StackLayout()
            };
            listClinics.ItemTapped += (object sender, ItemTappedEventArgs args) =>
            {
                // Taps on items that are not Clinic_ORM are ignored.
                Clinic_ORM item = args.Item as Clinic_ORM;
                if (item == null)
                    return;

                ((ListView)sender).SelectedItem = null; //de-select

                // The selection is cleared before pushing, so the row does not stay highlighted
                // when the user comes back. The detail page is pushed onto this page's navigation
                // stack.
                Navigation.PushAsync(new Page_ClinicDetail(item));
            };

            StackLayout stcOutside = new StackLayout { BackgroundColor = Palette._001, Padding = new Thickness(15), Children = { lblClinicsPageHeader, listClinics }};
            Content = stcOutside;
        }   
    }
}
