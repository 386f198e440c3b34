/*
 * Declares a Button subtype that adds nothing beyond the base constructor.
 */
using Xamarin.Forms;
using XLabs.Forms.Controls;
using XLabs.Platform.Device;

namespace AssistanceApp
{
    public class CustomButton : Button
    {
        public CustomButton() : base() { }
    }
}
