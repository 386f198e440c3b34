// Stands in for the Rg.Plugins.Popup package (only the members the app calls). A popup is a
// ContentPage pushed on the app's modal stack (Application.Current.MainPage.Navigation).
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
	public class PopupPage : ContentPage
	{
		public bool CloseWhenBackgroundIsClicked { get; set; } = true;

		/// <summary>Called on a tap outside the content; true closes the popup.</summary>
		protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;
	}
}

namespace Rg.Plugins.Popup.Animations
{
	// Popups are not animated; this internal type only makes the imported namespace exist.
	interface IPopupAnimation { }
}

namespace Rg.Plugins.Popup.Services
{
	public static class PopupNavigation
	{
		public static ModalPopupNavigation Instance { get; } = new ModalPopupNavigation();

		public static Task PushAsync(PopupPage page, bool animate = true) => Instance.PushAsync(page, animate);

		public static Task PopAsync(bool animate) => Instance.PopAsync(animate);
	}

	public sealed class ModalPopupNavigation
	{
		static INavigation Navigation => Application.Current?.MainPage?.Navigation;

		public async Task PushAsync(PopupPage page, bool animate = true) => await Navigation.PushModalAsync(page, animate);

		/// <summary>Closes the top popup; it must be the top page of the modal stack.</summary>
		public async Task PopAsync(bool animate = true)
		{
			if (!(Navigation?.ModalStack.LastOrDefault() is PopupPage))
				throw new IndexOutOfRangeException("No popup on top of the modal stack.");
			await Navigation.PopModalAsync(animate);
		}
	}
}

namespace Rg.Plugins.Popup.Extensions
{
	public static class NavigationExtensions
	{
		public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true) =>
			PopupNavigation.Instance.PushAsync(page, animate);

		public static Task PopPopupAsync(this INavigation navigation) => PopupNavigation.Instance.PopAsync();
	}
}
