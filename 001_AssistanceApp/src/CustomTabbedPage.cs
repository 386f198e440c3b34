/*
 * Tabbed page exposing two assignable event-handler fields, the second carrying an int.
 */
using System;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class CustomTabbedPage : TabbedPage
    {
        public EventHandler BigButtonClicked;
        public EventHandler<int> TabReselected;

        public CustomTabbedPage ()
        {
        }
    }
}
