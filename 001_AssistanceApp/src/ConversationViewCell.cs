/*
 * Draws one row of a conversation list. The top line holds the title and the last-communication
 * date, and the bottom line holds the last message text and a new-message icon. The icon's
 * visibility comes from a converter over UnreadMessageCount. Separately, the title turns bold
 * whenever the bound Conversation has unread messages, and that is reset on every rebinding.
 */
using Xamarin.Forms;
using SELLATIA.MobileSDK.Chat.Model;
using XFShapeView;
using SELLATIA.MobileSDK.Common;

namespace AssistanceApp
{
    public class ConversationViewCell : ViewCell
    {
        Label lblMessageTitle;
        Label lblLastMessage;

        private Image imgNewMessageIndicator;
        
        public ConversationViewCell()
        {
            StyleId = "disclosure";

            lblMessageTitle = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = "Gotham-Book",
                FontSize = 11,
                TextColor = Palette._006,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            lblMessageTitle.SetBinding(Label.TextProperty, "MessageTitle");

            var lblLastMessageDateTime = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontFamily = "Gotham-Book",
                FontAttributes = FontAttributes.Italic,
                FontSize = 8,
                TextColor = Palette._007,
            };
            // The date text comes through the converter, not straight from the bound value.
            lblLastMessageDateTime.SetBinding(Label.TextProperty, "LastCommunicatedDate", converter: new DateTimeToStringConverter());

            lblLastMessage = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = "Gotham-Book",
                FontSize = 10,
                TextColor = Palette._013,
                LineBreakMode = LineBreakMode.WordWrap
            };
            // Word wrap lets a long last message take several lines beside the icon.
            lblLastMessage.SetBinding(Label.TextProperty, "LastMessageText");

            imgNewMessageIndicator = new Image()
            {
                HeightRequest = 16,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Source = "newchatmessage.png"
            };
            // This binding, not code, decides whether the unread icon shows.
            imgNewMessageIndicator.SetBinding(Image.IsVisibleProperty,
                                              "UnreadMessageCount",
                                              converter: new CountToVisibilityValueConverter());
            
            View = new StackLayout
            {
                Children = {
                    new StackLayout {
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(10,6,10,0),
                        Children = { lblMessageTitle, lblLastMessageDateTime }
                    },
                    new StackLayout {
                        Margin = new Thickness(10,0,10,6),
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Start,
                        Children = { lblLastMessage,imgNewMessageIndicator}
                    }
                }
            };
        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The as-cast gives null for any context that is not a Conversation, and that case
            // falls to the non-bold branch.
            var _conversation = BindingContext as Conversation;

            if (_conversation != null && _conversation.UnreadMessageCount > 0)
            {
                lblMessageTitle.FontAttributes = FontAttributes.Bold;
            }
            else
            {
                // The explicit reset is needed because a reused cell would otherwise keep the bold
                // style of a previous conversation.
                lblMessageTitle.FontAttributes = FontAttributes.None;
            }

        }
    }    
}
