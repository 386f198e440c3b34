/*
 * Chat list cell for system messages that shows the bound message text and its timestamp centred,
 * plus a link label that stays hidden unless the bound ChatEvent is a call event whose detail
 * carries a Uri. The constructor builds the view and its bindings once, and
 * OnBindingContextChanged runs again for each new item to set the link label's visibility and
 * text. DateTimeToStringConverter turns the Timestamp into local time in the chat time format.
 */
using SELLATIA.MobileSDK.Chat.Model;
using System;
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace AssistanceApp
{
    public class ChatSystemMessageCell : ViewCell
    {
        /// <summary>
        /// Kept as a field because OnBindingContextChanged changes its visibility and text for each
        /// bound item.
        /// </summary>
        Label lblLink;
        public ChatSystemMessageCell()
        {
            var label = new Label
            {
                FontFamily = "Gotham-Book",
                FontSize = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Palette._013,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            label.SetBinding(Label.TextProperty, "DisplayMessage");

            var timestampLabel = new Label
            {
                FontFamily = "Gotham-Book",
                FontSize = 9,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Palette._013,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            // The timestamp goes through the converter below, so a value that is not a DateTime is
            // shown unchanged instead of failing the binding.
            timestampLabel.SetBinding(Label.TextProperty, "Timestamp",converter:new DateTimeToStringConverter());

            lblLink = new Label
            {
                Text = Service.LocalCache.CurrentLocation.DialNumber,
                FontFamily = "Gotham-Book",
                FontSize = 13,
                FontAttributes = FontAttributes.Bold,
                TextColor = Palette._005,
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false
            };

            StackLayout stackVw = new StackLayout();
            stackVw.Children.Add(label);
            stackVw.Children.Add(timestampLabel);
            stackVw.Children.Add(lblLink);
            stackVw.Padding = Thicknesses.ChatPagePadding;

            View = stackVw;
           
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Binding contexts that are not a ChatEvent leave the link label as it was.
            if (BindingContext != null && BindingContext is SELLATIA.MobileSDK.Chat.Model.ChatEvent)
            {
                var currentSelectedEvent = BindingContext as ChatEvent;
                // Reset first so a cell reused for another event does not keep the link from the
                // previous one; a call detail with a null Uri therefore leaves the label hidden.
                this.lblLink.IsVisible = false;

                if (currentSelectedEvent.EventType == ChatEventType.Call)
                {
                    var callEventDetail = currentSelectedEvent.GetEventDetailAsObject<CustomEventMetaData>();
                    
                    if (callEventDetail != null)
                    {
                        if (callEventDetail.Uri != null )
                        {
                            this.lblLink.IsVisible = true;

                            // For example, a set Uri with a null or empty UriText shows the Uri's
                            // string form, while a non-empty UriText is shown instead.
                            if (string.IsNullOrEmpty(callEventDetail.UriText))
                            {
                                lblLink.Text = callEventDetail.Uri.ToString();
                            }
                            else
                            {
                                lblLink.Text = callEventDetail.UriText;
                            }
                    }                       
                    }
                    else
                    {
                        // Hidden when a call event has no detail object; every event starts
                        // with the label hidden.
                        this.lblLink.IsVisible = false;
                    }
                }
            }          
        }
    }

    public class DateTimeToStringConverter : Xamarin.Forms.IValueConverter
    {
        // Converts date to string
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try { 

            // A null or non-DateTime value makes this unboxing cast throw, and the catch then
            // returns the original value.
            DateTime TimeOfInterest = (DateTime)value;
            // ToLocalTime treats a value of Unspecified kind as UTC and leaves a Local value
            // unchanged.
            var convertedTime = TimeOfInterest.ToLocalTime();
            return (convertedTime.ToString(Constants.CHAT_CONVERSATION_TIME_FORMAT));
            }
            catch(Exception)
            {
                return value;
            }         
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
           
        }
    }

}
