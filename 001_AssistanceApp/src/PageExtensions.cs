/*
 * Extensions on a Xamarin.Forms Page that read the modal stack of the page's Navigation.
 */
using System;
using Xamarin.Forms;
using Acr;
using Acr.UserDialogs;
using System.Linq;
using XLabs;

namespace AssistanceApp
{
    public static class PageExtensions
    {
        /// <summary>
        /// True whenever any modal page is on that stack, not only when this page itself is modal.
        /// </summary>
        public static bool IsModal(this Page page)
        {
            return page.Navigation.ModalStack.Count() > 0;
        }

        /// <summary>
        /// Returns the type of the most recently pushed modal; with no modals it returns the page's
        /// own type.
        /// </summary>
        public static Type TopMostPageType(this Page page)
        {
            int modalStackCount = page.Navigation.ModalStack.Count();
            if (modalStackCount > 0)
            {
                return page.Navigation.ModalStack[modalStackCount - 1].GetType();
            }
            else
            {
                return page.GetType();
            }
        }
    }
}
