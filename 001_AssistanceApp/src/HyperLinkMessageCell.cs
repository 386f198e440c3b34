/*
 * Chat cell that shows the bound DisplayMessage as a hyperlink label, using the same text both as
 * the visible caption and as the navigation target, inside a content view padded by 20 on every
 * side.
 */
using SELLATIA.MobileSDK.Chat.Model;
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace AssistanceApp
{
    public class HyperLinkMessageCell : ViewCell
    {
        public HyperLinkMessageCell()
        {
            var label = new HyperLinkLabel()
            {
                FontFamily = "Gotham-Book",
                FontSize = 13,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            label.SetBinding(Label.TextProperty, "DisplayMessage");
            label.SetBinding(HyperLinkLabel.NavigateUriProperty, "DisplayMessage");
            var stackvw = new ContentView() { Content = label };
            stackvw.Padding = new Thickness(20);
            View = stackvw;
        }


    }
}
