/*
 * Shows a page titled with the third-party info phrase; its only content is one fixed, unlocalised
 * label.
 */
using Xamarin.Forms;

namespace AssistanceApp
{
    public class Page_Settings_ThirdPartyLegalInfo : Page_Base
    {
        public Page_Settings_ThirdPartyLegalInfo() : base(Phrases.Phrase_ThirdPartyInfo)
        {
            var mainLayout = new StackLayout();
            mainLayout.Children.Add(new Label() { Text = "Third Party Legal Info" });
            this.Content = mainLayout;
        }
    }
}
