/*
 * Defines a Frame subclass with two bindable properties: string Text, defaulting to "0", and
 * TextColor, defaulting to white. Both are stored in the bindable property system rather than in
 * fields, so bindings and styles can set them.
 */
using Xamarin.Forms;

namespace BadgeView.Shared
{
    public class BadgeView : Frame
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
                propertyName: "Text",
                returnType: typeof(string),
                declaringType: typeof(BadgeView),
                defaultValue: "0");

        public string Text
        {
            // The wrappers only call GetValue and SetValue, so a value set through a binding or
            // style is what this returns.
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(
                propertyName: "TextColor",
                returnType: typeof(Color),
                declaringType: typeof(BadgeView),
                defaultValue: Color.White);

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
    }
}
