/*
 * Declares a view with no drawing logic of its own that carries a foreground color and a source
 * string as bindable properties, both two-way by default.
 */
using Xamarin.Forms;

namespace AssistanceApp
{
 public class IconView : View
 {
 public static readonly BindableProperty ForegroundProperty =
 BindableProperty.Create("Foreground", typeof(Color), typeof(IconView), default(Color), BindingMode.TwoWay);

 public Color Foreground
 {
 get { return (Color)GetValue(ForegroundProperty); }
 set { SetValue(ForegroundProperty, value); }
 }

 /// <summary>
 /// Source starts as null until it is set or bound.
 /// </summary>
 public static readonly BindableProperty SourceProperty =
 BindableProperty.Create("Source", typeof(string), typeof(IconView), null, BindingMode.TwoWay);

 public string Source
 {
 get { return (string)GetValue(SourceProperty); }
 set { SetValue(SourceProperty, value); }
 }
 }
}
