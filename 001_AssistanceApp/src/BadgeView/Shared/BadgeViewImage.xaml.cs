/*
 * Builds a Grid control around two named children, SourceImage and BadgeView, which come from the
 * XAML loaded by InitializeComponent. Each of the three bindable properties copies its new value
 * into a child through a propertyChanged callback: Source into SourceImage.Source, BadgeColor into
 * the badge background and BadgeCount into the badge Text. The callbacks therefore need those
 * children to exist.
 */
using Xamarin.Forms;

namespace BadgeView.Shared
{
    public partial class BadgeViewImage : Grid
    {
        public static BindableProperty SourceProperty = BindableProperty.Create(
            propertyName: "Source",
            returnType: typeof(string),
            declaringType: typeof(BadgeViewImage),
            defaultValue: "0",
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldVal, newVal) =>
            {
                var control = (BadgeViewImage)bindable;
                // Xamarin.Forms converts the string implicitly to an ImageSource when it is
                // assigned here.
                control.SourceImage.Source = (string)newVal;
            });

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static BindableProperty BadgeColorProperty = BindableProperty.Create(
            propertyName: "BadgeColor",
            returnType: typeof(Color),
            declaringType: typeof(BadgeViewImage),
            defaultValue: Color.Blue,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldVal, newVal) =>
            {
                var control = (BadgeViewImage)bindable;
                control.BadgeView.BackgroundColor = (Color)newVal;
            });

        public Color BadgeColor
        {
            get { return (Color)GetValue(BadgeColorProperty); }
            set { SetValue(BadgeColorProperty, value); }
        }

        public static BindableProperty BadgeCountProperty = BindableProperty.Create(
            propertyName: "BadgeCount",
            returnType: typeof(string),
            declaringType: typeof(BadgeViewImage),
            defaultValue: "0",
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldVal, newVal) =>
            {
                var control = (BadgeViewImage)bindable;
                // Because the count is a string, any text is forwarded unchanged to the inner
                // badge.
                control.BadgeView.Text = (string)newVal;
            });

        public string BadgeCount
        {
            get { return (string)GetValue(BadgeCountProperty); }
            set { SetValue(BadgeCountProperty, value); }
        }

        public BadgeViewImage()
        {
            InitializeComponent();

            // The callbacks fire only on a change, so this copies the default "0" into the image
            // explicitly.
            SourceImage.Source = Source;
        }
    }
}
