/*
 * Renders one onboarding panel: a full-size background image with a bottom-anchored stack of
 * title, divider, formatted detail, submit button and caption laid over it. The constructor builds
 * each control and binds it by property name to a PreLoginWelcome binding context, then DrawCell
 * arranges them. A button press is broadcast through MessagingCenter rather than exposed as an
 * event. When a PreLoginWelcome context arrives, the button is hidden if it has no caption.
 */
using FFImageLoading.Forms;
using SELLATIA;
using Xamarin.Forms;

namespace AssistanceApp {
  public class PreLoginWelcomeView : ContentView {
    Grid gridView;
    protected Label titleLabel { get; private set; }
    protected Label detailLabel { get; private set; }
    protected Label detailCaptionlLabel { get; private set; }
    protected CustomButton btnSubmit { get; private set; }
    protected CachedImage imageBackground { get; private set; }
    public PreLoginWelcomeView() {
      gridView = new Grid() { Padding= new Thickness(0),
                              RowSpacing =0,ColumnSpacing=0};
      titleLabel = new Label() {
        FontFamily = "Gotham-Bold",
        FontSize = 24,
        TextColor = Palette._001,LineBreakMode=LineBreakMode.WordWrap,
        HorizontalTextAlignment=TextAlignment.Center,FontAttributes=FontAttributes.Bold };
      // These binding paths resolve against the BindingContext set later, so they must match
      // PreLoginWelcome property names exactly.
      titleLabel.SetBinding(Label.TextProperty, "Title");
      detailLabel = new Label() {
        FontFamily = "Gotham-Medium",
        FontSize = 20,
        HorizontalOptions=LayoutOptions.FillAndExpand,
        TextColor=Palette._029,
        LineBreakMode=LineBreakMode.WordWrap,
        HorizontalTextAlignment=TextAlignment.Center
      };
      // Detail is a FormattedString, so it binds to FormattedTextProperty instead of Text.
      detailLabel.SetBinding(Label.FormattedTextProperty, "Detail");
      detailCaptionlLabel = new Label() {
        FontFamily = "Gotham-Medium",
        FontSize = 14,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        TextColor =Palette._001,
        LineBreakMode = LineBreakMode.WordWrap,
        HorizontalTextAlignment=TextAlignment.Center
      };
      detailCaptionlLabel.SetBinding(Label.TextProperty, "DetailCaption");

      btnSubmit = new CustomButton() {
        HeightRequest = 48,
        CornerRadius = 12,
        BackgroundColor = Palette._005,
        TextColor =Palette._001,
        FontFamily = "Gotham-Bold",
        FontSize = 20,
        WidthRequest = 120,  Margin = new Thickness(10,4,10,1)
      };
      btnSubmit.SetBinding(Button.TextProperty, "ButtonCaption");
      btnSubmit.Clicked += (sender, e) => {
        // MessagingCenter matches on the generic sender type, so subscribers must use ContentView
        // (not PreLoginWelcomeView) and this exact message name to receive it.
        MessagingCenter.Send<ContentView>(this, "OnBoardingSubmitClick");
      };
      imageBackground = new CachedImage() {
        VerticalOptions = LayoutOptions.FillAndExpand,
        HorizontalOptions = LayoutOptions.FillAndExpand, Source = AppImages.PRELOGIN_KNOWBEFOREGO,
        Aspect=Aspect.AspectFill
      };
      // The fixed Source shows only until a context is set; after that the bound TopImageSource
      // replaces it, even when that value is null.
      imageBackground.SetBinding(CachedImage.SourceProperty, "TopImageSource");

      // DrawCell places the controls created above, so it must run after all of them exist.
      DrawCell();
    }
    protected void DrawCell() {
      StackLayout mainLayout = new StackLayout() {
        VerticalOptions = LayoutOptions.EndAndExpand,
        HorizontalOptions = LayoutOptions.CenterAndExpand,      
        Children = {
          new StackLayout {
            VerticalOptions=LayoutOptions.EndAndExpand,
            HorizontalOptions=LayoutOptions.CenterAndExpand,
            Padding=new Thickness(15,12,15,15),
            Children={
              titleLabel,
              new BoxView{HeightRequest=3,Color=Palette._014,
                          BackgroundColor=Palette._014,Margin =new Thickness(100,15,100,12)},
              new StackLayout {
                Padding=new Thickness(20,5,12,string.IsNullOrEmpty(detailCaptionlLabel.Text)?24:3),
                Children={
                  detailLabel
                         }
              },
              btnSubmit,
              new StackLayout{
                Padding=new Thickness(20,7,20,25),
                Children={ detailCaptionlLabel }
              }
            }
          }
        }
      };

      gridView.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
      gridView.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

      gridView.Children.Add(imageBackground, 0, 0);
      // Both children share cell (0,0); adding the stack after the image draws it on top.
      gridView.Children.Add(mainLayout, 0, 0);
      Content = gridView;
    }
    protected override void OnBindingContextChanged() {
      // The base call pushes the new context down to the child controls first, so btnSubmit.Text
      // already holds the bound ButtonCaption below.
      base.OnBindingContextChanged();
      // With any other context type, the button's visibility is left unchanged.
      if (BindingContext is PreLoginWelcome) {
        if (!string.IsNullOrEmpty(btnSubmit.Text)) {
          btnSubmit.IsVisible = true;
        } else {
          btnSubmit.IsVisible = false;
        }
      }
    }
  }
  /// <summary>
  /// This class raises no property-change notifications, so changing its values after binding does
  /// not update the view.
  /// </summary>
  public class PreLoginWelcome {
    public string TopImageSource { get; set; }
    public string Title { get; set; }
    public FormattedString Detail { get; set; }
    public string ButtonCaption { get; set; }
    public string DetailCaption { get; set; }
  }
}
