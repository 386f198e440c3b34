/*
 * Gives every BindableObject a generic GetValue that casts the stored property value to T, so a
 * wrong T throws at the cast.
 */
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Model;
using Xamarin.Forms;
using XLabs.Ioc;

namespace AssistanceApp
{
    public static class BindableObjectExtensions
    {
        public static T GetValue<T>(this BindableObject bindableObject, BindableProperty property)
        {
            return (T)bindableObject.GetValue(property);
        }
    }
}
