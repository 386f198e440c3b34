/*
 * Builds the card shown for one alert in a list. The constructor creates and binds the labels and
 * the icon, and the card's View is set only when DrawCell runs. OnBindingContextChanged then
 * restyles the labels and icon from the bound Alert_ORM: bold or dimmed title by read state, and
 * color and icon by severity. It also adds the country prefix and applies the summary visibility.
 * ShowSummary and ShowCountry are read at bind time, so they must be set before the binding
 * context arrives.
 */
using System;
using AssistanceApp.Services.ORMMappers;
using SELLATIA.MobileSDK;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace AssistanceApp
{
    public abstract class AlertCellBase : ViewCell
    {
        protected Label alertTypeLabel { get; private set; }
        protected Label titleLabel { get; private set; }
        protected Label countryLabel { get; private set; }
        protected Label dateLabel { get; private set; }
        protected Label summaryLabel { get; private set; }
        protected Image alertIconImage { get; private set; }
        /// <summary>
        /// Read in OnBindingContextChanged; the constructor sets it to true, so summaries show
        /// unless a caller turns them off.
        /// </summary>
        public bool ShowSummary { get; set; }
        /// <summary>
        /// Defaults to false; when true, the title is rewritten at bind time to carry the country
        /// name.
        /// </summary>
        public bool ShowCountry { get; set; }
        /// <summary>
        /// Write-only: true sets StyleId to "disclosure", false to "none".
        /// </summary>
        public bool ShowDisclosure
        {
            set
            {
                if (value)
                    StyleId = "disclosure";
                else
                    StyleId = "none";
            }
        }

        /// <summary>
        /// Only builds and binds the controls; View stays unassigned here, so nothing is displayed
        /// until DrawCell runs.
        /// </summary>
        public AlertCellBase()
        {
            ShowSummary = true;

            alertIconImage = new Image { Source = AppImages.ICON_AlertLevel, HeightRequest = 40, WidthRequest = 46 };

            alertTypeLabel = new Label
            {
                FontFamily = "Gotham-Medium",
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 1, 0, 0),
                TextColor = Palette._014
            };
            // Gives the severity text from the binding; OnBindingContextChanged later overwrites
            // it with an upper-case copy.
            alertTypeLabel.SetBinding(Label.TextProperty, new Binding("SeverityLevelTitle"));

            dateLabel = new Label
            {
                FontFamily = "Gotham-BookItalic",
                FontAttributes = FontAttributes.Italic,
                FontSize = 12,
                TextColor = Palette._011,
                Margin = new Thickness(0, 5, 0, 0)
            };
            dateLabel.SetBinding(Label.TextProperty, new Binding("DateFormatted"));


            titleLabel = new Label
            {
                FontFamily = "Gotham-Medium",
                FontSize = 14,
                TextColor = Palette._006,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                Margin = new Thickness(0, 2, 0, 0)
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("TitleFormatted"));


            countryLabel = new Label
            {
                FontFamily = "Gotham-Medium",
                FontSize = 14,
                TextColor = Palette._006,
                FontAttributes = FontAttributes.Bold
            };
            countryLabel.SetBinding(Label.TextProperty, new Binding("CountryName"));

            summaryLabel = new Label
            {
                FontFamily = "Gotham-Book",
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Palette._011,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
            };
            summaryLabel.SetBinding(Label.TextProperty, new Binding("Summary"));
        }

        /// <summary>
        /// Stacks the centered icon over the severity, title, summary and date labels, and wraps
        /// them in a rounded, unshadowed frame with side and top margins. countryLabel is not part
        /// of this layout.
        /// </summary>
        protected virtual void DrawCell()
        {
            var outerStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children=
                {
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        Children =
                        {
                            alertIconImage
                        }
                    },
                    alertTypeLabel,
                    titleLabel,
                    summaryLabel,
                    dateLabel
                }
            };

            var frame = new Frame
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                Padding = 10,
                Margin = new Thickness(10, 14, 10, 0),
                HasShadow = false,
                IsClippedToBounds = true,
                CornerRadius = 5,
                Content = outerStack,
                    BackgroundColor = Palette._026,
            };

            // Assigning View is what makes the cell render; derived cells that override DrawCell
            // need to set View themselves or call this base version.
            View = frame;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other binding type skips all styling below and leaves the plain bindings in
            // effect.
            var _alert = BindingContext as Alert_ORM;
            if (_alert != null)
            {
                if (!_alert.isRead)
                {
                    titleLabel.FontAttributes = FontAttributes.Bold;
                }
                else
                {
                    // Read alerts lose bold and switch to a dimmer color; the unread branch sets
                    // bold only and leaves the color alone.
                    titleLabel.FontAttributes = FontAttributes.None;
                    titleLabel.TextColor = Palette._021;
                }

                //set images and colors.
              
                if (_alert.SeverityLevelId == 1)
                {
                    alertTypeLabel.TextColor = Palette._025;
                    alertIconImage.Source = AppImages.ICON_GreenAlert;

                }
                else if (_alert.SeverityLevelId == 2)
                {
                    alertTypeLabel.TextColor = Palette._014;
                    alertIconImage.Source = AppImages.ICON_OrangeAlert;
                }
                else if (_alert.SeverityLevelId == 3)
                {
                    alertTypeLabel.TextColor = Palette._015;
                    alertIconImage.Source = AppImages.ICON_RedAlert;

                }
                // Ids 4 through 8 share the red color with id 3 but get a second red icon; ids
                // outside 1–8 leave the color and icon as they were.
                if (_alert.SeverityLevelId >= 4 && _alert.SeverityLevelId <= 8)
                {
                    alertTypeLabel.TextColor = Palette._015;
                    alertIconImage.Source = AppImages.ICON_RedAlert_2;

                }


                if (ShowCountry)
                {
                    // Writing Text directly replaces the bound title, with no space after the
                    // colon; for example, CountryName "Peru" and Title "Floods" give
                    // "Peru:Floods".
                    titleLabel.Text = string.Format("{0}:{1}", _alert.CountryName, _alert.Title);
                }

                summaryLabel.IsVisible = ShowSummary;
                // Replaces the bound severity text with its upper-case form, so "Warning" shows as
                // "WARNING".
                alertTypeLabel.Text = _alert.SeverityLevelTitle.ToUpper();
            }
        }
    }
}
