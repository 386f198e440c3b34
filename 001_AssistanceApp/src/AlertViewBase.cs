/*
 * Renders an alert as a tappable white card with rounded corners. The constructor creates an icon
 * and labels whose text is bound to properties of the binding context. DrawCell, which a subclass
 * must call after setting its flags, stacks them inside a Frame. When the binding context becomes
 * an Alert_ORM, OnBindingContextChanged restyles the title by read state, picks the severity
 * colour and icon, and applies ShowCountry and ShowSummary. Tapping the card broadcasts
 * "AlertCarouselTapped" through MessagingCenter.
 */
using System;
using AssistanceApp.Services.ORMMappers;
using Xamarin.Forms;

namespace AssistanceApp
{
    public abstract class AlertViewBase : ContentView
    {
        protected Label alertTypeLabel{ get; private set; }
        protected Label titleLabel { get; private set; }
        protected Label countryLabel { get; private set; }
        protected Label dateLabel{ get; private set; }
        protected Label summaryLabel{ get; private set; }
        protected Image alertIconImage { get; private set; }

        public AlertViewBase()
        {
            // Defaults to showing the summary, since the flag is read only when a binding context
            // arrives.
            ShowSummary = true;

            // Starts with the generic alert-level icon; OnBindingContextChanged swaps it for a
            // coloured one when the severity id is 1 to 8.
            alertIconImage = new Image
            {
                Source = AppImages.ICON_AlertLevel,
                HeightRequest=40,
                WidthRequest=46,
                Margin= new Thickness(0)
            };

            alertTypeLabel = new Label
            {
                FontFamily = "Gotham-Medium",
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0),
                TextColor = Palette._014,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // These bindings resolve against whatever object becomes the BindingContext. Some of
            // the text is later overwritten directly in OnBindingContextChanged.
            alertTypeLabel.SetBinding(Label.TextProperty, new Binding("SeverityLevelTitle"));

            dateLabel = new Label
            {
                FontSize = 12,
                Margin = new Thickness(0, 2, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "Gotham-BookItalic",
                TextColor = Palette._011
            };
            dateLabel.SetBinding(Label.TextProperty, new Binding("DateFormatted"));

            titleLabel = new Label
            {
                FontFamily = "Gotham-Medium",
                FontSize = 14,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Palette._006,
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines=2
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("TitleFormatted"));

            countryLabel = new Label
            {
                FontFamily = "Gotham-Medium",
                FontSize = 14,
                TextColor = Palette._006,
                FontAttributes = FontAttributes.Bold,
            };
            countryLabel.SetBinding(Label.TextProperty, new Binding("CountryName"));

            summaryLabel = new Label
            {
                FontFamily = "Gotham-Book",
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Palette._011,
				LineBreakMode = LineBreakMode.TailTruncation,
				HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0),
                MaxLines=2
            };
            summaryLabel.SetBinding(Label.TextProperty, new Binding("Summary"));
        }

        /// <summary>
        /// Not called by the base constructor. A subclass calls it so its own ShowSummary and
        /// ShowDisclosure settings are in place first. Each call builds a new frame and recognizer
        /// and replaces Content.
        /// </summary>
        protected virtual void DrawCell()
        {
            var SubLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0, 1, 0, 1),

                Children= {alertIconImage, alertTypeLabel, titleLabel, summaryLabel, dateLabel}
            };

            var frame = new Frame
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = 180,
                HasShadow = false,
                IsClippedToBounds = true,
                CornerRadius = 10F,
                Content = SubLayout,
                BackgroundColor = Color.White
            };

			var gestureRecognizer = new TapGestureRecognizer();
			gestureRecognizer.Tapped += (sender, e) => {
				// The message is sent with ContentView as its type argument, so subscribers must
				// subscribe with that same type to receive it.
				MessagingCenter.Send<ContentView>(this, "AlertCarouselTapped");
			};

			frame.GestureRecognizers.Add(gestureRecognizer);

            // Leaves 40 units on every side between this view and the 180-high frame.
            Padding = new Thickness(40);
            Content = frame;
        }


        /// <summary>
        /// Read only in OnBindingContextChanged, so a change takes effect the next time the binding
        /// context is set.
        /// </summary>
        public bool ShowSummary{
            get;
            set;
        }

        public bool ShowCountry
        {
            get;
            set;
        }

        /// <summary>
        /// Write-only. It sets StyleId to "disclosure" when true and "none" when false.
        /// </summary>
        public bool ShowDisclosure{

            set { this.StyleId = value ? "disclosure" : "none";}
        }

		protected override void OnBindingContextChanged()
		{
            base.OnBindingContextChanged();
            // For any context that is not an Alert_ORM, the cast yields null and the view keeps
            // its previous styling.
            var alert = BindingContext as Alert_ORM;
			if (alert != null)
			{
                // Both branches set font and colour, so a view re-bound from an unread to a read
                // alert does not keep the bold style.
                if(!alert.isRead){
                    titleLabel.FontAttributes = FontAttributes.Bold;
                    titleLabel.TextColor = Palette._006;
                }
                else{
                    titleLabel.FontAttributes = FontAttributes.None;
                    titleLabel.TextColor = Palette._021;
                }

                // Maps severity 1 to green, 2 to orange, 3 to red, and 4–8 to the second red icon.
                // Any other id leaves the previous icon and colour in place.
                if (alert.SeverityLevelId == 1)
				{
					alertTypeLabel.TextColor = Palette._025;
                    alertIconImage.Source = AppImages.ICON_GreenAlert;
				}
				else if (alert.SeverityLevelId == 2)
				{
					alertTypeLabel.TextColor = Palette._014;
					alertIconImage.Source = AppImages.ICON_OrangeAlert;
				}
				else if (alert.SeverityLevelId == 3)
				{
					alertTypeLabel.TextColor = Palette._015;
					alertIconImage.Source = AppImages.ICON_RedAlert;
				}
				else if (alert.SeverityLevelId >= 4 && alert.SeverityLevelId <= 8)
                {
					alertTypeLabel.TextColor = Palette._015;
                    alertIconImage.Source = AppImages.ICON_RedAlert_2;
                }
				if(ShowCountry){
					// Uses the raw Title rather than TitleFormatted, with no space after the
					// colon. For example, CountryName "Peru" and Title "Flooding" give
					// "Peru:Flooding".
					titleLabel.Text = String.Format("{0}:{1}", alert.CountryName, alert.Title);
				}
				summaryLabel.IsVisible = ShowSummary;
				// Requires SeverityLevelTitle to be non-null. It replaces the bound text with an
				// upper-cased copy.
				alertTypeLabel.Text = alert.SeverityLevelTitle.ToUpper();
			}
        }

    }
}
