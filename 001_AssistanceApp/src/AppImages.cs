/*
 * Central table of image asset names, grouped by screen. Each field holds a file name with its
 * extension and no folder path, so pages can refer to a named field instead of repeating the
 * literal. Nothing here loads or checks the files. Several fields hold the same file name but are
 * separate fields, so editing one never changes another that happens to share its string.
 */
using Xamarin.Forms;

namespace AssistanceApp
{
    public static class AppImages
    {
        /// <summary>
        /// These first fields are const, so their values are compiled into every place that uses
        /// them. Changing one means rebuilding every project that references it. In return, they
        /// can be used where a compile-time constant is required, such as case labels or attribute
        /// arguments.
        /// </summary>
        public const string ICON_CAMERA = "ic_camera.png";
        public const string ICON_SEND = "ic_send.png";
        public const string ICON_PHONE = "ic_phone.png";
        public const string ICON_UNREAD_MESSAGE = "newchatmessage.png";
        public const string ICON_TOUCHID = "touch_id_icon.png";

        public const string HAMURGER_PROFILE = "ham_profile.png";
        public const string HAMURGER_TRAVEL = "ham_itinerary.png";
        public const string HAMURGER_LOCATION = "ham_location_finder.png";
        public const string HAMURGER_ALERT = "ham_alerts.png";
        public const string HAMURGER_LANGUAGE = "ham_language.png";
        public const string HAMURGER_ASSISTANCE = "ham_call.png";
        public const string HAMURGER_TECHNICALSUPPORT = "ham_support.png";
        public const string HAMURGER_MEMBERBENIFT = "ham_benefits.png";
        public const string HAMURGER_FEEDBACK = "ham_feedback.png";
        public const string HAMURGER_LOGOUT = "ham_logout.png";
        public const string HAMURGER_SYNCAPP = "ham_sync.png";
        public const string HAMURGER_RATEAPP = "ham_rate_app.png";


        /// <summary>
        /// From here on the fields are static readonly, so they are read at run time instead of
        /// being inlined, and they cannot appear in case labels or attribute arguments. About holds
        /// a plain word with no file extension, unlike the image names around it.
        /// </summary>
        public static readonly string About = "About";
        /// <summary>
        /// This field and LOGIN_LOGO hold the same file name. Pointing one at a new logo leaves the
        /// other on the old file.
        /// </summary>
        public static readonly string ABOUT_Company_Logo = "sellatia_logo_login.png";
        public static readonly string IOS_HeaderImage = "sellatia_nav_header.png";
        public static readonly string App_Icon = "android_app_icon.png";
        public static readonly string SELLATIA_Small_LOGO = "sellatia_logo_new.png";
        public static readonly string Map_Pointer = "map_pointer.png";


        public static readonly string Icon_Close = "CancelButton.png";
        public static readonly string SortUp = "SortUp.png";
        public static readonly string SortDown = "SortDown.png";
        public static readonly string OverlayChatBubble = "ChatBubble.png";
        public static readonly string OverlayChatArrow = "ChatArrow.png";
        public static readonly string OverlayAlert = "alertOrange.png";
        public static readonly string OverlayFindmeIcon = "FindMeOverlayGraphic.png";
        public static readonly string OverlayAwarnessIcon = "SitAwarenessOverlayGraphic.png";




        /// <summary>
        /// The extension is part of the name: SPLASH ends in .jpg and SPLASH_LOAD in .gif, so a
        /// change of file format means editing the string as well.
        /// </summary>
        public static readonly string SPLASH = "Splash_screen.jpg";
        public static readonly string SPLASH_LOAD = "splash_page_loading_screen.gif";
        public static readonly string LOGIN_LOGO = "sellatia_logo_login.png";
        public static readonly string LOGIN_ICON_MEMBERSHIPID = "icon_login_key.png";
        public static readonly string LOGIN_ICON_EMAIL = "icon_login_mail.png";
        public static readonly string LOGIN_ICON_REGISTER = "icon_login_pencil.png";
        public static readonly string LOGIN_ICON_CALL = "icon_login_phone.png";
        public static readonly string LOGIN_CONTROLRISK = "cr_logo_new.png";
        public static readonly string LOGIN_MEMCARD = "new_memcard.png";
        public static readonly string PROFILE_NO_IMAGE = "no_profile_image.png";
        /// <summary>
        /// The three PRELOGIN images end in .jpeg, not .jpg, and the value has to match the asset's
        /// real extension.
        /// </summary>
        public static readonly string PRELOGIN_KNOWBEFOREGO = "Prelogin_KnowBeforeGo.jpeg";
        public static readonly string PRELOGIN_CALLASSISTANCE = "Prelogin_CallAssistance.jpeg";
        public static readonly string PRELOGIN_GETLOCALALERT = "Prelogin_GetLocalAlert.jpeg";
        public static readonly string ICON_Settings = "icon_settings.png";

        // ====> DASHBOARD
        public static readonly string DASHBOARD_TRAVEL_BG = "travel_itinerary_bg.png";
        public static readonly string ICON_Inbox = "inbox.png";

        /// <summary>
        /// ICON_RedAlert and ICON_RedAlert_2 are two distinct files, and nothing in this class
        /// decides which of them a screen shows.
        /// </summary>
        public static readonly string ICON_AlertLevel = "AlertLevel.png";
        public static readonly string ICON_NoAlert = "NoAlert.png";
        public static readonly string ICON_GreenAlert = "AlertGreenIcon.png";
        public static readonly string ICON_RedAlert = "AlertRedIcon.png";
        public static readonly string ICON_RedAlert_2 = "AlertRedIcon_2.png";
        public static readonly string ICON_OrangeAlert = "AlertOrangeIcon.png";

