using System;
using System.Globalization;
using Xamarin.Forms;

namespace AssistanceApp
{
    /// <summary>
    /// A count to a visibility: true when it is above 0.
    /// </summary>
    public class CountToVisibilityValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && System.Convert.ToInt32(value) > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
