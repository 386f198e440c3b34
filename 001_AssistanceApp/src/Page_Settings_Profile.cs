/*
 * Builds and runs the profile screen where a member enters first name, last name, home country,
 * phone number and email, then saves them to the server. Each time the page appears, OnAppearing
 * rebuilds the whole view tree in DrawScreen. It then starts GetProfile without awaiting it, which
 * loads the stored profile (refreshed from the server when online) and copies it into the entry
 * fields DrawScreen just created, so DrawScreen must run first. The Save button checks every
 * field, shows all errors at once, and then creates a new profile or updates the existing one,
 * depending on whether the local cache says the user already has one. The ProfileSource chosen at
 * construction sets the header text, which buttons and strips are visible, the analytics source,
 * and where the page goes after saving, skipping or failing to load.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using XLabs.Platform.Services;
using System.Collections.Generic;
using SELLATIA.MobileSDK.Model;
using SELLATIA.MobileSDK;
using AssistanceApp.Helpers;
using AssistanceApp.Services.Analytics;
using Acr.UserDialogs;

namespace AssistanceApp
{
    /// <summary>
    /// Profile editing page whose controls are held in fields so that DrawScreen, FillProfileData,
    /// the Save handler and GetProfile can all reach them; every one of those fields is replaced on
    /// each appearance.
    /// </summary>
    public class Page_Settings_Profile : Page_Base
    {
        /// <summary>
        /// Raised when the page closes after a successful save started from Checkin, and by
        /// ProfilePageNavigation for Checkin and Chat, so the page that opened this one can refresh
        /// itself.
        /// </summary>
        public event EventHandler PageChangedClicked;

        #region Properties
        /// <summary>
        /// Countries loaded from the local cache in DrawScreen; the picker's SelectedIndexChanged
        /// handler searches it by CountryID to find the Country whose calling code fills the code
        /// box.
        /// </summary>
        private List<Country> listCountry { get; set; }
        /// <summary>
        /// Profile shown in the form, set by GetProfile from the cached user; FillProfileData does
        /// nothing while it is null, which is the case for users without a profile.
        /// </summary>
        private UserProfile CurrentUserProfile { get; set; }
        /// <summary>
        /// Where the page was opened from; it drives header text, visibility of the Skip button and
        /// top strip, the analytics source, and the navigation after save, skip or load failure.
        /// </summary>
        private Enums.ProfileSource isCalledFrom { get; set; }
        #endregion
        
        #region Labels
        private Label lblProfileTop;
        private Label lblMembershipNumber;
        private Label lblCompanyName;
        private Entry entryFirstName;
        private Label lblProfileFirstNameMsg;
        private Entry entryLastName;
        private Label lblProfileLastNameMsg;
        private Entry entryEmail;
        private Label lblProfileEmailMsg;
        private BindablePicker expickerCountry;
        private Label lblExpickerCountryMsg;
        private SizeLimitedEntry entryCountryCode;
        private SizeLimitedEntry entryPhone;
        private Label lblProfilePhoneMsg;
        private Image imgCompanyLogo;
        #endregion

        /// <summary>
        /// Parameterless constructor; a plain new Page_Settings_Profile() binds here rather than to
        /// the optional-argument overload, and it always uses the Settings source.
        /// </summary>
        public Page_Settings_Profile()
              : base(Phrases.Phrase_Settings_MyProfile)
        {
            SubscribeToLanguageChange();
            isCalledFrom = Enums.ProfileSource.Settings;
        }

        /// <summary>
        /// Lets callers pass the source; when the argument is omitted through this overload the
        /// source is also Settings, so the two constructors differ only in whether a source can be
        /// supplied.
        /// </summary>
        public Page_Settings_Profile(Enums.ProfileSource callFrom = Enums.ProfileSource.Settings)
              : base(Phrases.Phrase_Settings_MyProfile)
        {
            SubscribeToLanguageChange();
            isCalledFrom = callFrom;
        }

        /// <summary>
        /// Order matters: DrawScreen creates the entries and the picker, and GetProfile writes into
        /// them afterwards. GetProfile is fire-and-forget, so the page shows before the profile
        /// arrives, and its exceptions are routed through TaskErrorHandler instead of being awaited
        /// here.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            DrawScreen();
            CheckForLocalSupported();
            TaskErrorHandler.FireAndForgetSafeAsync(GetProfile());
           
        }

        /// <summary>
        /// Sends the page view with a "Source" parameter carrying the name of the ProfileSource, so
        /// views from Login, Checkin, Chat and so on can be told apart.
        /// </summary>
        protected override void Analytics_TrackPageView()
        {
            Analytics_TrackPageView("Source", isCalledFrom.ToName());
        }

        #region construct
        /// <summary>
        /// Builds the full screen from scratch: a card with company logo or name, optional company
        /// resource links and membership number, then the form, then the Save and Skip buttons. It
        /// also assigns every control field used later, so it must run before FillProfileData,
        /// GetProfile or the Save handler touch them.
        /// </summary>
        protected override void DrawScreen()
        {
            ShowNavBar(true);
            
            lblProfileTop = new Label
            {
                Text = Phrases.Phrase_ProfileTopMessage,
                FontSize = 12,
                TextColor = Palette._009,
                FontAttributes = FontAttributes.Bold,
                FontFamily = FontNames.BookFont,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            // The header message is hidden when opened from Settings; Checkin and Chat get their
            // own wording, and every other visible source keeps the default top message.
            lblProfileTop.IsVisible = isCalledFrom != Enums.ProfileSource.Settings;
            if (isCalledFrom == Enums.ProfileSource.Checkin)
            {
                lblProfileTop.Text = Phrases.Phrase_HeaderProfileMessage;
            }
            else if (isCalledFrom == Enums.ProfileSource.Chat)
            {
                lblProfileTop.Text = Phrases.Phrase_HeaderProfileMessageChat;
            }

			// The company name label is always built but only placed on screen when the membership
			// has no logo.
			lblCompanyName = new Label
			{
				Text = CurrentUser.Membership.CompanyName,
				FontSize = 22,
                LineBreakMode = LineBreakMode.WordWrap,
                FontFamily = FontNames.BoldFont,
				HorizontalTextAlignment = TextAlignment.Center,		
			};

			lblCompanyName.HorizontalOptions = LayoutOptions.CenterAndExpand;

            StackLayout lblCompanyLayout = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // A non-empty CompanyLogo string is used directly as the image source; otherwise the
            // text label stands in for it in the same layout.
            if (!string.IsNullOrEmpty(Service.LocalCache.CurrentUser.Membership.CompanyLogo))
            {
                imgCompanyLogo = new Image
                {
                    Source = Service.LocalCache.CurrentUser.Membership.CompanyLogo,
                    WidthRequest = 130,
                    HeightRequest = 60,
                    Aspect = Aspect.AspectFit
                };

                lblCompanyLayout.Children.Add(imgCompanyLogo);
            } else
            {
                lblCompanyLayout.Children.Add(lblCompanyName);
            }

			// The list of company resources is built even when there are none, but it only gets a
			// tap handler and a place in the layout when the collection is non-null and non-empty.
			var companyResourceList = new ListView
			{
				BackgroundColor = Palette._001,
                RowHeight = 36,
                SeparatorVisibility = SeparatorVisibility.Default, 
                SeparatorColor = Palette._012,
				VerticalOptions = LayoutOptions.FillAndExpand,
				ItemTemplate = new DataTemplate(typeof(CompanyResourceCell))
			};

            // Resources come from the cached membership; with null or zero items the card shows
            // just the logo or name and the membership number.
            var companyResources = Service.LocalCache.CurrentUser.Membership.CompanyResources;
            if (companyResources != null && companyResources.Count > 0)
            {
    			// Tapping a row opens the resource's ModuleName as a link, after all spaces are
    			// removed; items that are not CustomMenu are ignored.
    			companyResourceList.ItemTapped += (sender, e) =>
                    {
                        var resource = e.Item as CustomMenu;
                        if (resource == null)
                        {
                            return;
                        }

                        // Clearing the selection removes the row highlight so that the same row
                        // can be tapped again and raise ItemTapped a second time.
                        companyResourceList.SelectedItem = null;

                        var url = "";
                        if (resource.ModuleName != null)
                        {
                            url = resource.ModuleName.Replace(" ", "");
                        }

                        Device.OpenUri(new Uri(url));
                    };

                // With four or more resources the list is capped at 110 units high and scrolls;
                // with one to three it keeps its default height.
                if (companyResources.Count > 3)
                {
                    companyResourceList.HeightRequest = 110;
                }

                companyResourceList.ItemsSource = companyResources; 
                lblCompanyLayout.Children.Add(new StackLayout
                {
                    Padding = new Thickness(10, 0, 10, 0),
                    Children = { companyResourceList }
                });
            }

            // Shows the label phrase followed by the membership number in upper case, e.g. a
            // stored number "ab123" is displayed as "AB123".
            lblMembershipNumber = new Label
            {
                Text = string.Format("{0}: {1}", Phrases.Phrase_MembershipNumber, Service.LocalCache.CurrentUser.MembershipNumber.ToUpper()),
                FontSize = 14,
                LineBreakMode = LineBreakMode.WordWrap,
                FontFamily = FontNames.MediumFont,
				HorizontalTextAlignment = TextAlignment.Center,
            };
        
            // Wraps the logo/name block so it fills the card width.
            var orgLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { lblCompanyLayout }
            };

            // Grey outer block holding a white framed card; Padding 1 on the frame leaves a
            // one-unit rim around the white content.
            StackLayout stkProfileLayout = new StackLayout
            {
                BackgroundColor = Palette._012, //Silver
                Padding = 18,
                Children ={
                   new Frame
                   {
                       HasShadow = false,
                       Padding = 1,
                       Content = new StackLayout
                       {
                           BackgroundColor = Palette._001,
                           Padding = 10,
                           Children =
                           {
                               orgLayout,
                               lblMembershipNumber,
                           }
                       }
                   },
                }
            };

            // The negative bottom margin on each field caption pulls it closer to the entry below;
            // the trailing asterisk marks the field as required, matching the Save checks.
            Label lblFirstName = new Label
            {
                Margin = new Thickness(0, 0, 0, -6),
                TextColor = Palette._020,
                FontFamily = FontNames.BookFont,
                FontSize = 12,
                Text = Phrases.Phrase_FirstName + "*"
            };

            Label lblFirstNameDesc = new Label
            {
                Margin = new Thickness(0, 0, 0, -6),
                TextColor = Palette._020,
                FontFamily = FontNames.BookFont,
                FontSize = 12,
                Text = string.Format("({0})", Phrases.Phrase_NameAsPerPassport)
            };

            StackLayout stkFirstName = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                Children =
                {
                   lblFirstName,
                   lblFirstNameDesc
                }
            };

            //First Name
            entryFirstName = new Entry
            {
                AutomationId = "entryFirstName",
                FontFamily = FontNames.BookFont,
                FontSize = 14
            };

            lblProfileFirstNameMsg = new Label
            {
                AutomationId = "lblProfileFirstNameMsg",
                TextColor = Palette._015,
                FontFamily = FontNames.BookFont,
                FontSize = 10,
            };

            Label lblLastName = new Label
            {
                Margin = new Thickness(0, 0, 0, -6),
                TextColor = Palette._020,
                FontFamily = FontNames.BookFont,
                FontSize = 12,
                Text = Phrases.Phrase_LastName + "*"
            };

            Label lblLastNameDesc = new Label
            {
                Margin = new Thickness(0, 0, 0, -6),
                TextColor = Palette._020,
                FontFamily = FontNames.BookFont,
                FontSize = 12,
                Text = string.Format("({0})", Phrases.Phrase_NameAsPerPassport)
            };

            StackLayout stkLastName = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                Children =
                {
                   lblLastName,
                   lblLastNameDesc
                }
            };

            //Last Name
            entryLastName = new Entry
            {
                AutomationId = "entryLastName",
                FontFamily = FontNames.BookFont,
                FontSize = 14
            };

            lblProfileLastNameMsg = new Label
            {
                AutomationId = "lblProfileLastNameMsg",
                TextColor = Palette._015,
                FontFamily = FontNames.BookFont,
                FontSize = 10,
            };

            Label lblEmail = new Label
            {
                Margin = new Thickness(0, 0, 0, -6),
                TextColor = Palette._020,
                FontFamily = FontNames.BookFont,
                FontSize = 12,
                Text = Phrases.Phrase_PrimaryEmail + "*"
            };

            Label lblEmailDesc = new Label
            {
                Margin = new Thickness(0, 0, 0, -6),
                TextColor = Palette._020,
                FontFamily = FontNames.BookFont,
                FontSize = 12,
                Text = string.Format("({0})", Phrases.Phrase_UseOrgEmailAddress)
            };

            StackLayout stkEmail = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                Children =
                {
                   lblEmail,
                   lblEmailDesc
                }
            };

            //Email
            entryEmail = new Entry
            {
                AutomationId = "entryEmail",
                FontFamily = FontNames.BookFont,
                FontSize = 14,
                Keyboard = Keyboard.Email
            };

            // For email logins the email box is prefilled from the saved login email and disabled,
            // so the address sent on save stays the login address unless FillProfileData later
            // overwrites the text.
            if (Service.LocalCache.UserLoggedInUsingEmail)
            {
                entryEmail.Text = Service.LocalCache.Settings.SavedLoginEmail;
                entryEmail.IsEnabled = false;
                if (Device.OS == TargetPlatform.iOS)
                {
                    entryEmail.Opacity = 0.5;
                }
                entryEmail.FontAttributes = FontAttributes.Italic;
            }

            lblProfileEmailMsg = new Label
            {
                AutomationId = "lblProfileEmailMsg",
                TextColor = Palette._015,
                FontFamily = FontNames.BookFont,
                FontSize = 10,
            };

            Label lblHomeCountry = new Label
            {
                Margin = new Thickness(0, 0, 0, -6),
                TextColor = Palette._020,
                FontFamily = FontNames.BookFont,
                FontSize = 12,
                Text = Phrases.Phrase_HomeCountry + "*"
            };

            // Loaded on every redraw; the same list feeds the picker and the lookup in its
            // SelectedIndexChanged handler.
            listCountry = Service.LocalCache.GetCountries(false);

            // Shows CountryName and exposes CountryID as SelectedValue; the Save handler reads
            // SelectedValue and treats empty or "0" as no country chosen.
            expickerCountry = new BindablePicker
            {
                Title = Phrases.Phrase_HomeCountry + "*",
                DisplayMemberPath = "CountryName",
                SelectedValuePath = "CountryID",
                HasBorder = false,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            // The picker gets the list as a sequence, while the handler below searches the
            // original List by ID.
            expickerCountry.ItemsSource = listCountry.AsEnumerable();
            // Whenever the selection changes, whether by the user or by code in FillProfileData or
            // GetProfile, the country code box is refilled with that country's calling code.
            expickerCountry.SelectedIndexChanged += (sender, e) => {
                var picker = sender as BindablePicker;
                // SelectedValue is converted to int to match CountryID, e.g. a selected value of
                // 12 finds the country whose CountryID is 12.
                var selectedCountry = listCountry.Find(c => c.CountryID == Convert.ToInt32(picker.SelectedValue));
                SetCountryCode(selectedCountry);
            };

            lblExpickerCountryMsg = new Label
            {
                AutomationId = "lblExpickerCountryMsg",
                TextColor = Palette._015,
                FontFamily = FontNames.BookFont,
                FontSize = 10,
            };

            var expDownArrow = new Image
            {
                Source = AppImages.Down_Arrow_Chooser,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 18,
                HeightRequest = 9,
                Margin = new Thickness(0, 0, 0, 4),
                VerticalOptions = LayoutOptions.End
            };    

            // Tapping anywhere on the picker row, including the arrow image, opens the picker on
            // the main thread; if it already has focus it is unfocused first so Focus opens it
            // again.
            var expTapGesture = new TapGestureRecognizer();
            expTapGesture.Tapped += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (expickerCountry.IsFocused)
                    {
                        expickerCountry.Unfocus();
                    }
                    expickerCountry.Focus();
                });
            };

            var expickerLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                   expickerCountry,
                   expDownArrow
                }
            };

            expickerLayout.GestureRecognizers.Add(expTapGesture);

		   Label lblPhoneNumber = new Label
		   {
                Margin = new Thickness(0, 0, 0, -6),
				TextColor = Palette._020,
                FontFamily = FontNames.BookFont,
				FontSize = 12,
				Text = Phrases.Phrase_PhoneNumber + "*"
		   };

            //Phone
            entryCountryCode = new SizeLimitedEntry
			{
				WidthRequest = 60,
				FontFamily = FontNames.BookFont,
				FontSize = 14,
                MaxLength = 3,
                Keyboard = Keyboard.Numeric
			};

            // Numbers over 30 characters cannot be typed; FillProfileData cuts stored numbers to
            // the same 30 to match this limit.
            entryPhone = new SizeLimitedEntry
			{
                FontFamily = FontNames.BookFont,
                Placeholder = "5556667777",
				FontSize = 14,
                MaxLength = 30,
				Keyboard = Keyboard.Telephone
			};

			lblProfilePhoneMsg = new Label
            {
                AutomationId = "lblProfilePhoneMsg",
				TextColor = Palette._015,
                FontFamily = FontNames.BookFont,
				FontSize = 10,
			};

            //Close Button
            var closeButton = new Image
            {
                Source = AppImages.Icon_Close,
                WidthRequest = 20,
                MinimumWidthRequest = 20,
                Margin = new Thickness(0, 0, 10, 6),
                GestureRecognizers = {
                   new TapGestureRecognizer {
                      Command = new Command(() => Navigation.PopModalAsync(false))
                  }
                }
            };

            // Form body in the order header, first name, last name, home country, phone (a "+"
            // label, a three-digit code box and the number), then email; each entry is followed by
            // a separator and its error label, which the Save handler fills.
            StackLayout stkLayout = new StackLayout
            {
                Padding = new Thickness(35, 15, 35, 20),
                BackgroundColor = Palette._001,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    //Header
                    new StackLayout
                    {
                        Padding = new Thickness(0, 0, 0, 10),
                        Children = { lblProfileTop }
                    },
                    //First Name
                    stkFirstName,
                    entryFirstName,
                    Separator(),
                    lblProfileFirstNameMsg,
                    //Last Name
                    stkLastName,
                    entryLastName,
                    Separator(),
                    lblProfileLastNameMsg,
                    //Home Country
                    lblHomeCountry,
                    expickerLayout,
                    Separator(),
                    lblExpickerCountryMsg,
                    lblPhoneNumber,
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label { Text = "+", FontSize = 16, FontFamily = FontNames.BookFont, HorizontalOptions = LayoutOptions.Start},
                            new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,
                                Padding = new Thickness(0, 0, 10, 0),
                                Children =
                                {
                                   entryCountryCode,
                                   Separator()
                                }
                            },
                            new StackLayout
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand, 
                                Orientation = StackOrientation.Vertical,
                                Children =
                                {
                                    entryPhone,
                                    Separator()
                                }
                            },

                        }
                    },
                    lblProfilePhoneMsg,
                    //Email
                    stkEmail,
                    entryEmail,
                    Separator(),
                    lblProfileEmailMsg,
                }
            };

            // The whole page scrolls as one column: optional top strip, company card, form card,
            // then the button row.
            ScrollView profileLayout = new ScrollView
            {
                BackgroundColor = Palette._012, //Silver
                Padding = new Thickness(0),
                Content = new StackLayout
                {
                    Spacing = 0,
                    Children =
                    {
                        new StackLayout {
                            // The thin top strip shows only when opened from Checkin or Chat, the
                            // same two sources that get their own header text.
                            IsVisible = isCalledFrom == Enums.ProfileSource.Checkin || isCalledFrom == Enums.ProfileSource.Chat,
                            BackgroundColor = Palette._001,
                            Children = { Separator(2) }
                        },
                        stkProfileLayout,
                        new Frame
                        {
                            Padding = 0,
                            Margin = new Thickness(0,0,0,20),
                            HasShadow = false,
                            CornerRadius = 0,
                            BackgroundColor = Palette._001,
                            BorderColor = Palette._022,
                            Content = stkLayout
                        },
                        new StackLayout
                        {
                            BackgroundColor = Palette._012, //Silver
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.Center, 
                            Children =
                            {
                                SubmitButton(),
                                SkipButton()
                            }
                        }
                    }
                }
            };
            // The page background is set to the same grey as the scroll view so the area around
            // the content matches.
            Content = SetFloatingButton(profileLayout, false);
            BackgroundColor = Palette._012; //Silver
        }
        #endregion

        #region DataEntry
        //Populate Data Entries With Previously Save Data
        private void FillProfileData()
        {
            //Set Phone
            if (CurrentUserProfile != null)
            {
                // Copies the stored profile into the form; runs only when CurrentUserProfile is
                // set.
                entryFirstName.Text = CurrentUserProfile.FirstName;
                entryLastName.Text = CurrentUserProfile.LastName;

                // A country value of zero or less is treated as none, leaving the picker
                // unselected.
                if (CurrentUserProfile.CountryOfResidence > 0)
                {
                    // The picker is selected by finding the country's display name in its Items; a
                    // name not in the list gives IndexOf -1, which leaves nothing selected.
                    // Changing the selection also raises SelectedIndexChanged, which writes the
                    // country's calling code into the code box.
                    expickerCountry.SelectedIndex = expickerCountry.Items.IndexOf(Service.LocalCache.GetCountry(CurrentUserProfile.CountryOfResidence).CountryName);					
                }

                // Runs after the country selection on purpose: a saved code replaces the calling
                // code that SelectedIndexChanged just wrote, while an empty saved code keeps the
                // one derived from the country.
                if (!string.IsNullOrEmpty(CurrentUserProfile.MobileNumberCountryCode))
                {
                    entryCountryCode.Text = CurrentUserProfile.MobileNumberCountryCode;
                }
              
                // Keeps the box within its 30-character MaxLength, e.g. a stored 34-character
                // number is shown as its first 30 characters.
                if (CurrentUserProfile.MobileNumber.Length > 30)
                {
                    entryPhone.Text = CurrentUserProfile.MobileNumber.Substring(0, 30);
                } else
                {
                    entryPhone.Text = CurrentUserProfile.MobileNumber;
                }

                // Overwrites the email box, including the value DrawScreen prefilled for email
                // logins, with the profile's stored address.
                entryEmail.Text = CurrentUserProfile.EmailAddress;

                // Hides any loading dialog once the form is filled; GetProfile's own loading scope
                // also ends right after this call returns.
                UserDialogs.Instance.HideLoading();
            }
        }
      
        /// <summary>
        /// Fills the code box from a country: a name that is empty or only spaces clears the box,
        /// otherwise the calling code is written as text, e.g. CallingCode 44 gives "44".
        /// </summary>
        private void SetCountryCode(Country country)
        {
			if(string.IsNullOrEmpty(country.CountryName.Trim()))
			{
                entryCountryCode.Text = "";
			}
			else
			{
                entryCountryCode.Text = country.CallingCode.ToString();
			}

        }
      
		//Submit Button
		private CustomButton SubmitButton()
		{
			// Save button; all logic is in the Clicked handler below, which validates, builds the
			// request and then creates or updates the profile.
			var butSubmit = new CustomButton
			{
                Text = Phrases.Phrase_Save,
				AutomationId = "btnSubmit",
				WidthRequest = 100,
				HeightRequest = 36,
				BorderRadius = 18,
				BackgroundColor = Palette._004,
				TextColor = Palette._001,
                FontFamily = FontNames.BookFont,
				FontSize = 16
			};

            // Flow: clear old errors, check each field and set its label, stop if any failed,
            // build a User from the form and cached session data, then call the create or update
            // service depending on UserHasProfile. The page then navigates according to
            // isCalledFrom. The finally block hides the loading dialog on every exit path,
            // including an early return or an exception.
            butSubmit.Clicked += async (sender, e) =>
            {
                // Filled only in the catch blocks, where it holds the message shown to the user.
                string errMsg = string.Empty;

                try
                {
                    // Every check runs even after one fails, so all invalid fields show their
                    // messages at the same time before the handler returns.
                    bool errorExists = false;

                    // Clears Error Labels
                    ClearErrorMessages();

                    // Convert.ToString turns a null SelectedValue into an empty string, so both
                    // "nothing picked" and an ID of "0" count as a missing country.
                    if (string.IsNullOrEmpty(Convert.ToString(expickerCountry.SelectedValue)) ||
                        Convert.ToString(expickerCountry.SelectedValue) == "0")
                    {
                        lblExpickerCountryMsg.Text = Phrases.Phrase_RequiredCountry;
                        errorExists = true;
                    }

                    // Blank names, including ones made only of spaces, are rejected.
                    if (string.IsNullOrEmpty(entryFirstName.Text) || string.IsNullOrWhiteSpace(entryFirstName.Text))
                    {
                        lblProfileFirstNameMsg.Text = Phrases.Phrase_RequiredFirstName;
                        errorExists = true;
                    }

                    if (string.IsNullOrEmpty(entryLastName.Text) || string.IsNullOrWhiteSpace(entryLastName.Text))
                    {
                        lblProfileLastNameMsg.Text = Phrases.Phrase_RequiredLastName;
                        errorExists = true;
                    }

                    // Phone checks pick one message: both boxes empty gives the combined message;
                    // one empty names the missing part (e.g. code "44" with no number gives the
                    // phone message); only when both are filled are both checked with
                    // IsPhoneNumber.
                    if (string.IsNullOrEmpty(entryPhone.Text) && string.IsNullOrEmpty(entryCountryCode.Text))
                    {
                        lblProfilePhoneMsg.Text = Phrases.Phrase_RequiredCountryCodePhone;
                        errorExists = true;
                    } else if (string.IsNullOrEmpty(entryPhone.Text) || string.IsNullOrEmpty(entryCountryCode.Text))
                    {
                        if (string.IsNullOrEmpty(entryPhone.Text))
                        {
                            lblProfilePhoneMsg.Text = Phrases.Phrase_RequiredPhone;
                            errorExists = true;
                        } else
                        {
                            lblProfilePhoneMsg.Text = Phrases.Phrase_RequiredCountryCode;
                            errorExists = true;
                        }
                    }
                    else if (!(Validation.IsPhoneNumber(entryPhone.Text) && Validation.IsPhoneNumber(entryCountryCode.Text)))
                    {
                        lblProfilePhoneMsg.Text = Phrases.Phrase_RegisterInvalidPhone;
                        errorExists = true;
                    }

                    // An empty email gets the required message; any other text must pass
                    // IsEmailAddress.
                    if (string.IsNullOrEmpty(entryEmail.Text))
                    {
                        lblProfileEmailMsg.Text = Phrases.Phrase_RequiredEmail;
                        errorExists = true;
                    }
                    else if (!Validation.IsEmailAddress(entryEmail.Text))
                    {
                        lblProfileEmailMsg.Text = Phrases.Phrase_RegisterInvalidEmail;
                        errorExists = true;
                    }

                    // Nothing is sent to the server while any field error is showing.
                    if (errorExists)
                        return;

                    // The request copies membership, device and app details from the current
                    // session, so only the Profile part comes from the form.
                    User userProfile = new User();
                    userProfile.MembershipNumber = CurrentUser.MembershipNumber;
                    userProfile.Membership = CurrentUser.Membership;
                    userProfile.DeviceId = Service.LocalCache.Settings.DeviceId;
                    userProfile.Model = Service.LocalCache.PhoneModel;
                    userProfile.OsVersion = App.XDevice.FirmwareVersion;
                    userProfile.AppVersion = Service.LocalCache.CurrentAppVersion;

                    // For email logins with a known address, the account email is sent as well as
                    // the profile email address typed in the form.
                    if (Service.LocalCache.UserLoggedInUsingEmail && !string.IsNullOrEmpty(CurrentUser.Email))
                    {
                        userProfile.Email = CurrentUser.Email;
                    }

                    //Other Entries
                    userProfile.Profile.FirstName = entryFirstName.Text;
                    userProfile.Profile.LastName = entryLastName.Text;
                    userProfile.Profile.MobileNumberCountryCode = entryCountryCode.Text;
                    userProfile.Profile.MobileNumber = entryPhone.Text;
                    userProfile.Profile.EmailAddress = entryEmail.Text;
                    userProfile.Profile.CountryOfResidence = Convert.ToInt32(expickerCountry.SelectedValue);
                    userProfile.Profile.OptInToLocationTracking = userProfile.Membership.LocationTracking; // DO NOT MODIFY

                    // Without a network connection nothing is saved and only the offline alert is
                    // shown; the form keeps its values.
                    if (Service.NetworkService.IsConnected())
                    {
                        // Each branch hides this dialog right after its service call returns, so
                        // the alerts that follow are not covered by it.
                        UserDialogs.Instance.ShowLoading(null);
                        // Website login with no profile - Create Profile
                        if (!Service.LocalCache.UserHasProfile)
                        {
                            // A user without a profile gets one created; a non-empty response
                            // string is treated as success.
                            string response = await Service.SELLATIAMobileClient.Session.CreateUserProfileForLoggedInUser(userProfile);

                            UserDialogs.Instance.HideLoading();
                            
                            if (!string.IsNullOrEmpty(response))
                            {
                                // Once a profile exists the login flow no longer needs to prompt
                                // for it.
                                Service.LocalCache.Settings.ShowProfilePromptOnLogin = false;

                                // The profile is fetched again from the server after creation, and
                                // the user object is assigned back to CurrentUser so the cache
                                // holds the new profile.
                                var user = Service.LocalCache.CurrentUser;
                                LogManager.ShowDebug("SETTINGS-PROFILE - Get User Profile after save for: {0}", Service.LocalCache.Settings.IndividualID);
                                user.Profile = await Service.LocalCache.GetUserProfile(); 
                                Service.LocalCache.CurrentUser = user;

                                // Email logins also update the login record with the saved email,
                                // individual ID and confirmation status; other logins instead save
                                // the individual ID for the membership.
                                if (Service.LocalCache.UserLoggedInUsingEmail)
                                {
                                    //Update Login with Master User
                                    try
                                    {
                                        var updateLoginResponse = await Service.SELLATIAMobileClient.Session.UpdateLogin(
                                            Service.LocalCache.Settings.SavedLoginEmail, Service.LocalCache.Settings.IndividualID, Service.LocalCache.Settings.CurrentUser.OrgConfirmationStatus);

                                        UserDialogs.Instance.HideLoading();
                                        // A response other than "OK", or an exception from
                                        // UpdateLogin, only shows an alert; the profile was
                                        // already created, so the success flow below still runs.
                                        if (updateLoginResponse != "OK")
                                            await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_UpdateLoginFail, Phrases.Phrase_OK);
                                    }
                                    catch (Exception)
                                    {
                                        await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_UpdateLoginFail, Phrases.Phrase_OK);
                                    }
                                }
                                else
                                {
                                    Service.LocalCache.Settings.SaveIndividualIdForMembership(); 
                                }
                                Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, "Profile Created", isCalledFrom.ToName());
                                await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_ProfileCreatedSuccess, Phrases.Phrase_OK);


                                // After creation: Overlay closes the modal, Checkin raises
                                // PageChangedClicked and then pops its modal, Settings stays on
                                // this page, and every other source goes to the main home page.
                                if (isCalledFrom == Enums.ProfileSource.Overlay)
                                {
                                    await CloseIfModal(false);
                                }
                                else if (isCalledFrom == Enums.ProfileSource.Checkin)
                                {
                                    if (PageChangedClicked != null)
                                    {
                                        PageChangedClicked(this, EventArgs.Empty);
                                    }
                                    await Navigation.PopModalAsync();
                                }
                                else if (isCalledFrom != Enums.ProfileSource.Settings)
                                {
                                    App.ShowMainHomePage();
                                }
                            }
                            else
                            {
                                Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, "Profile Creation Failed", isCalledFrom.ToName());
                                await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_ProfileCreatedFail, Phrases.Phrase_OK);
                            }
                        }
                        else // Update Profile
                        {
                            // A user who already has a profile gets an update; the service returns
                            // true on success.
                            bool rtnUpdatedProfile = await Service.SELLATIAMobileClient.Session.UpdateUserProfile(userProfile);
                            UserDialogs.Instance.HideLoading();

                            // On success the cached user takes the submitted profile as is,
                            // without fetching it again as the create branch does.
                            if (rtnUpdatedProfile)
                            {
                                //Update the Local Cache
                                LogManager.ShowDebug("Updated Profile: Home Country = {0}", userProfile.Profile.CountryOfResidence);
                                var user = Service.LocalCache.CurrentUser;
                                user.Profile = userProfile.Profile;
                                Service.LocalCache.CurrentUser = user;
                                LogManager.ShowDebug("Updated Profile: Local Cache Home Country = {0}", Service.LocalCache.CurrentUser.Profile.CountryOfResidence);

                                Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, "Profile Updated");
                                await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_ProfileUpdatedSuccess, Phrases.Phrase_OK);

                                // After an update, Checkin raises the event and pops its modal,
                                // Settings stays here, and every other source, Overlay included,
                                // goes to the main home page.
                                if (isCalledFrom == Enums.ProfileSource.Checkin)
                                {
                                    if (PageChangedClicked != null)
                                    {
                                        PageChangedClicked(this, EventArgs.Empty);
                                    }
                                    await Navigation.PopModalAsync();
                                }
                                else if (isCalledFrom != Enums.ProfileSource.Settings)
                                {
                                    App.ShowMainHomePage();
                                }
                            }
                            else
                            {
                                Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, "Profile Update Failed");
                                LogManager.ShowDebug("Updated Profile Failed");
                                await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_ProfileUpdatedFail, Phrases.Phrase_OK);
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    }
                }
                catch (SELLATIA.MobileSDK.SELLATIAMobileException sellatiaEx)
                {
                    // SDK errors are mapped by code: "E0000201" shows the creation failure,
                    // "E0000202" the update failure, and any other code the message
                    // GenericServerErrorMSG picks; the error is logged with that message.
                    UserDialogs.Instance.HideLoading();
                    switch (sellatiaEx.ErrorCode)
                    {
                        case "E0000201":
                            errMsg = Phrases.Phrase_ProfileCreatedFail;
                            break;
                        case "E0000202":
                            errMsg = Phrases.Phrase_ProfileUpdatedFail;
                            break;
                        default:
                            errMsg = GenericServerErrorMSG();
                            break;
                    }
                    LogManager.LogException(sellatiaEx, errMsg);
                    await DisplayAlert(Phrases.Phrase_AlertBoxHeader, errMsg, Phrases.Phrase_OK);
                }
                catch (Exception)
                {
                    // Any other exception gets the generic message and is not logged, unlike the
                    // SELLATIAMobileException branch above.
                    UserDialogs.Instance.HideLoading();
                    // The message is still chosen by whether the user already has a profile, so
                    // the wording says creation or update to match the attempted action.
                    errMsg = GenericServerErrorMSG();
                    await DisplayAlert(Phrases.Phrase_AlertBoxHeader, errMsg, Phrases.Phrase_OK);
                }
				finally
				{
					// Runs after both catch blocks and after normal completion, so the loading
					// dialog is hidden even when validation returned early.
					UserDialogs.Instance.HideLoading();
				}
            };

			return butSubmit;
		} // End Submit button

        /// <summary>
        /// Closes the page in a way that depends on where it was opened from; Settings does
        /// nothing, leaving the user on this page.
        /// </summary>
        public void ProfilePageNavigation()
        {
            // For Checkin and Chat the modal pop is started without awaiting, and
            // PageChangedClicked is raised straight after; the Save handler instead raises the
            // event first and awaits the pop.
            if (isCalledFrom == Enums.ProfileSource.Checkin)
            {
                Navigation.PopModalAsync();
                if (PageChangedClicked != null)
                {   //Triggers Map and Resources Tabs to update
                    PageChangedClicked(this, EventArgs.Empty);
                }
            }
            else if (isCalledFrom == Enums.ProfileSource.Chat)
            {
                Navigation.PopModalAsync();
                if (PageChangedClicked != null)
                {   //Triggers Map and Resources Tabs to update
                    PageChangedClicked(this, EventArgs.Empty);
                }
            }
            else if (isCalledFrom == Enums.ProfileSource.Settings)
            {
                //Back to Settings Page
            }
            else
            {
                // Any other source, such as Login or Overlay, goes to the main home page.
                App.ShowMainHomePage();
            }
        }


        /// <summary>
        /// Picks the failure message from the cache flag: with a profile the update failure text,
        /// without one the creation failure text.
        /// </summary>
        public string GenericServerErrorMSG()
        {
            //This Controls the Display of Cached Error Responses and Website Errors for Email Login.
            if (Service.LocalCache.UserHasProfile)
            {
                return Phrases.Phrase_ProfileUpdatedFail;
            }
            else
            {
                return Phrases.Phrase_ProfileCreatedFail;
            }
        }

        /// <summary>
        /// Empties every field error label before a new round of checks so that only current errors
        /// remain visible.
        /// </summary>
        private void ClearErrorMessages()
        {
			lblExpickerCountryMsg.Text = string.Empty;
			lblProfileFirstNameMsg.Text = string.Empty;
			lblProfileLastNameMsg.Text = string.Empty;
            lblProfilePhoneMsg.Text = string.Empty;
			lblProfileEmailMsg.Text = string.Empty;
        }

		//Skip Button
		private CustomButton SkipButton()
		{
			// Skip is shown only when the page was opened from Login.
			var butSkip = new CustomButton
			{
				WidthRequest = 100,
				HeightRequest = 36,
				BorderRadius = 18,
				BackgroundColor = Colors.ButtonDarkBackgroundColor,
				TextColor = Palette._001,
                FontFamily = FontNames.BookFont,
				FontSize = 16,
				Text = Phrases.Phrase_Skip,
				AutomationId = "btnSkip",
                IsVisible = isCalledFrom == Enums.ProfileSource.Login
			};

            // Records the skip in analytics, then closes the modal for Overlay or goes to the main
            // home page for any other source.
            butSkip.Clicked += async (sender, e) =>
            {
                Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, "Skipped Profile");
                if (isCalledFrom == Enums.ProfileSource.Overlay)
                {
                    await CloseIfModal(false);
                }
                else
                {
                    App.ShowMainHomePage();
                }
            };
			return butSkip;

        } // End Skip button

		/// <summary>
		/// Loads the profile into the form after DrawScreen has built it. With a profile, the
		/// cached copy is used first and replaced by a fresh server copy when online; without one,
		/// the home country is preselected from the device's current location. Any failure shows a
		/// not-found alert, is logged, and the page is closed in a way that depends on the source.
		/// </summary>
		async Task GetProfile()
		{
			try
			{
                if (Service.LocalCache.UserHasProfile)
                {
                    // The cached profile is set first so that FillProfileData still has data when
                    // offline.
                    CurrentUserProfile = CurrentUser.Profile;

                    // The loading dialog stays up for the server fetch and FillProfileData, and is
                    // disposed when the block ends.
                    using (UserDialogs.Instance.Loading(null))
                    {
                        // When online, the fetched profile is stored on the current user object
                        // and then read back into CurrentUserProfile.
                        if (Service.NetworkService.IsConnected())
                        {
                            LogManager.ShowDebug("SETTINGS-PROFILE - Get User Profile for: {0}", Service.LocalCache.Settings.IndividualID);
                            var user = CurrentUser;
                            user.Profile = await Service.LocalCache.GetUserProfile();
                            CurrentUserProfile = CurrentUser.Profile;
                        }
                        FillProfileData();
                    }
                }
                else
                {
                    // For users without a profile, a known physical country code selects that
                    // country by name in the picker; its SelectedIndexChanged handler then fills
                    // in the calling code.
                    if (!string.IsNullOrEmpty(CurrentLocation.PhysicalCountryCode))
                    {
                        expickerCountry.SelectedIndex = expickerCountry.Items.IndexOf(Service.LocalCache.GetCountry(CurrentLocation.PhysicalCountryCode).CountryName);
                    }
                }
			}
			catch (Exception ex)
			{
                // The alert is awaited before the page leaves, so the user sees it first.
                await DisplayAlert(Phrases.Phrase_AlertBoxHeader, Phrases.Phrase_ProfileNotFound, Phrases.Phrase_OK);
				LogManager.LogException(ex, "Error retrieving Profile");
                // Login has no earlier page to return to, so it stays; Settings pops the
                // navigation stack; every other source was shown modally and pops its modal.
                if (isCalledFrom == Enums.ProfileSource.Login)
                {
                    //Login Nothing to pop back to
                }
                else if (isCalledFrom == Enums.ProfileSource.Settings)
                {
                    await Navigation.PopAsync(false);
                }
                else
                {
                    await Navigation.PopModalAsync(false);
                }
			}
		}

        #endregion
}
}