        public static readonly string Disclosure = "right.png";
        public static readonly string PLACEHOLDER = "Placeholder.png";

        // ====> EXPLORE 
        public static readonly string Explore_Header = "Explore_Header.jpg";
        public static readonly string ICON_Explore_placeholder = "Explore_placeholder.png";
        public static readonly string Location_Image = "Location.png";
        public static readonly string ICON_Follow = "nav_follow.png";
        public static readonly string ICON_Following = "nav_saved.png";
        public static readonly string ICON_Add = "button_add_big.png";

        // ====> COUNTRY HOME
        public static readonly string IMAGE_Country_Loading = "CountryImage_Loading.gif";

        // ====> ALL SCREENS 
        public static readonly string ICON_Hamburger = "nav_menu.png";
        public static readonly string ICON_Location_finder = "nav_update.png";
        public static readonly string ICON_Search_Menu = "nav_search.png";
        public static readonly string ICON_Back = "nav_back.png";
        public static readonly string ICON_TAB_Dashboard = "menu_search.png";
        public static readonly string ICON_TAB_CountryHome = "menu_mylocation.png";
        public static readonly string ICON_TAB_ChatHome = "menu_chat.png";
        public static readonly string ICON_TAB_Menu_Float = "menu_floating_call.png";

        // ====> ITINERARY (AND SEGMENTS)
        public static readonly string ICON_Itinerary_Bar = "itinerary_Bar.png";
        public static readonly string ICON_Super_Default = "button_super_default.png";
        public static readonly string ICON_Down_Arrow = "button_dropdown_arrow.png";
        public static readonly string ICON_Nav_Hamburger = "navbar_menu.png";
        public static readonly string ICON_Pin = "button_icon_pin.png";
        public static readonly string ICON_TAB_Search = "tab_icon_search.png";
        public static readonly string ICON_TAB_Search_Small = "tab_icon_search_small.png";
        public static readonly string ICON_TAB_CallCenter = "tab_icon_callcenter.png";
        public static readonly string ICON_TAB_Settings = "tab_icon_settings.png";
        public static readonly string ICON_SaveLocationUnchecked = "Icon_Star_Off.png";
        public static readonly string ICON_SaveLocationChecked = "Icon_Star_On.png";
        public static readonly string ICON_CheckIn = "Icon_Checkin.png";
        public static readonly string ICON_WeatherTemp = "CH_WeatherTemp.png";
        public static readonly string ICON_RightArrow = "RightArrow.png";
        /// <summary>
        /// CHEVRON_BLACK_RIGHT and DISCLOSURE_INDICATOR both name black_chevron.png, so both show
        /// the same image until one string is changed.
        /// </summary>
        public static readonly string CHEVRON_BLACK_RIGHT = "black_chevron.png";
        public static readonly string DISCLOSURE_INDICATOR = "black_chevron.png";

        /// <summary>
        /// ICON_SegmentType_Air points to icon_segment_travel.png. Hotel, Stop, Mobile and Header
        /// all hold icon_segment_hotel.png, so four segment types show one icon until their own
        /// strings are edited.
        /// </summary>
        public static readonly string ICON_SegmentType_Ground = "icon_segment_ground.png";
        public static readonly string ICON_SegmentType_Air = "icon_segment_travel.png";
        public static readonly string ICON_SegmentType_Train = "icon_segment_train.png";
        public static readonly string ICON_SegmentType_Car = "icon_segment_car.png";
        public static readonly string ICON_SegmentType_Hotel = "icon_segment_hotel.png";
        public static readonly string ICON_SegmentType_Stop = "icon_segment_hotel.png";
        public static readonly string ICON_SegmentType_Mobile = "icon_segment_hotel.png";
        public static readonly string ICON_SegmentType_Header = "icon_segment_hotel.png";


        //MAP IMAGES
        public static readonly string App_clockIcon = "clock.png";
        public static readonly string Nav_LocationArrow = "LocationArrow.png";
        public static readonly string Black_LocationArrow = "BlackLocationArrow.png";
        public static readonly string Down_Arrow_Chooser = "down_arrow.png";
        public static readonly string ICON_Question_Mark = "icon_question_mark.png";
        /// <summary>
        /// The success and error toast icons use the _512 files, while the info toast uses
        /// InfoIcon.png, which has no size suffix.
        /// </summary>
        public static readonly string ICON_Toast_Success = "icon_checked_512.png";
        public static readonly string ICON_Toast_Info = "InfoIcon.png";
        public static readonly string ICON_Toast_Error = "icon_error_512.png";

        // ====> CHAT
        public static readonly string CHAT_IOS_AgentBubble = "chat_agent.png";
        public static readonly string CHAT_IOS_UserBubble = "chat_user.png";
        public static readonly string CHAT_IOS_GuestBubble = "chat_guest.png";
        /// <summary>
        /// CHAT_AgentCorner and CHAT_Corner share the flat corner mask file, while the user and
        /// guest bubbles each have their own corner image.
        /// </summary>
        public static readonly string CHAT_AgentCorner = "chat_bubble_corner_mask_flat.png";
        public static readonly string CHAT_UserCorner = "chat_corner_user.png";
        public static readonly string CHAT_GuestCorner = "chat_corner_guest.png";
        public static readonly string CHAT_Corner = "chat_bubble_corner_mask_flat.png";
        /// <summary>
        /// This close image differs from Icon_Close, which names CancelButton.png, so the two are
        /// separate assets.
        /// </summary>
        public static readonly string Cancel_Black_Image = "close_icon.png";

    }
}
