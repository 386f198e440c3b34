/*
 * Builds and runs a chat home tab. Its header card shows the ongoing conversation's latest
 * message, and below it a pull-to-refresh list shows closed conversations read from the local
 * cache. Each time the page appears, it tries once to open a pending conversation, subscribes to
 * chat service events, redraws from the cache at once and starts a background sync. Every redraw
 * filters the closed conversations and lets CheckForOnGoingConversation choose what the header
 * shows: the service's live chat, or else the first waiting, pending or quick-chat conversation,
 * whose polling may be resumed from a saved session. Chat events reach the page only between
 * OnAppearing and OnDisappearing.
 */
using System;

using Xamarin.Forms;
using System.Threading.Tasks;
using System.Linq;
using SELLATIA.MobileSDK.Chat.Model;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace AssistanceApp
{
	public class Page_ChatHome : Page_ChatBase
	{
		#region constructor

		public Page_ChatHome () : base(Phrases.Phrase_Chat)
		{
			// Must exist before DrawScreen runs, because DrawScreen binds it as the list's
			// ItemsSource.
			closedConversations = new ObservableCollection<Conversation> ();

			// RefreshData clears this flag only when a sync attempt finishes while the network is
			// connected.
			NeedDataRefresh = true;

			DrawScreen ();
            SubscribeToLanguageChange();
		}
		#endregion
		#region lifecycle functions

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			// Reset so every appearance can open a pending conversation once.
			// CheckForPendingConversation sets it true when it navigates, and RefreshData calls it
			// again after syncing, so a conversation that only arrives with the sync can still be
			// opened.
			pendingConversationProcessed = false;

			CheckForPendingConversation ();

			// Each event batch is handled by rebuilding from the cache, and HandleEvents moves
			// that work onto the main thread.
			ChatService.Instance.SubscribeForChatEvents (this, (ChatService chatService, List<ChatEvent> events) => {
				HandleEvents (events);
			});

			// Shows the cached conversations straight away, before the network sync below
			// finishes.
			RefreshConversationListView ();

			// Not awaited, so OnAppearing returns while the sync runs. RefreshData catches its own
			// exceptions and always redraws in its finally block.
			RefreshData (true).ConfigureAwait (false);
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();

			// Pairs with the subscription in OnAppearing, so a hidden page is not redrawn by chat
			// events.
			ChatService.Instance.UnsubscribeForChatEvents (this);
		}
		#endregion

		#region drawscreen

		protected override void DrawScreen ()
		{
            Icon = (FileImageSource)AppImages.ICON_TAB_ChatHome;
			lblHeaderBoxTitle = new Label () {
				FontFamily = "Gotham-Book",
				FontSize = 14,
				Text = Phrases.Phrase_CurrentConversation,
				TextColor = Palette.OffBlack,
			};
			lblHeaderBoxLine1 = new Label () {
				FontAttributes = FontAttributes.Bold,
				Text = Phrases.Phrase_NeedToChat,
				TextColor = Palette.Black,
				FontFamily = "Gotham-Bold",
				FontSize = 13
			};
			lblHeaderBoxLine2 = new Label () {
				FontAttributes = FontAttributes.Italic,
				Text = Phrases.Phrase_StartANewSession,
				TextColor = Palette.DarkGrey,
				FontFamily = "Gotham-BookItalic",
				FontSize = 11
			};

			var tapStackLayout = new StackLayout () {
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = {
                        lblHeaderBoxTitle,
                        Separator(),
					lblHeaderBoxLine1,
					lblHeaderBoxLine2
				},
				GestureRecognizers = {
                        new TapGestureRecognizer()
                        {
                            // currConversation is set only when no live chat exists. Otherwise
                            // this opens the live chat conversation, which is null when neither
                            // exists.
                            Command = new Command(() => { 
                                NavigateToPage(new Page_Chat (currConversation != null ? currConversation : ChatService.Instance.LiveChatConversation));
                            })
                        }                        
				}
			};

			var insideHeaderStackLayout = new StackLayout () {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Padding = new Thickness (10, 0, 14, 6),
				BackgroundColor = Palette.White,
				Orientation = StackOrientation.Horizontal,
				Children = {
					tapStackLayout,
					new Image () { Margin = new Thickness(0,6,0,0), VerticalOptions = LayoutOptions.Center, Source = AppImages.CHEVRON_BLACK_RIGHT, HeightRequest = 10 }
				}
			};

			var frmCurrentConversation = new ExtendedFrame () { 
				Padding = new Thickness (0, 10, 0, 4),
				Radius = 3,
                ShadowColor = Palette.Gray,
                Content = insideHeaderStackLayout
			};

			var topStackLayout = new StackLayout () {
				BackgroundColor = Palette.Grey,
				Padding = new Thickness(10),
                Children = {
					frmCurrentConversation
				}
			};

			var lblTermsOfUse = new Label () {
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				Text = Phrases.Phrase_TermsInformedConsent,
				FontSize = 12,
				TextColor = Palette.NearBlack,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				FontAttributes = FontAttributes.Bold,
				HeightRequest = 45,
				BackgroundColor = Palette.Grey,
				Margin = new Thickness(0, 0, 0, 14),
				GestureRecognizers = {
					new TapGestureRecognizer(){
						// The terms page is wrapped in its own NavigationPage so that it has a bar
						// to hold the Done item, which pops the modal.
						Command = new Command(() => {
							LogManager.ShowDebug("Open terms and Conditions");
							var termsConditionsNavigationPage = new NavigationPage (new Page_Settings_Terms ()) {
								BarTextColor = Palette.White,
								BarBackgroundColor = Palette.NavigationBarBlack
							};
							termsConditionsNavigationPage.ToolbarItems.Add (new ToolbarItem () {Text = Phrases.Phrase_Done, Command = new Command (() => {
									Navigation.PopModalAsync ();
								})});
							Service.AnalyticsService.Track_App_Event (Services.Analytics.EventCategory.CATEGORY_Chat,"Terms of Consent Clicked");
							Navigation.PushModalAsync(termsConditionsNavigationPage);
						})
					}
				}
			};

			lblConversationsHeader = new Label () {
				Text = Phrases.Phrase_MyConversations,
				FontFamily = "Gotham-Book",
				FontSize = 14,
				HorizontalOptions = LayoutOptions.StartAndExpand,
			};

			lblErrorMessage = new Label () {
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start,
				Text = Phrases.Phrase_ErrorRetrievingConversations,
				TextColor = Palette.DarkGrey,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				FontSize = 10,
				IsVisible = false,
				Margin = new Thickness(0, 20, 0, 0),
				LineBreakMode = LineBreakMode.WordWrap
			};

			lblEmptyMessage = new Label () {
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				Text = Phrases.Message_no_conversation,
				FontSize = 12,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				IsVisible = false,
				Margin = new Thickness(0, 20, 0, 0)
			};

			// aiLoading is created at field initialisation, so it already exists here. It starts
			// visible and spinning until the first RefreshData finishes.
			aiLoading.Color = Palette.Orange;
			aiLoading.IsVisible = true;
			aiLoading.IsRunning = true;
			aiLoading.WidthRequest = 20;
			aiLoading.HeightRequest = 20;

			var textStackLayout = new StackLayout () {
				Padding = Thicknesses.ChatPagePadding,
				Children = { 
					new StackLayout(){
						Orientation = StackOrientation.Horizontal,
						Children = {
							lblConversationsHeader,
							aiLoading
						}
					},
					lblErrorMessage,
					lblEmptyMessage
				}
			};

			lvConversation = new ListView ();
			lvConversation.Header = new StackLayout () {
				Children = {
					textStackLayout,
					Separator()
				}
			};
			lvConversation.VerticalOptions = LayoutOptions.FillAndExpand;
			// Temporary binding; RefreshConversationListView replaces both the collection and this
			// ItemsSource on every redraw.
			lvConversation.ItemsSource = closedConversations;
			lvConversation.IsPullToRefreshEnabled = true;
			lvConversation.ItemTemplate = new DataTemplate (typeof(ConversationViewCell));
			// Pull-to-refresh passes false, so only the list's own refresh spinner shows and the
			// small header indicator stays hidden.
			lvConversation.Refreshing += async (object sender, EventArgs e) => {
				await RefreshData (false);
			};
			lvConversation.HasUnevenRows = true;
			lvConversation.SeparatorColor = Palette.Grey;
			// Opens the tapped conversation and clears its IsNew mark. Resetting SelectedItem lets
			// the same row be tapped again.
			lvConversation.ItemTapped += (object sender, ItemTappedEventArgs e) => {
				NavigateToPage(new Page_Chat(e.Item as Conversation));
				((e.Item as Conversation)).IsNew = false;
				lvConversation.SelectedItem = null;
			};
			var listViewStackLayout = new StackLayout () {
				BackgroundColor = Palette.Grey,
				Padding = new Thickness(10),
				Children = {
					new ExtendedFrame(){
                            Padding = new Thickness(0, 0, 0, 4),
						Radius = 3,
                            ShadowColor = Palette.Gray,
						Content = lvConversation
					}
				}
			};

			var mainStackLayout = new StackLayout () {
				Padding = new Thickness(0),
				BackgroundColor = Palette.Grey,
				Children = { 
					topStackLayout,
					listViewStackLayout,
					lblTermsOfUse
				}
			};

			Content = SetFloatingButton(mainStackLayout);


		}
		#endregion

		/// <summary>
		/// Does the network work only when connected. When offline it skips the sync, but the
		/// finally block still redraws from the cache and stops the pull spinner. The sync argument
		/// is true only when the cache holds no conversations at all.
		/// </summary>
		async System.Threading.Tasks.Task RefreshData(bool showSmallIndicator = true)
		{
			try
			{
				
				if (Service.NetworkService.IsConnected ()) {
					
					aiLoading.IsVisible = showSmallIndicator;
					aiLoading.IsRunning = showSmallIndicator;

					// A false result from the sync shows the error label. A later successful sync
					// hides it again.
					if (!await Service.LocalCache.SynchronizeConversations (Service.LocalCache.GetTotalConversationCount () == 0)) {
						lvConversation.IsRefreshing = false;
						lblErrorMessage.IsVisible = true;
					} else {
						lblErrorMessage.IsVisible = false;
					}

					aiLoading.IsVisible = false;
					aiLoading.IsRunning = false;

					NeedDataRefresh = false;

					// After a sync, the pending conversation id may now match a cached
					// conversation, so navigation is retried.
					CheckForPendingConversation ();
				}
			}
			catch(Exception e)
			{
				// Any failure shows the same error label as a failed sync. The list is still
				// redrawn from whatever the cache already holds.
				LogManager.LogException(e, "Error CHAT Refresh Data " + e.Message);
				LogManager.ShowDebug (e.ToString());
				lblErrorMessage.IsVisible = true;
			}
			finally
			{
				RefreshConversationListView();
				lvConversation.IsRefreshing = false;
			}
		}

		void RefreshConversationListView()
		{
			// The old collection is emptied and then replaced by a new filtered one, so
			// ItemsSource has to be reassigned below for the list to show it.
			closedConversations.Clear();

			List<Conversation> allConversations = Service.LocalCache.GetConversations ();
			
			closedConversations = new ObservableCollection<Conversation>(allConversations.Where(arg => arg.Status == ConversationStatus.Closed));

			lvConversation.ItemsSource = closedConversations;

			// The empty message depends only on closed conversations. It can show while an open
			// conversation fills the header.
			lblEmptyMessage.IsVisible = closedConversations.Count == 0;

			CheckForOnGoingConversation (allConversations);

			lvConversation.IsRefreshing = false;

		}

		/// <summary>
		/// Chooses the header content. Example: a live chat exists, is not marked incomplete, and
		/// the cache now lists it as Closed. The live chat is ended, currConversation is cleared
		/// and the header falls back to the "need to chat" prompt.
		/// </summary>
		void CheckForOnGoingConversation (List<Conversation> allConversations)
		{
			if (ChatService.Instance.LiveChatConversation != null) {
				Conversation testForClosedConversation;
				// When the service marks the live conversation incomplete, the cache check is
				// skipped and its last message is shown as it is.
				if (!ChatService.Instance.IsIncompleteConversation) {
					testForClosedConversation = Service.LocalCache.GetConversation (ChatService.Instance.LiveChatConversation.ConversationId);

					if (testForClosedConversation != null && testForClosedConversation.Status == ConversationStatus.Closed) {
						ChatService.Instance.EndLiveChatConversation ();
						currConversation = null;
						DisplayLastMessage (null);
						return;
					}
				}
				var lastLiveChatEvent = ChatService.Instance.LiveChatConversation.LastMessageAsEvent;
				if (lastLiveChatEvent != null) {
					DisplayLastMessage (lastLiveChatEvent);
				} else {
					// A conversation with no messages yet gets an event built from its
					// MessageTitle, so the header still shows text.
					DisplayLastMessage (ChatService.Instance.CreateChatMessageEvent (ChatService.Instance.LiveChatConversation.MessageTitle, true));
				}
			} else {
				// Takes the first open conversation in the cache's order. Only one conversation is
				// ever shown in the header.
				currConversation = allConversations.FirstOrDefault (arg => arg.Status == ConversationStatus.WaitingForResponse || arg.Status == ConversationStatus.Pending || arg.Status == ConversationStatus.QuickChat);
				if (currConversation != null) {
					ChatEvent lastChatMessage = currConversation.LastMessageAsEvent;
					if (lastChatMessage == null) {
						DisplayLastMessage (ChatService.Instance.CreateChatMessageEvent (currConversation.MessageTitle, true));
					} else {
						DisplayLastMessage (lastChatMessage);
					}

					if (!ChatService.Instance.InLiveChat) {
						ShowDebug ("Try to continue conversation...");

						SessionInfo lastSessionInfo = Service.LocalCache.Settings.ChatSessionInfo;

						if (lastSessionInfo != null) {
							ShowDebug ("Session information found checking age of session...");
							// Resumes only when the saved session was updated less than 60 minutes
							// ago and belongs to this conversation. A session 45 minutes old with
							// a matching id starts polling. One 75 minutes old, or for another
							// conversation, is cleared instead.
							if (DateTime.UtcNow.Subtract (lastSessionInfo.LastUpdatedTime).TotalMinutes < 60 && currConversation.ConversationId.Equals (lastSessionInfo.ConversationId)) {
								ShowDebug ("Start polling loop...");
								Service.SELLATIAMobileChatClient.SetCurrentSessionInfo (lastSessionInfo);
								ChatService.Instance.StartPollingForConversation (currConversation);
							} else {
								ChatService.Instance.ClearSessionInfo ();
							}
						} else {
							ShowDebug ("No session information found..");
						}
					} 
				} else {
					DisplayLastMessage (null);
				}
			}
		}

		/// <summary>
		/// The event contents are ignored. Each batch triggers a full rebuild from the cache on the
		/// main thread, because it changes UI elements.
		/// </summary>
		void HandleEvents (List<ChatEvent> events)
		{
			Device.BeginInvokeOnMainThread(() => {
				RefreshConversationListView();
			});
		}

		/// <summary>
		/// A read message is shown in the regular font and an unread one in bold. Text longer than
		/// 50 characters is cut: a 60-character message shows its first 50 characters plus "...". A
		/// null event restores the default prompt and hides the header title.
		/// </summary>
		void DisplayLastMessage (ChatEvent messageEvent)
		{
			if (messageEvent != null) {
				if (messageEvent.IsRead) {
					lblHeaderBoxLine1.FontFamily = "Gotham-Book";
					lblHeaderBoxLine1.FontAttributes = FontAttributes.None;
				} else {
					lblHeaderBoxLine1.FontAttributes = FontAttributes.Bold;
					lblHeaderBoxLine1.FontFamily = "Gotham-Bold";
				}
				lblHeaderBoxTitle.IsVisible = true;
				ChatMessage message = messageEvent.GetEventDetailAsObject<ChatMessage> ();
				lblHeaderBoxLine1.Text = message.Text.Length > 50 ? (message.Text.Substring (0, 50) + "...") : message.Text;
				lblHeaderBoxLine2.Text = messageEvent.Timestamp.ToLocalTime ().ToString (Constants.CHAT_CONVERSATION_TIME_FORMAT);
			} else {
				lblHeaderBoxTitle.IsVisible = false;
				lblHeaderBoxLine1.FontAttributes = FontAttributes.Bold;
				lblHeaderBoxLine1.FontFamily = "Gotham-Bold";
				lblHeaderBoxLine1.Text = Phrases.Phrase_NeedToChat;
				lblHeaderBoxLine2.Text = Phrases.Phrase_StartANewSession;
			}
		}

        /// <summary>
        /// Runs only while the flag is false. When the id in settings has no cached conversation,
        /// the flag stays false, so the next call can try again after a sync.
        /// </summary>
        public void CheckForPendingConversation()
        {
            if (pendingConversationProcessed)
            {
                return;
            }

            if (!String.IsNullOrEmpty(Service.LocalCache.Settings.ProcessConversationId))
            {
                ShowDebug("Pending conversation navigation found");
                var pendingConversation = Service.LocalCache.GetConversationWithMessages(Service.LocalCache.Settings.ProcessConversationId);
                if (pendingConversation != null)
                {
                    pendingConversationProcessed = true;
                    NavigateToPage(new Page_Chat(pendingConversation));
                }
                else
                {
                    ShowDebug("{0} : Conversation not found for pending survey...", this.GetType().FullName);
                }
            }
        }

        #region Fields

        /// <summary>
        /// Created when the field is initialised, because DrawScreen, called from the constructor,
        /// configures it before any other setup.
        /// </summary>
        private ActivityIndicator aiLoading = new ActivityIndicator();

		ListView lvConversation;

		Label lblHeaderBoxTitle;
		Label lblHeaderBoxLine1;
		Label lblHeaderBoxLine2;
		Label lblEmptyMessage;
		Label lblErrorMessage;
		Label lblConversationsHeader;

		/// <summary>
		/// Holds only Closed conversations, and is replaced by a new instance on every redraw.
		/// </summary>
		ObservableCollection<Conversation> closedConversations;

		/// <summary>
		/// Read by the header tap. Set from the cache only when there is no live chat, and cleared
		/// when the live chat turns out to be closed.
		/// </summary>
		Conversation currConversation;

		/// <summary>
		/// Reset in OnAppearing and set by CheckForPendingConversation after it navigates, so a
		/// pending conversation opens at most once per appearance.
		/// </summary>
		public bool pendingConversationProcessed;

		#endregion
	}
}
