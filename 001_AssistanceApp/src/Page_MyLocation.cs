using SELLATIA.MobileSDK.Model;

namespace AssistanceApp
{
	/// <summary>
	/// Root of the "My Location" tab: Page_ExploreDetail for the country the user is in.
	/// </summary>
	public class Page_MyLocation : Page_ExploreDetail
	{
		// Field initializers run before the base constructor, which reads the selected location.
		readonly bool currentCountrySelected = SelectCurrentCountry();

		protected override void OnAppearing()
		{
			SelectCurrentCountry();
			base.OnAppearing();
		}

		/// <summary>
		/// While no current country is known, a selected country stays, else the country of
		/// residence stands in; false when neither is known.
		/// </summary>
		static bool SelectCurrentCountry()
		{
			var country = Service.LocalCache.CurrentLocation?.Country;
			if(country == null && Service.LocalCache.SelectedLocation?.Country == null)
			{
				country = Service.LocalCache.GetCountry(Service.LocalCache.Settings.CountryOfResidence);
			}
			if(country == null)
			{
				return false;
			}
			var location = Service.LocalCache.SelectedLocation ?? new Location();
			location.Country = country;
			Service.LocalCache.SelectedLocation = location;
			return true;
		}
	}
}
