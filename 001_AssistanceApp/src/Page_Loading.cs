/*
 * Shows a full-screen splash image as a loading page. Each time the page appears, it raises
 * SkipPageLoading so a subscriber can move on. The constructor sets the background and builds the
 * layout once. The event is raised from OnAppearing only when a handler is attached.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace AssistanceApp {
    public class Page_Loading : ContentPage {
        public event EventHandler SkipPageLoading;

        ActivityIndicator progress;

        public Page_Loading() {
            this.BackgroundColor = Palette._004;
            DrawScreen();
        }
        protected override void OnAppearing() {
            base.OnAppearing();

            if (SkipPageLoading != null) {
                SkipPageLoading(this, EventArgs.Empty);
            }
        }
        protected override void OnDisappearing() {
            base.OnDisappearing();
        }

        public static void IncrementProgressBar() {
        }



        private void DrawScreen() {
            var gridContent = new Grid {
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };


            // Aspect.Fill stretches the splash to fill the grid's single star-sized cell, which
            // covers the whole page, without keeping the image's aspect ratio.
            var imgSplashImage = new CachedImage() { Source = AppImages.SPLASH_LOAD, Aspect = Aspect.Fill };
            gridContent.Children.Add(imgSplashImage, 0, 0);
            Content = gridContent;




        }
    }
}
