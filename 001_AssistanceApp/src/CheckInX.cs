/*
 * A map page where the user checks in at a location. Each time the page appears it rebuilds the
 * layout, with a search bar above a map and a check-in button drawn over the map, and then tries
 * to get a fresh device fix. A searched address can replace the check-in position. The check-in
 * button sends the current position, severity and source alert to the session service, shows a
 * success or failure alert, then calls CloseIfModal. gotUserLocation records whether the position
 * came from a device fix, which matters when severityId is 4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Model;

using Xamarin.Forms;
using Xamarin.Forms.Maps;
using XLabs;

using System.Threading.Tasks;
using Acr.UserDialogs;

namespace AssistanceApp
{
	public class Page_CheckInX : Page_Base {
		public bool hasChinaDetected;

		/// <summary>
		/// Passed through to UserCheckIn; a value of 4 makes CheckInUser require a device fix
		/// before sending.
		/// </summary>
		private int severityId;
		/// <summary>
		/// Left at 0 when the caller gives no source alert.
		/// </summary>
		private int sourceAlertId;

		/// <summary>
		/// Set true only after GoToUserLocation completes without error, and set false when a
		/// search result replaces the position; a failed fetch leaves it unchanged.
		/// </summary>
		private bool gotUserLocation;

		private CustomMap map;
		public Location currentPosition { get; set; }
        public LocationGeoPoint preserveCurrentLocation { get; set; }

		public Page_CheckInX() :base(Phrases.Phrase_Map) {
			// Starts from the cached location so the map has a centre before a fresh fix arrives;
			// this shares the cached object, so later edits to Latitude/Longitude also change the
			// cache (until a search puts the page on a copy).
			currentPosition = Service.LocalCache.CurrentLocation;

		}
		/// <summary>
		/// Chains to the parameterless constructor, so currentPosition is taken from the cache
		/// before the ids are stored.
		/// </summary>
		public Page_CheckInX(int severityId, int sourceAlertId = 0) : this() {
			this.severityId = severityId;
			this.sourceAlertId = sourceAlertId;
		}

		/// <summary>
		/// Runs on every appearance, so DrawScreen rebuilds the map and replaces Content each time.
		/// GoToUserLocation catches its own exceptions, so this catch mainly covers DrawScreen and
		/// base.OnAppearing.
		/// </summary>
		protected async override void OnAppearing() {
			try { 
				DrawScreen();
				base.OnAppearing();

				await GoToUserLocation();

			} catch (Exception ex) {

                var customData = new Dictionary<string, string> { { "LatLong",  $"{currentPosition.LatitudeFormatted}, {currentPosition.LongitudeFormatted}" } };
                LogManager.LogException(ex, "Error GettingLocation on CheckIn", customData);
				await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_UnableToDetectLocation, Phrases.Phrase_OK);
			}
		}

		protected override void DrawScreen() {

			ConfigureNavBar();

			map = new CustomMap() {
				IsShowingUser = true
			};

			// A latitude of exactly 0 is taken as having no known location and shows a 360-degree
			// span, the whole world; otherwise the span is 0.5 degrees around the cached point,
			// e.g. latitude 51.5 gives a half-degree view.
			double zoom = ( currentPosition.Latitude == 0 ? 360 : 0.5 );
			map.MoveToRegion(new MapSpan(new Position( currentPosition.Latitude, currentPosition.Longitude ), zoom, zoom ));

			var AddressSV = new StackLayout() { Spacing = 0 };

			var searchAddress = new SearchBar {
				Placeholder = "Search Address",
				BackgroundColor = Color.White,
				HeightRequest = 40,
			};

			// Clearing the text and unfocusing hides the keyboard before the query runs; the query
			// is read first so it survives the clear.
			searchAddress.SearchButtonPressed += async (e, a) => {
                if (!Service.NetworkService.IsConnected()) {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }
                try {
					// Hide Keyboard
					 var addressQuery = searchAddress.Text;
					 searchAddress.Text = "";
					 searchAddress.Unfocus();

					// An empty result list leaves the map, the pins and the position unchanged.
					var positions = (await new Geocoder().GetPositionsForAddressAsync(addressQuery)).ToList();
					if (positions.Any()) {
						var firstResult = positions.First();

						// Centres on the first match with a 0.1-mile radius and leaves a single
						// pin, labelled with the query.
						map.MoveToRegion(MapSpan.FromCenterAndRadius(firstResult, Distance.FromMiles(0.1)));
						map.Pins.Clear();
						map.Pins.Add(new Pin { Label = addressQuery, Position = firstResult, Address = addressQuery });

						// The searched point becomes the check-in position, replacing any detected
						// location. It goes on a copy of the cached location, so a location update
						// before the check-in does not move it back.
						currentPosition = Newtonsoft.Json.JsonConvert.DeserializeObject<Location>(Newtonsoft.Json.JsonConvert.SerializeObject(currentPosition));
						currentPosition.Latitude = firstResult.Latitude;
						currentPosition.Longitude = firstResult.Longitude;
						// A severity-4 check-in after a search will therefore fetch the device
						// location again, and that fetch overwrites the searched coordinates.
						gotUserLocation = false;
					}
				} catch (Exception ex) {

                    LogManager.LogException(ex, "Error on Searching address");
					await ShowAlert_GeneralError();
				}
			};

			var cardLayout = new AbsoluteLayout() {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var checkInButton = CheckInButton();
				checkInButton.HorizontalOptions = LayoutOptions.End;
				checkInButton.VerticalOptions = LayoutOptions.End;
				checkInButton.Margin = new Thickness(15);

			// Proportional bounds of (1,1,1,1) under AbsoluteLayoutFlags.All give the child the
			// full width and height of cardLayout; the map gets the same bounds below.
			AbsoluteLayout.SetLayoutBounds(checkInButton, new Rectangle(1, 1, 1, 1));
			AbsoluteLayout.SetLayoutFlags(checkInButton, AbsoluteLayoutFlags.All);


			AbsoluteLayout.SetLayoutBounds(map, new Rectangle(1, 1, 1, 1));
			AbsoluteLayout.SetLayoutFlags(map, AbsoluteLayoutFlags.All);

			// The map is added first so the button, added later, is drawn above it.
			cardLayout.Children.Add(map);
			cardLayout.Children.Add(checkInButton);

			AddressSV.Children.Add(searchAddress);
			AddressSV.Children.Add(cardLayout);

			Content = AddressSV;
		}

		/// <summary>
		/// Shows a loading dialog that the using block disposes on success or throw. A fix at
		/// exactly 0,0 counts as a failure. Other fixes are written into currentPosition and stored
		/// back as the cached location. A SELLATIAMobileException leads to the no-location-services
		/// alert; any other error is logged and shown as a generic alert.
		/// </summary>
		public async Task GoToUserLocation() {

			try {

				using (UserDialogs.Instance.Loading(Phrases.Phrase_DetectingLocation)) {

					var loc = await Service.LocationService.GetCurrentLocation(false);

					// Both coordinates must be zero; a fix with only one zero coordinate is
					// accepted.
					if (loc.Latitude == 0 && loc.Longitude == 0) {
						throw new Exception("ZeroLatLong");
					}

					currentPosition.Latitude = loc.Latitude;
					currentPosition.Longitude = loc.Longitude;
		
					// After a search this replaces the cached object with the page's own copy.
					Service.LocalCache.CurrentLocation = currentPosition;

					var position = new Xamarin.Forms.Maps.Position(currentPosition.Latitude, currentPosition.Longitude);

					// Removes any pin left by an address search.
					map.Pins.Clear();
					map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Xamarin.Forms.Maps.Distance.FromMiles(0.3)));

					gotUserLocation = true;

				}
			} catch (SELLATIAMobileException) {
                await ShowAlert_NoLocationServices();
            } catch (Exception ex) {

				LogManager.LogException(ex, "Error Getting Location on Map");
				await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_UnableToDetectLocation, Phrases.Phrase_OK);
			}
		}

		/// <summary>
		/// Clearing first keeps repeated DrawScreen calls from stacking duplicate items. The Close
		/// item appears whenever the modal stack is non-empty, and it pops the top modal of the
		/// application's main page.
		/// </summary>
		void ConfigureNavBar() {

			ToolbarItems.Clear();

			if (this.IsModal()) {

				ToolbarItems.Add(new ToolbarItem {
					
					Text = Phrases.Phrase_Close,
					Command = new Command(() => {

                        // The pop is not awaited, so the debug line is written right away.
                        Application.Current.MainPage.Navigation.PopModalAsync(true);
                        LogManager.ShowDebug("MESSAGE_HANDLERS: Close Modal Check-in Page: ");

                    })
				});
			}

			var locationItem = new ToolbarItem {
				
				Icon = AppImages.Nav_LocationArrow
			};

			// Checks that location services are enabled before fetching, so a disabled service
			// gets its own alert rather than a failed fetch.
			locationItem.Clicked += async (sender, e) => {

				if (!await Service.LocationService.IsEnabledAsync()) {
					await ShowAlert_NoLocationServices();
					return;
				}

				await GoToUserLocation();
			};

			ToolbarItems.Add(locationItem);

		}

		CustomButton CheckInButton() {

			var checkInBtn = new CustomButton() {
				HeightRequest = 36,
				CornerRadius = 18,
				BackgroundColor = Colors.ButtonDarkBackgroundColor, 
				TextColor = Palette._001, 
				FontFamily = "Gotham-Book", 
				FontSize = 16,
				Text = "  " + Phrases.Phrase_CheckIn + "  ",
				AutomationId = "btnCheckIn"
			};

			// Without a network connection only the alert is shown and no check-in is attempted.
			checkInBtn.Clicked += async (sender, e) => {
                if (!Service.NetworkService.IsConnected()) {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                } else await CheckInUser();
			};

			return checkInBtn;
		}

		/// <summary>
		/// For severity 4 without a device fix, it fetches one first. If that fails, it returns
		/// without the result alert and without closing, because GoToUserLocation has already
		/// alerted. Any exception from the session call is logged and leaves success false, so the
		/// failure alert is shown. The country code comes from the cached location, which after a
		/// search is a different object from currentPosition.
		/// </summary>
		async Task CheckInUser() {
			
			bool success = false;
			try {

				if (severityId == 4 && !gotUserLocation) {
					await GoToUserLocation();
					if (!gotUserLocation) {
						return;
					}
				}
						
				using (UserDialogs.Instance.Loading(Phrases.Phrase_CheckingIn)) {
                    success = await Service.SELLATIAMobileClient.Session.UserCheckIn(CurrentUser.MembershipNumber,
                                                                       Service.LocalCache.Settings.IndividualID,
                                                                       Service.LocalCache.Settings.DeviceId,
                                                                       currentPosition.LatitudeFormatted,
                                                                       currentPosition.LongitudeFormatted,
                                                                       severityId,
                                                                       Service.LocalCache.CurrentLocation.PhysicalCountryCode,
                                                                       sourceAlertId
                                                                      );
				}

			} catch (Exception ex) {

                LogManager.LogException(ex, "PAGE_CheckinX - Error on CheckIn Button");
			}
				
			// Shown for both outcomes, before CloseIfModal.
			await DisplayAlert(Phrases.Phrase_Alert, success ? Phrases.Phrase_SuccessCheckedIn : Phrases.Phrase_CheckinFailed, Phrases.Phrase_OK);
			await CloseIfModal(true);

		}
	}


    /// <summary>
    /// Adds no behaviour to Map in the code given.
    /// </summary>
    public class CustomMap : Map 
    {
        public CustomMap () {

        }
    }
}
