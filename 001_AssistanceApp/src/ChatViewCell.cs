/*
 * Draws one chat message as a bubble, with the sender name above it and the timestamp below it.
 * The bubble is a rounded box holding the message text, stacked over a small triangular tail. Each
 * time the binding context changes, the cell restyles itself. If it receives a ChatEvent, it pulls
 * out the ChatMessage, sets that message's timestamp to local time and rebinds the cell to the
 * message. Visitor messages sit on the right with the visitor colour, and every other sender sits
 * on the left. Agents get the agent colour and all other senders get the guest colour.
 */
using Xamarin.Forms;
using SELLATIA.MobileSDK.Chat.Model;
using XFShapeView;
using System;
using System.Collections.ObjectModel;

namespace AssistanceApp
{
    public class ChatViewCell : ViewCell
    {
        /// <summary>
        /// These are kept as fields so UpdateCellProperty can restyle them for each message the
        /// reused cell is bound to.
        /// </summary>
        StackLayout chatMessageBubble, chatMessageStack;
        HyperLinkTextDataLabel lblChatMessage;
        Label lblTimestamp;
        ShapeView chatMessageCallout, chatMessageBackground;

        public ChatViewCell()
        {
			lblChatMessage = new HyperLinkTextDataLabel
            {
                FontFamily = "Gotham-Book",
                FontSize = 12,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				Margin = new Thickness(5, 5, 5, 8)
            };
            // Bound by name, so this resolves against the ChatMessage once UpdateCellProperty has
            // swapped the context.
            lblChatMessage.SetBinding(Label.TextProperty, "Text");

            var lblChatMessageSenderName = new Label
            {
                FontFamily = "Gotham-Book",
                FontSize = 10,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Palette._013,
				HorizontalTextAlignment=TextAlignment.Start
            };
            lblChatMessageSenderName.SetBinding(Label.TextProperty, "SenderName");

            lblTimestamp = new Label()
            {
                FontFamily = "Gotham-Book",
                FontSize = 9,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Palette._013,
				HorizontalTextAlignment = TextAlignment.Center
            };
            // The timestamp shown is the value UpdateCellProperty has already moved to local time.
            lblTimestamp.SetBinding(Label.TextProperty, "Timestamp", converter: new DateTimeToStringConverter());

            // The colour is left unset here because UpdateCellProperty chooses it per message
            // type.
            chatMessageBackground = new ShapeView()
            {
                ShapeType = ShapeType.Box,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                BorderWidth = 0,
                CornerRadius = 6,
                Content = lblChatMessage
            };

            // The tail is 20 by 10, which matches the point range set later (x 0–20, y 0–10). The
            // -6 top margin pulls it up under the box so the two shapes join.
            chatMessageCallout = new ShapeView()
            {

                Padding = new Thickness(0),
                ShapeType = ShapeType.Path,
                Margin = new Thickness(0, -6, 0, 0),
                HeightRequest = 10,
                WidthRequest = 20,
                VerticalOptions = LayoutOptions.Start,
                CornerRadius = 0
            };

            // The background comes before the tail, so the tail hangs below the box.
            chatMessageBubble = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0),
                Children = { chatMessageBackground,chatMessageCallout }

            };

            chatMessageStack = new StackLayout
            {
                Children = { lblChatMessageSenderName, chatMessageBubble, lblTimestamp }
            };
	
            View = new StackLayout
            {
                Children = { chatMessageStack },
                Padding = Thicknesses.ChatPagePadding
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The restyle runs on every rebinding, because list cells are reused for different
            // items.
            UpdateCellProperty();
        }

        private void UpdateCellProperty()
        {
            if (BindingContext == null)
            {
                return;
            }

                ChatMessage chatMessage = null;

            // Assigning the message to BindingContext re-enters OnBindingContextChanged. That
            // nested pass takes the ChatMessage branch and styles the cell, and then the outer
            // pass applies the same styling again.
            if (BindingContext is ChatEvent)
            {
                var event_ = BindingContext as ChatEvent;

                chatMessage = event_.GetEventDetailAsObject<ChatMessage>();
                // The timestamp must be converted before rebinding so the timestamp label shows
                // local time.
                chatMessage.Timestamp = event_.Timestamp.ToLocalTime();
                BindingContext = chatMessage;
            }
            else if (BindingContext is ChatMessage)
            {
                chatMessage = BindingContext as ChatMessage;
            }


                if (chatMessage != null)
                {
                    // Visitor gives the visitor bubble colour, Agent gives the agent colour, and
                    // any other type falls through to the guest colour.
                    chatMessageBackground.Color = chatMessage.Type == ChatMessage.MessageType.Visitor ?
                        Palette._ChatVisitorBubble :
                        chatMessage.Type == ChatMessage.MessageType.Agent ? Palette._ChatAgentBubble : Palette._ChatGuestBubble;
                    chatMessageStack.HorizontalOptions = chatMessage.Type == ChatMessage.MessageType.Visitor
                        ? LayoutOptions.End
                        : LayoutOptions.Start;
                    chatMessageBubble.HorizontalOptions = chatMessage.Type == ChatMessage.MessageType.Visitor
                                                       ? LayoutOptions.End
                                                       : LayoutOptions.Start;
                    lblChatMessage.TextColor = chatMessage.Type == ChatMessage.MessageType.Visitor
                        ? Palette._006
                        : Palette._001;

                    // Texts under 16 characters get a fixed 80-unit width so tiny bubbles keep a
                    // minimum size. For example, "Hi" (length 2) gets 80, and a 20-character text
                    // gets -1, which clears the request.
                    if (chatMessage.Text.Length < 16)
                    {
                        lblChatMessage.WidthRequest = 80f;
                    }
                    else
                    {
                        lblChatMessage.WidthRequest = -1;
                    }

                    // The visitor tail runs (0,0)→(14,0)→(20,10), so its tip points down-right and
                    // it is aligned End. Other tails run (6,0)→(20,0)→(0,10), so the tip points
                    // down-left and they are aligned Start.
                    ObservableCollection<Point> points = new ObservableCollection<Point>();
                    if (chatMessage.Type == ChatMessage.MessageType.Visitor)
                    {
                        points = new ObservableCollection<Point>
                    {
                        new Point(0,0),
                        new Point(14,0),
                        new Point(20,10)
                    };

                    }
                    else
                    {
                        points = new ObservableCollection<Point>
                    {
                        new Point(6,0),
                        new Point(20,0),
                        new Point(0,10)
                    };
                    }
                    chatMessageCallout.Points = points;
                    // The tail copies the bubble colour that was just chosen, so the box and tail
                    // look like one shape.
                    chatMessageCallout.Color = chatMessageBackground.Color;
                    chatMessageCallout.HorizontalOptions = chatMessage.Type == ChatMessage.MessageType.Visitor
                        ? LayoutOptions.End
                        : LayoutOptions.Start;
                }
            }
    }
}
