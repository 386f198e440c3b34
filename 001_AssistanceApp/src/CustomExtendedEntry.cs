/*
 * Subclass of the XLabs ExtendedEntry that adds no members beyond an empty constructor.
 */
using AssistanceApp;
using SELLATIA.MobileSDK.Model;
using SELLATIA.MobileSDK.Chat.Model;
using Xamarin.Forms;

namespace AssistanceApp {
    public class CustomExtendedEntry : XLabs.Forms.Controls.ExtendedEntry {
        public CustomExtendedEntry() {
        }
    }
}
