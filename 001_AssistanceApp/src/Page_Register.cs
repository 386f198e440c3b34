/*
 * Builds and runs a registration form that collects first and last name, country of residence,
 * phone calling code and number, and a confirmed email, then checks the email against the
 * membership service to decide the next screen. Each appearance rebuilds the whole form, loads the
 * country list and starts prefilling fields from the cached or refreshed user profile. The Next
 * button validates every field locally, then calls the membership lookup and, depending on the
 * status codes returned, offers a login or password reset, replaces the root page with a
 * membership-ID entry screen, or pushes an organisation confirmation page. The source passed to
 * the constructor controls the title, whether the email fields can be edited, which checks run,
 * and which navigation targets and Skip controls appear. A failed submission is retried once after
 * an alert; a second failure goes to the default error handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AssistanceApp.Enums;
using AssistanceApp.Helpers;
using AssistanceApp.Services.Analytics;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Model;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class Page_Register: Page_Base
	{
        /// <summary>
        /// Selects which action RetryCreateAccount reruns after a failure; NextAccount is the only
        /// value, and it reruns the Next-button flow.
        /// </summary>
        enum CreateAccountEnum
        {
            NextAccount
        }

        Entry entryRegisterEmail, entryRegisterFirstName, entryRegisterLastName;
		Label lblRegisterEmail, lblRegisterEmailMsg;
		Label lblRegisterFirstName, lblRegisterFirstNameMsg;
		Label lblRegisterLastName, lblRegisterLastNameMsg;
		SizeLimitedEntry entryRegisterPhone;
		Label lblRegisterPhone, lblRegisterPhoneMsg;
		BindablePicker expickerCountry;
		Label lblCountry, lblExpickerCountryMsg;
		SizeLimitedEntry entryCountryCode;
		/// <summary>
		/// Filled in DrawScreen and shared by the picker's ItemsSource and its SelectedIndexChanged
		/// handler, which looks the chosen country up here by CountryID.
		/// </summary>
		List<Country> countries { get; set; }
        /// <summary>
        /// Set once in the constructor; it decides the title, whether the email fields are
        /// editable, whether email is validated, which pages follow a membership lookup, and
        /// whether Skip is shown.
        /// </summary>
        RegistrationSource isCalledFrom;
        CustomEntry entryConfirmRegisterEmail;
        Label lblConfirmRegisterEmail;
        Label lblConfirmRegisterEmailMsg;

        /// <summary>
        /// Login is the default source, so a caller that passes nothing gets the Create Account
        /// title and full email validation.
        /// </summary>
        public Page_Register(RegistrationSource isCalledFrom = RegistrationSource.Login)
		{
            this.isCalledFrom = isCalledFrom;
            // Only CompleteProfile gets the complete-your-profile title; every other source shows
            // the create-account title.
            if (isCalledFrom == RegistrationSource.CompleteProfile)
            {
                Title = Phrases.Phrase_CompleteYourProfile;
            }
            else
            {
                Title = Phrases.Phrase_CreateAccount;
            }

		}

        /// <summary>
        /// Selects the picker row whose display name matches the cached country for the device's
        /// physical country code; nothing changes when that code is null or empty.
        /// </summary>
        void SetDefaultCountry()
        {
            if (!string.IsNullOrEmpty(CurrentLocation.PhysicalCountryCode))
            {
                // The picker lists CountryName values, so the code is first resolved to a Country
                // through the local cache and then matched by name; IndexOf gives -1 when the name
                // is not in Items.
                expickerCountry.SelectedIndex = expickerCountry.Items.IndexOf(Service.LocalCache.GetCountry(CurrentLocation.PhysicalCountryCode).CountryName);
            }
        }

        /// <summary>
        /// The assistance center is set in the local cache before the base handler runs, then the
        /// form is redrawn and the terms check runs without being awaited.
        /// </summary>
        protected override void OnAppearing()
        {
            Service.LocalCache.SetAssistanceCenter();

            base.OnAppearing();
            // DrawScreen creates new controls on every appearance, so field values come only from
            // the profile prefill it starts, not from earlier typing.
            DrawScreen();
            // Run through the safe fire-and-forget helper so the page finishes appearing without
            // waiting for the terms check, and errors from it are handled there rather than here.
            TaskErrorHandler.FireAndForgetSafeAsync(App.ShowTermsIfNeeded());
            
        }

        protected override void DrawScreen()
        {
			ShowNavBar(true);
            var label_RegisterHeader = new Label
            {
                Text = Phrases.Phrase_RegisterHeader,
                TextColor = Palette._009,
                FontFamily = "Gotham-Book",
                FontSize = 12,
                HorizontalTextAlignment =TextAlignment.Center
            };


            // Header card: a shaded strip holding a framed white box with the centred introductory
            // text.
            StackLayout headerSection = new StackLayout()
            {
                BackgroundColor = Palette._012,
                Padding = new Thickness(8, 14, 8, 14),
                Children ={
                    new ExtendedFrame {
                        Radius = 3,
                        ShadowColor = Palette._013,
                        Padding = new Thickness(1),
                        Content = new StackLayout {
                            HorizontalOptions = LayoutOptions.Center,
                            BackgroundColor = Palette._001,
                            Padding = new Thickness(10,10,10,16),
                            Children = {
                                label_RegisterHeader
                            }
                        }
                    }
                }
            };

            entryRegisterFirstName = new Entry
            {
                FontFamily = "Gotham-Book",

                FontSize = 14,
                PlaceholderColor = Palette._020,       
                AutomationId = "txtRegisterFirstName",
				HeightRequest =25
            };


            lblRegisterFirstName = new Label
            {
                TextColor = Palette._020,
                FontFamily = "Gotham-Book",

                FontSize = 12,
                Margin = new Thickness(0,0,0,-6),
                Text = Phrases.Phrase_FirstName + "*"
            };

            Label labelNameAsPerPassport = new Label
            {
                TextColor = Palette._020,
                FontFamily = "Gotham-Book",


                FontSize = 12,
                Margin = new Thickness(0, 0, 0, -6),
                Text = string.Format("({0})",Phrases.Phrase_NameAsPerPassport)
            };

            // The required-field label and the passport-name hint sit side by side above the
            // entry.
            StackLayout firstNameStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing=5, Children={ lblRegisterFirstName,labelNameAsPerPassport } };

            // Validation message slot for the first name; ClearErrorMessages empties it and
            // NextButton fills it.
            lblRegisterFirstNameMsg = new Label
            {
                TextColor = Palette._015,
                FontFamily = "Gotham-Book",

                FontSize = 10,
                AutomationId = "lblRegisterFirstNameMsg"
            };

            StackLayout stackFirstName = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Children ={
                    firstNameStackLayout,
                    entryRegisterFirstName,
                    Separator(1),
                    lblRegisterFirstNameMsg
                }
            };

            // Tapping anywhere in the first-name block, including its labels and separator, moves
            // focus into the entry.
            stackFirstName.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    entryRegisterFirstName.Focus();
                })
            });

            entryRegisterLastName = new Entry
            {
                AutomationId = "txtRegisterLastName",
                FontFamily = "Gotham-Book",

                FontSize = 14,
                PlaceholderColor = Palette._020,
				HeightRequest =25
            };

            lblRegisterLastName = new Label
            {
                TextColor = Palette._020,
                FontFamily = "Gotham-Book",

                FontSize = 12,
                Margin = new Thickness(0,0,0,-6),
                Text = Phrases.Phrase_LastNameWithoutSurname + "*"
            };

            Label labelNameAsPerPassport1 = new Label
            {
                TextColor = Palette._020,
                FontFamily = "Gotham-Book",

                FontSize = 12,
                Margin = new Thickness(0, 0, 0, -6),
                Text = string.Format("({0})", Phrases.Phrase_NameAsPerPassport)
            };

            // Same label-plus-hint row as for the first name, built from its own label instance
            // because a view can have only one parent.
            StackLayout lastNameStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing=5, Children={ lblRegisterLastName,labelNameAsPerPassport1 } };

            lblRegisterLastNameMsg = new Label
            {
                TextColor = Palette._015,
                FontFamily = "Gotham-Book",

                FontSize = 10,
                AutomationId = "lblRegisterLastNameMsg"
            };

            StackLayout stackLastName = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Children ={
                    lastNameStackLayout,
                    entryRegisterLastName,
                    Separator(1),
                    lblRegisterLastNameMsg
                }
            };

            // As with the first name, a tap on the whole block focuses the last-name entry.
            stackLastName.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    entryRegisterLastName.Focus();
                })
            });

            // The country list is reloaded on every redraw and kept in the field so the selection
            // handler can search it.
            countries = Service.LocalCache.GetCountries(true);
			lblCountry = new Label
			{
				TextColor = Palette._020,
				FontFamily = "Gotham-Book",

				FontSize = 12,
				Margin = new Thickness(0,4,0,-6),
				Text = Phrases.Phrase_HomeCountry + "*"
			};

			// The picker shows each Country by CountryName and reports CountryID as its
			// SelectedValue, which NextButton validates and stores as the country of residence.
			expickerCountry = new BindablePicker
			{		
				DisplayMemberPath = "CountryName",
				SelectedValuePath = "CountryID",
				HasBorder = false,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			expickerCountry.ItemsSource = countries.AsEnumerable();

			lblExpickerCountryMsg = new Label
			{
				TextColor = Palette._015,
				FontFamily = "Gotham-Book",

				FontSize = 10
			};

            // Whenever the selection changes, the matching Country is found by id and its calling
            // code is written into the country-code entry, so picking a country fills the code
            // next to the phone field.
            expickerCountry.SelectedIndexChanged += (sender, e) =>
            {
                var picker = sender as BindablePicker;
                // SelectedValue holds the CountryID because of SelectedValuePath, so it is
                // converted to int before comparing with each country's id.
                var country = countries.Find(c => c.CountryID == Convert.ToInt32(picker.SelectedValue));

                SetCountryCode(country);
            };

            var arrow = new Image
            {
                Source = AppImages.Down_Arrow_Chooser,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 18,
                HeightRequest = 14,
                Margin = new Thickness(0, 0, 0, 0)

            };

            // Tapping the country row opens the picker. If the picker already has focus it is
            // unfocused first so the following Focus call takes effect again; both run on the main
            // thread.
            var tapGestureCountryPicker = new TapGestureRecognizer();
            tapGestureCountryPicker.Tapped += (sender,e) =>
            {
                Device.BeginInvokeOnMainThread(() =>{
                    if (expickerCountry.IsFocused)
                    {
                        expickerCountry.Unfocus();
                    }
                    expickerCountry.Focus();
                });
            };
            var viewCountrOfResidence = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 0, 0, 0),
                Children = {
                    lblCountry,
                    new StackLayout{
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions= LayoutOptions.FillAndExpand,
                        Margin = new Thickness(0, 0, 0, 0),
                        Children = {                       
                            expickerCountry,
                            arrow
                        }
                    }
                }
            };

            viewCountrOfResidence.GestureRecognizers.Add(tapGestureCountryPicker);

			// Calling-code entry limited to three characters on a numeric keyboard; it is filled
			// automatically from the chosen country but can still be edited.
			entryCountryCode = new SizeLimitedEntry
			{
				MaxLength = 3,
				Keyboard = Keyboard.Numeric,
				FontFamily = "Gotham-Book",

				FontSize = 15,

				WidthRequest = 60,
				HeightRequest =25
			};

			// The subscriber number without the calling code, up to 30 characters on a telephone
			// keyboard.
			entryRegisterPhone = new SizeLimitedEntry
			{
				MaxLength = 30,
				Keyboard = Keyboard.Telephone,
				FontFamily = "Gotham-Book",

				FontSize = 15,
                AutomationId = "txtRegisterPhone",
                Placeholder = "5556667777",
                PlaceholderColor = Palette._020,
				HeightRequest =25
            };
			lblRegisterPhone = new Label
			{
				TextColor = Palette._020,
				FontFamily = "Gotham-Book",

				FontSize = 12,
				Margin = new Thickness(0,16,0,-6),
				Text = Phrases.Phrase_Phone + "*"
			};
			lblRegisterPhoneMsg = new Label
			{
				TextColor = Palette._015,
				FontFamily = "Gotham-Book",

				FontSize = 10,
                AutomationId="lblRegisterPhoneMsg"
			};

			// In CompleteProfile mode the email is disabled and read-only because it comes from
			// the signed-in user and is not validated on submit.
			entryRegisterEmail = new Entry
			{				
                Keyboard = Keyboard.Email,
				FontFamily = "Gotham-Book",

				FontSize = 15,
				PlaceholderColor = Palette._020,
                IsEnabled = isCalledFrom != RegistrationSource.CompleteProfile,
                IsReadOnly = isCalledFrom == RegistrationSource.CompleteProfile,
                AutomationId = "txtRegisterEmail",
				HeightRequest =25
			};
			lblRegisterEmail = new Label
			{
				TextColor = Palette._020,
				FontFamily = "Gotham-Book",

				FontSize = 12,
				Margin = new Thickness(0,0,0,-6),
				Text = Phrases.Phrase_Email + "*"
            };


            lblRegisterEmailMsg = new Label
            {
                TextColor = Palette._015,
                FontFamily = "Gotham-Book",

                FontSize = 10,
                AutomationId = "lblRegisterEmailMsg"
            };

            // Hint shown beside the email label asking for an organisation address.
            Label lblRegisterEmailHint = new Label
            {
                TextColor = Palette._020,
                FontFamily = "Gotham-Book",

                FontSize = 12,
                Margin = new Thickness(0, 0, 0, -6),
                Text = string.Format("({0})", Phrases.Phrase_UseOrgEmailAddress)
            };

            StackLayout stackRegisterEmailLbl = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing=5, Children={ lblRegisterEmail,lblRegisterEmailHint } };

            StackLayout stackRegisterEmail = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(5, 0, 5, 0),
                Children ={
                    stackRegisterEmailLbl,
                    entryRegisterEmail,
                    Separator(1),
                    lblRegisterEmailMsg
                }
            };

            stackRegisterEmail.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    entryRegisterEmail.Focus();
                })
            });

			// Phone grid: column 0 holds the plus sign, column 1 the calling code and column 2 the
			// number; row 0 holds labels, row 1 the entries and row 2 the separators.
			var tableRegisterPhone = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }

				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
				},
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
            // Tapping the Phone label focuses the calling-code entry, which is the first of the
            // two phone inputs.
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                entryCountryCode.Focus();
            };
            lblRegisterPhone.GestureRecognizers.Add(tap);
            tableRegisterPhone.Children.Add(lblRegisterPhone, 1, 0);
			tableRegisterPhone.Children.Add(entryCountryCode, 1,1);
			tableRegisterPhone.Children.Add(
				new Label
				{
					Text = "+"
				}, 0, 1
			);
			tableRegisterPhone.Children.Add(Separator(1),1,2);
            var tapEntry = new TapGestureRecognizer();
            tapEntry.Tapped += (s, e) =>
            {
                entryRegisterPhone.Focus();
            };
            // Empty label over the number column in the label row; it gives a tap target that
            // focuses the number entry.
            var labelE = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };


            labelE.GestureRecognizers.Add(tapEntry);

            tableRegisterPhone.Children.Add(labelE, 2, 0);
			tableRegisterPhone.Children.Add(entryRegisterPhone, 2,1);
			tableRegisterPhone.Children.Add(Separator(1),2,2);
                

            // Confirmation email uses the same editability rule as the main email entry, so in
            // CompleteProfile mode both are locked.
            entryConfirmRegisterEmail = new CustomEntry
            {
                Keyboard = Keyboard.Email,
                FontFamily = "Gotham-Book",

                FontSize = 15,
                PlaceholderColor = Palette._020,
                IsEnabled = isCalledFrom != RegistrationSource.CompleteProfile,
                IsReadOnly = isCalledFrom == RegistrationSource.CompleteProfile,
                AutomationId = "txtConfirmRegisterEmail",
                HeightRequest = 25
            };

            lblConfirmRegisterEmail = new Label
            {
                TextColor = Palette._020,
                FontFamily = "Gotham-Book",

                FontSize = 12,
                Margin = new Thickness(0, 0, 0, -6),
                Text = Phrases.Phrase_ConfirmEmail + "*"
            };

            lblConfirmRegisterEmailMsg = new Label
            {
                TextColor = Palette._015,
                FontFamily = "Gotham-Book",

                FontSize = 10,
                AutomationId = "lblConfirmRegisterEmailMsg"
            };

            // Confirmation email block: label, entry, separator and message slot, with a tap
            // anywhere focusing the entry.
            StackLayout stackEmailPwdLbl = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(5, 0, 5, 0),
                Children =
                {
                    lblConfirmRegisterEmail,
                    entryConfirmRegisterEmail,
                    Separator(1),
                    lblConfirmRegisterEmailMsg
                }
            };
            stackEmailPwdLbl.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    entryConfirmRegisterEmail.Focus();
                })
            });


            // Form order: header, names, country, phone grid with its shared message, email and
            // confirmation email. The country separator and message sit outside the country row's
            // tap area.
            StackLayout panel = new StackLayout
			{
				Children =
				{
					headerSection,
                    new StackLayout{
                        Padding = new Thickness(20,0,20,0),
                        Children = {
                        	stackFirstName,
                        	stackLastName,
							viewCountrOfResidence,
							Separator(1),
							lblExpickerCountryMsg,

							new StackLayout
							{
								VerticalOptions = LayoutOptions.Start,
								Orientation = StackOrientation.Horizontal,
								Margin = new Thickness(0, 2, 0, 0),
								Children = {
									tableRegisterPhone,
								}
							},

							lblRegisterPhoneMsg,
                    
							
							stackRegisterEmail,
                            stackEmailPwdLbl
						} 
                    }
				}
			};

            // Submit and Skip share one centred row; Skip and the footnote below them are visible
            // only when the page was opened from the membership-ID flow.
            StackLayout backgroundLayout = new StackLayout
            {
                BackgroundColor = Palette._001,
                Children = {
                    panel,
                    new StackLayout {
                        BackgroundColor = Palette._001,
                        HorizontalOptions = LayoutOptions.Center,
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            RegisterSubmitButton(),SkipButton()
                        }
                    },
                    new Label {
                        Margin = 15,
                        Text = "*" + Phrases.Message_RegistrationSkip,
                        IsVisible = isCalledFrom == RegistrationSource.MembershipId ? true : false,
                        TextColor = Palette._006,
                        FontFamily = "Gotham-Book",

                        FontSize = 12
                    },
                    PageFooter(false)
                }
            };

            // Starts the profile prefill without awaiting it, so DrawScreen returns and the page
            // shows before fields are filled; the prefill writes into the controls created above.
            GetProfile().ConfigureAwait(true);
            ScrollView scrollView = new ScrollView
            {
                Padding = new Thickness(0, 0, 0, 30),
                BackgroundColor = Palette._001,
                Content = backgroundLayout
            };

            Content = scrollView;
        }


		

        /// <summary>
        /// A country whose name is blank or only whitespace clears the calling code; any other
        /// country writes its CallingCode as text, for example a CallingCode of 44 gives "44".
        /// </summary>
        void SetCountryCode(Country country)
        {
            if (string.IsNullOrEmpty(country.CountryName.Trim()))
            {
                entryCountryCode.Text = "";
            }
            else
            {
                entryCountryCode.Text = country.CallingCode.ToString();
            }
        }

        /// <summary>
        /// Empties every validation message so a new submit shows only the errors from that
        /// attempt.
        /// </summary>
        void ClearErrorMessages()
        {
            lblRegisterFirstNameMsg.Text = string.Empty;
            lblRegisterLastNameMsg.Text = string.Empty;
            lblRegisterEmailMsg.Text = string.Empty;
            lblRegisterPhoneMsg.Text = string.Empty;
            lblConfirmRegisterEmailMsg.Text = string.Empty;
            lblExpickerCountryMsg.Text = string.Empty;
        }

        /// <summary>
        /// Primary Next button; its click records an analytics event named from the button text and
        /// starts validation and submission without awaiting it.
        /// </summary>
        CustomButton RegisterSubmitButton()
        {
            CustomButton btnRegisterSubmit = new CustomButton
            {
                Text = Phrases.Phrase_Next,
                HeightRequest = 36,
                BorderRadius = 18,
                BackgroundColor = Colors.ButtonDarkBackgroundColor,
                WidthRequest = 200,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",

                FontSize = 16,
                AutomationId = "btnRegisterEmailSubmit"
            };

            btnRegisterSubmit.Clicked += (sender, e) =>
            {
                Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_Registration, EventNames.Click + "_" + btnRegisterSubmit.Text, "{" + btnRegisterSubmit.Text + "}");
                // NextButton is started with tryCount 0, so a first failure gets one automatic
                // retry after an alert.
                TaskErrorHandler.FireAndForgetSafeAsync(NextButton());
            };
            return btnRegisterSubmit;
        }

        /// <summary>
        /// Validates all fields before any network call, so every failing field shows its message
        /// at once; only a fully valid form reaches the membership lookup. tryCount tells
        /// RetryCreateAccount whether this run is already the retry.
        /// </summary>
        async Task NextButton(int tryCount = 0)
        {
            try
            {
                var hasErrors = false;

                ClearErrorMessages();

                hasErrors = string.IsNullOrEmpty(entryRegisterFirstName.Text);
                if (string.IsNullOrEmpty(entryRegisterFirstName.Text))
                {
                    lblRegisterFirstNameMsg.Text = Phrases.Phrase_RequiredFirstName;
                    hasErrors = true;
                }


                if (string.IsNullOrEmpty(entryRegisterLastName.Text))
                {
                    lblRegisterLastNameMsg.Text = Phrases.Phrase_RequiredLastName;
                    hasErrors = true;
                }
                // Email is required and must pass the address check unless completing a profile,
                // where it is prefilled and locked.
                if (isCalledFrom != RegistrationSource.CompleteProfile)
                {
                    if (string.IsNullOrEmpty(entryRegisterEmail.Text))
                    {
                        lblRegisterEmailMsg.Text = Phrases.Phrase_RequiredEmail;
                        hasErrors = true;
                    }
                    else
                    {
                        if (!Validation.IsEmailAddress(entryRegisterEmail.Text))
                        {
                            lblRegisterEmailMsg.Text = Phrases.Phrase_RegisterInvalidEmail;
                            hasErrors = true;
                        }
                    }
                }

                if (isCalledFrom != RegistrationSource.CompleteProfile && !string.IsNullOrEmpty(entryRegisterEmail.Text))
                {
                    if (entryConfirmRegisterEmail.Text == null || entryRegisterEmail.Text.ToLower() != entryConfirmRegisterEmail.Text.ToLower())
                    {
                        lblConfirmRegisterEmailMsg.Text = Phrases.Phrase_ConfirmEmailMessage;
                        hasErrors = true;
                    }
                }

                // Calling code and number share lblRegisterPhoneMsg, and the number checks run
                // later. When both fail, the number's message is the one shown; for example, an
                // empty code and an empty number show the required-phone text.
                if (string.IsNullOrEmpty(entryCountryCode.Text))
                {
                    lblRegisterPhoneMsg.Text = Phrases.Phrase_RequiredCountryCode;
                    hasErrors = true;
                }
                else
                {
                    // The calling code is checked with the same phone-number rule as the
                    // subscriber number.
                    if (!Validation.IsPhoneNumber(entryCountryCode.Text))
                    {
                        lblRegisterPhoneMsg.Text = Phrases.Phrase_RegisterInvalidPhone;
                        hasErrors = true;
                    }
                }

                if (string.IsNullOrEmpty(entryRegisterPhone.Text))
                {
                    lblRegisterPhoneMsg.Text = Phrases.Phrase_RequiredPhone;
                    hasErrors = true;
                }
                else
                {
                    if (!Validation.IsPhoneNumber(entryRegisterPhone.Text))
                    {
                        lblRegisterPhoneMsg.Text = Phrases.Phrase_RegisterInvalidPhone;
                        hasErrors = true;
                    }
                }

                // SelectedValue is compared as a string: no selection converts to an empty string
                // and an id of 0 gives "0", and both count as no country chosen.
                if (string.IsNullOrEmpty(Convert.ToString(expickerCountry.SelectedValue)) || Convert.ToString(expickerCountry.SelectedValue) == "0")
                {
                    lblExpickerCountryMsg.Text = Phrases.Phrase_RequiredCountry;
                    hasErrors = true;
                }

                // Any validation failure stops here, before the connectivity check and the loading
                // dialog.
                if (hasErrors) { return; }

                try
                {
                    try
                    {
                        // Offline users get an alert and the method returns; the outer finally
                        // still hides any loading indicator.
                        if (!Service.NetworkService.IsConnected())
                        {
                            await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                            return;
                        }

                        // The loading dialog lasts for this block; branches that show an alert
                        // hide it first so it does not cover the prompt.
                        using (UserDialogs.Instance.Loading())
                        {
                            // Makes sure a device id is set before it is copied from the cached
                            // settings into the new user.
                            await App.CheckAndSetDeviceId();
                            // The email entered serves as both email and user name of the user
                            // object handed to the next page.
                            var newUser = new User
                            {
                                DeviceId = Service.LocalCache.Settings.DeviceId,
                                Model = Service.LocalCache.PhoneModel,
                                OsVersion = App.XDevice.FirmwareVersion,
                                AppVersion = Service.LocalCache.CurrentAppVersion,
                                Email = entryRegisterEmail.Text,
                                UserName = entryRegisterEmail.Text
                            };

                            newUser.Profile.FirstName = entryRegisterFirstName.Text;
                            newUser.Profile.LastName = entryRegisterLastName.Text;
                            newUser.Profile.MobileNumberCountryCode = entryCountryCode.Text;
                            newUser.Profile.MobileNumber = entryRegisterPhone.Text;
                            newUser.Profile.EmailAddress = entryRegisterEmail.Text;
                            // The picker's CountryID is stored as the country of residence;
                            // validation has already rejected an empty or zero value.
                            newUser.Profile.CountryOfResidence = Convert.ToInt32(expickerCountry.SelectedValue);

                            // The membership number already held by the current user is carried
                            // over only when the user signed in with a membership id and this page
                            // was not opened from login.
                            if (isCalledFrom != RegistrationSource.Login && Service.LocalCache.UserLoggedInUsingMembershipId)
                            {
                                newUser.MembershipNumber = CurrentUser.MembershipNumber;
                            }

                            // The lookup's StatusCodeList picks the branch. When the response is
                            // null or has no status codes, no branch runs and the user stays on
                            // this page with the loading dialog closed.
                            var response = await Service.SELLATIAMobileClient.Session.GetMembershipByEmail(entryRegisterEmail.Text);
                            if (response != null && response.StatusCodeList != null && response.StatusCodeList.Count>0)
                            {
                                if (isCalledFrom != RegistrationSource.CompleteProfile && response.StatusCodeList.Contains("E0000250"))
                                { // E0000250 = Email address found

                                    UserDialogs.Instance.HideLoading();
                                    // DisplayAlert returns true for the OK button and false for
                                    // the forgot-password button.
                                    var displayResponse = await DisplayAlert(Phrases.Phrase_ImportantMessageHeader, string.Format(Phrases.Phrase_EmailAddressExistsOrForgotPassword, entryRegisterEmail.Text), Phrases.Phrase_OK, Phrases.Phrase_ForgotPassword);

                                    // False means the user chose forgot password, which opens the
                                    // reset page; OK returns to the login page.
                                    if (!displayResponse)
                                    {
                                        NavigateToPage(new Page_ForgotPassword());
                                    }
                                    else
                                    {
                                        App.ShowLoginPage();
                                    }
                                }
                                else if (response.StatusCodeList.Contains("E0000255") || response.StatusCodeList.Contains("E0000253") || response.StatusCodeList.Contains("E0000251"))
                                {
                                    // continue by capturing the user's MID
                                    if (isCalledFrom == RegistrationSource.CompleteProfile)
                                    {
                                        // These codes lead to membership-ID entry. The page
                                        // becomes the new root inside a fresh NavigationPage, so
                                        // the user cannot go back to this form; a completing
                                        // profile is passed as a logged user with the extra flag
                                        // set.
                                        var completeProfileNav = new NavigationPage(new Page_EnterYourMID(newUser, UserSource.LoggedUser, true))
                                        {
                                            BarTextColor = Palette._001,
                                            BarBackgroundColor = Palette._004
                                        };
                                        Application.Current.MainPage = completeProfileNav;
                                    }
                                    else
                                    {
                                        var navPage = new NavigationPage(new Page_EnterYourMID(newUser, UserSource.NewUser))
                                        {
                                            BarTextColor = Palette._001,
                                            BarBackgroundColor = Palette._004
                                        };

                                        Application.Current.MainPage = navPage;
                                    }
                                }
                                else
                                {
                                    // For any other status, the user continues only when
                                    // membership info came back with a status containing "OK". Its
                                    // company name is copied to the new user and the organisation
                                    // confirmation page is pushed; otherwise nothing further
                                    // happens.
                                    if (response.GetMembershipInfoResponse != null && response.GetMembershipInfoResponse.StatusCode.Contains("OK"))
                                    {
                                        newUser.Membership.CompanyName = response.GetMembershipInfoResponse.MembershipInfo.CompanyName;
                                        if (isCalledFrom == RegistrationSource.CompleteProfile)
                                        {
                                            NavigateToPage(new Page_ConfirmOrganisation(UserSource.LoggedUser, newUser, true));
                                        }
                                        else
                                        {
                                            NavigateToPage(new Page_ConfirmOrganisation(UserSource.NewUser, newUser));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (SELLATIAMobileException mobileErr)
                    {
                        // Only SELLATIAMobileException is caught here. Anything else goes to the outer
                        // catch, which retries the same way with a different log message.
                        await RetryCreateAccount(mobileErr, CreateAccountEnum.NextAccount, tryCount, "Next button Click: SELLATIA Mobile Exception on Page Create Account");
                    }
                }
                finally
                {
                    // Runs on every exit from the submission block, including early returns and
                    // exceptions, so the loading dialog never stays open.
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception err)
            {
                // Catches everything else from validation or submission and hands it to the same
                // retry counter.
                await RetryCreateAccount(err, CreateAccountEnum.NextAccount, tryCount, "Next button Click: Error on Page Create Account");
            }
        }

        /// <summary>
        /// In CompleteProfile mode both email fields are first set from the current user. If a
        /// profile exists, the cached profile is used, or a refreshed one when online, to fill the
        /// form. Errors are only logged, so the form stays usable and empty.
        /// </summary>
        async Task GetProfile()
        {
            if (isCalledFrom == RegistrationSource.CompleteProfile)
            {            
                entryRegisterEmail.Text = CurrentUser?.Email;
                entryConfirmRegisterEmail.Text = CurrentUser?.Email;
            }

            try
            {
                // Without a profile flag no lookup is made and the fields stay empty, apart from
                // the emails set above.
                if (Service.LocalCache.UserHasProfile)
                {
                    UserDialogs.Instance.ShowLoading();

                    var currentProfile = CurrentUser.Profile;
                    if (Service.NetworkService.IsConnected())
                    {
                        LogManager.ShowDebug("REGISTER-PREFILL-PROFILE: Get User Profile for: {0}", Service.LocalCache.Settings.IndividualID);
                        // When online, the server profile replaces the cached one on CurrentUser
                        // before filling; offline, the cached profile is used as is.
                        CurrentUser.Profile=await Service.LocalCache.GetUserProfile();
                        currentProfile = CurrentUser.Profile;
                    }

                    FillProfileData(currentProfile);
                }
            }
            catch (SELLATIAMobileException mobileErr)
            {
                var ErrorMessage = string.Empty;
                // Error code E0000200 is logged as the profile-not-found phrase; any other code
                // logs the exception's own message.
                switch (mobileErr.ErrorCode)
                {
                    case "E0000200":
                        ErrorMessage = Phrases.Phrase_ProfileNotFound;
                        break;
                    default:
                        ErrorMessage = mobileErr.Message;
                        break;
                }

                LogManager.ShowDebug(ErrorMessage);
            }
            catch (Exception err)
            {
                LogManager.ShowDebug(err.Message);
            }
            finally
            {
                // Hides the loading dialog shown above even when no profile was loaded or the load
                // failed.
                UserDialogs.Instance.HideLoading();
            }           
        }

        /// <summary>
        /// A null profile leaves every field unchanged. The emails set by GetProfile are
        /// overwritten with the profile's EmailAddress, even when that value is empty.
        /// </summary>
        void FillProfileData(UserProfile currentUserProfile)
        {
            if (currentUserProfile != null)
            {
                entryRegisterFirstName.Text = currentUserProfile.FirstName;
                entryRegisterLastName.Text = currentUserProfile.LastName;
                // The country is chosen only for a positive id and is matched by name as in
                // SetDefaultCountry; the selection handler then writes that country's calling
                // code.
                if (currentUserProfile.CountryOfResidence > 0)
                {
                    expickerCountry.SelectedIndex = expickerCountry.Items.IndexOf(Service.LocalCache.GetCountry(currentUserProfile.CountryOfResidence).CountryName);
                }
                // Applied after the country so a stored calling code replaces the one derived from
                // the country; an empty stored code leaves the derived one.
                if (!string.IsNullOrEmpty(currentUserProfile.MobileNumberCountryCode))
                {
                    entryCountryCode.Text = currentUserProfile.MobileNumberCountryCode;
                }
                entryRegisterPhone.Text = currentUserProfile.MobileNumber;

                entryRegisterEmail.Text =currentUserProfile.EmailAddress;
                entryConfirmRegisterEmail.Text = currentUserProfile.EmailAddress;
            }
        }

        /// <summary>
        /// Skip is shown only for the membership-ID source; tapping it records an analytics event
        /// and goes straight to the main home page without saving anything.
        /// </summary>
        CustomButton SkipButton()
        {
            var btnSkip = new CustomButton
            {
                WidthRequest = 120,
                HeightRequest = 36,
                BorderRadius = 18,
                BackgroundColor = Colors.ButtonDarkBackgroundColor,             
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
                Text = Phrases.Phrase_Skip+ "*",
                AutomationId = "btnRegisterSkip",
                IsVisible = isCalledFrom == RegistrationSource.MembershipId ? true : false
            };

            btnSkip.Clicked += (sender, e) =>
            {
                Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_Registration, EventNames.Click + "_" + Phrases.Phrase_Skip, "{" + btnSkip.Text + "}");
                App.ShowMainHomePage();
            };

            return btnSkip;
        }

        /// <summary>
        /// Counts failures for one submission. With tryCount 0, the first failure makes it 1, shows
        /// an alert and reruns NextButton(1); if that run fails too, the count reaches 2 and the
        /// default error handler logs errorMsg instead of retrying again.
        /// </summary>
        async Task RetryCreateAccount(Exception ex, CreateAccountEnum pageErrorEnum, int tryCount, string errorMsg)
        {
            tryCount++;
            if (tryCount == 1)
            {
                await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_SomethingWentWrongPleaseTryAgain, Phrases.Phrase_OK);
                if (pageErrorEnum == CreateAccountEnum.NextAccount)
                {
                    await NextButton(tryCount);
                }
            }
            else if (tryCount > 1)
            {
                DefaultErrorHandle(ex, errorMsg);
            }           
        }
    }
}
