/*
 * Runs a support chat screen where the user talks live with an agent, reviews a cached transcript,
 * or starts a new conversation after agent availability and consent checks. Server chat events
 * arrive through a ChatService subscription or from the local cache, and HandleEvents turns them
 * into rows in the bound Events collection, a typing indicator, or changes to the conversation's
 * state. Sending goes through SendMessage, which opens a live session on first use and retries
 * once in a new session when the old one is rejected. Attachments are picked or captured with the
 * media plugin, checked for size, uploaded, and then announced to the agent as a chat command. On
 * disappearing, the page copies its rows back into the conversation and the local cache, and on
 * appearing it reloads them, syncs, and may redirect to a pending survey.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AssistanceApp.Services;
using AssistanceApp.Services.Analytics;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Chat;
using SELLATIA.MobileSDK.Chat.Model;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;


namespace AssistanceApp
{
	public class Page_Chat : Page_ChatBase
	{
		/// <summary>
		/// True once a live session has been set up here or the service is already polling; it
		/// gates session setup in InitiateSessionIfRequireAsync and attachment sending, and
		/// EndCurrentConversation resets it.
		/// </summary>
		bool isConnected;

		/// <summary>
		/// Bound as the list's ItemsSource, so any Add or Clear updates the screen directly;
		/// HandleEvents makes its changes on the main thread.
		/// </summary>
		public ObservableCollection<ChatEvent> Events { get; set; }

		SELLATIA.MobileSDK.Chat.Model.Conversation currentConversation;

		/// <summary>
		/// Consent choice from the pre-chat popup, passed to SetupConversation when the first
		/// message opens a session.
		/// </summary>
		bool consentInfo;

		ListView lvMessages;

		/// <summary>
		/// Bottom bar below the list: the input row, a static label bar, or whatever
		/// ShowTextBottomView last swapped in.
		/// </summary>
		View bottomView;

		Entry entryInputText;

		public Label lblStatus;

		public Label lblErrorMessage;

		public StackLayout stackErrorMessage;

		MessageCellSelector messageCellSelector;

		ActivityIndicator messageProgress;

		Image imgSend;

		/// <summary>
		/// Set once a pending survey has been opened, so later appearances don't navigate to it
		/// again.
		/// </summary>
		public bool isSurveyProcessed;

		/// <summary>
		/// Kept in fields because the upload callbacks OnFileSent and OnFileSendingFail run later
		/// and read them.
		/// </summary>
		string fileName;

		string fileTypeForAnalytics = "Unknown";

		/// <summary>
		/// The title is the conversation's MessageTitle only when a conversation with a non-empty
		/// id is passed; a null or id-less conversation gets the generic chat title.
		/// </summary>
		public Page_Chat(SELLATIA.MobileSDK.Chat.Model.Conversation conversation = null) : base(conversation != null && !string.IsNullOrEmpty(conversation.ConversationId) ? conversation.MessageTitle : Phrases.Phrase_Chat)
		{
			currentConversation = conversation;
			Icon = AppImages.ICON_TAB_ChatHome;

			// Resuming with a live conversation counts as connected only while the service's
			// polling is running, so a stopped poll makes the next send set up a session again.
			if (ChatService.Instance.LiveChatConversation != null)
			{
				isConnected = ChatService.Instance.PollingRunning;
			}
			Events = new ObservableCollection<ChatEvent>();
			DrawScreen();
			SubscribeToLanguageChange();
			// Forces the first OnAppearing of an existing conversation to sync with the server.
			NeedDataRefresh = true;
			if (currentConversation == null)
			{
				// A new chat starts with the availability check and the consent popup; the page
				// does not wait for this task.
				PrepareForNewChat().ConfigureAwait(true);
			}
		}

		protected override void Analytics_TrackPageView()
		{
            // Resumed incomplete conversations are tracked as new conversations; otherwise the
            // page name records open or closed and the case number goes along with it.
            if (currentConversation == null || ChatService.Instance.IsIncompleteConversation)
            {
                Service.AnalyticsService.Track_App_Page(string.Format("Page_Chat_New_Conversation"));
            }
            else
            {
                Service.AnalyticsService.Track_App_Page(string.Format("Page_Chat_{0}", currentConversation.Status == ConversationStatus.Closed ? "Closed_Conversation" : "Open_Conversation"), "CaseId", currentConversation.CaseNumber);
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (currentConversation != null)
			{
				// An unfinished live conversation is taken from the service, replacing the one
				// passed in, and its rows are rebuilt from scratch so none are shown twice.
				if (ChatService.Instance.IsIncompleteConversation)
				{
					currentConversation = ChatService.Instance.LiveChatConversation;
                    if (currentConversation.ChatEvents != null)
				{
					Events.Clear();
					HandleEvents(currentConversation.ChatEvents);
				}

				}
				else
				{
					// Stored conversations show cached rows first, and the network sync only runs
					// when no live chat is active and a refresh is still due.
					LocalDataRefresh();
					CheckForPendingSurvey();
					if (!ChatService.Instance.InLiveChat && NeedDataRefresh)
					{
						RefreshData().ConfigureAwait(false);
					}
				}

				// Only open conversations listen for live events; the subscription is removed in
				// OnDisappearing. A new chat subscribes in InitiateSessionIfRequireAsync instead.
				if (currentConversation.Status != ConversationStatus.Closed)
				{
					ChatService.Instance.SubscribeForChatEvents(this, (ChatService, events) =>
						{
							HandleEvents(events, true);
						});
				}
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			ChatService.Instance.UnsubscribeForChatEvents(this);
			if (currentConversation != null)
			{
				// With no rows there is nothing to save, so the stored conversation is left as it
				// is.
				if (Events.Count > 0)
				{
					if (currentConversation.Status == ConversationStatus.Closed)
					{
						//Mark all the messages as read.
						Service.LocalCache.MarkConversationAsRead(currentConversation.ConversationId);
					}
					else
					{
						if (currentConversation.ChatEvents == null)
						{
							currentConversation.ChatEvents = new List<ChatEvent>();
						}
						else
						{
							currentConversation.ChatEvents.Clear();
						}
						// All is used for its side effect: the assignment yields true, so every
						// row is visited and marked read.
						Events.All((arg) => arg.IsRead = true);
						currentConversation.ChatEvents.AddRange(Events);
						// A conversation that never reached ChatEstablished has no id yet and is
						// not written to the cache.
						if (!string.IsNullOrEmpty(currentConversation.ConversationId))
						{
							Service.LocalCache.UpdateConversation(currentConversation);
						}
						if (ChatService.Instance.InLiveChat)
						{
							//sync the current conversation object with live converstion, so that we don't have to fetch the events from DB again.
							ChatService.Instance.LiveChatConversation.ChatEvents = currentConversation.ChatEvents;
						}
                    }
				}
			}
		}

		async Task PrepareForNewChat()
		{
			try
			{
				// False covers no network, no agents and a failed check alike; each case shows the
				// unavailable view instead of the consent popup.
				if (!await CheckAgentAvailability())
				{
					ShowChatUnavailable();
					Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Chat, "No Agents Available", Service.LocalCache.Settings.IndividualID);
					return;
				}
				// PreChatConsent receives the popup's result and either leaves the page or records
				// the consent.
				ShowPopupPage(new Popup_ChatConsent(new EventHandler(PreChatConsent)));
			}
			catch (Exception eX)
			{
				Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Chat, "Chat Unavailable Due to Error", eX.Message);
				ShowChatUnavailable();
				UserDialogs.Instance.HideLoading();
			}
		}

		void LocalDataRefresh(bool trancriptUpdated = false)
		{
			// A full rebuild happens only when the list is empty or the transcript was just
			// synced; otherwise existing rows are kept and only newer cached events are appended
			// after the last one.
			if (Events.Count == 0 || trancriptUpdated)
			{
				if (trancriptUpdated)
				{
					// Reloads the conversation with its messages from the cache so the rows
					// reflect what the sync just stored.
					currentConversation = Service.LocalCache.GetConversationWithMessages(currentConversation.ConversationId);
				}
				Events.Clear();
				if (currentConversation != null && currentConversation.ChatEvents != null)
				{
					HandleEvents(currentConversation.ChatEvents);
				}
			}
			var lastEvent = Events.LastOrDefault();
			if (lastEvent != null)
			{
				HandleEvents(Service.LocalCache.GetEventsAfter(currentConversation.ConversationId, lastEvent));
			}
		}

		/// <summary>
		/// Returns true only when the device is online and the service reports an available agent;
		/// offline or any exception gives false. The loading overlay is hidden in finally on every
		/// path.
		/// </summary>
		async Task<bool> CheckAgentAvailability()
		{
			try
			{
				if (Service.NetworkService.IsConnected())
				{
					UserDialogs.Instance.ShowLoading();
					return await Service.SELLATIAMobileChatClient.Services.CheckAgentAvailability(Service.LocalCache.Settings.IndividualID);
				}
			}
			catch (Exception ex)
			{
				Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Chat, "Chat Unavailable Due to Error", ex.Message);
				LogManager.LogException(ex, "AgentAvailability error: " + ex.ToString());
			}
			finally
			{
				UserDialogs.Instance.HideLoading();
			}
			return false;
		}

		void PreChatConsent(object sender, EventArgs e)
		{

			// Cancelling the popup closes the chat page.
			if (e is System.ComponentModel.CancelEventArgs)
			{
				Navigation.PopAsync();
				return;
			}

			if (e is ConsentArgs)
			{
				// The consent flag is only stored here; it is used when the first message sets up
				// the session.
				consentInfo = (e as ConsentArgs).ConsentAllowed;
				Page_Base.ShowDebug("Consent Allow : {0}", consentInfo);
				AddSystemMessage(Phrases.Message_ChatWelcomeMessage);
			}
			else
			{
				// Any other result from the popup also leaves the page.
				Navigation.PopAsync();
			}
		}

		/// <summary>
		/// Syncs this conversation's events from the server and rebuilds the rows only when the
		/// sync returns true. NeedDataRefresh is cleared only after the sync call returns, so an
		/// exception leaves it set and the next appearance tries again.
		/// </summary>
		async Task RefreshData()
		{
			try
			{
				if (Service.NetworkService.IsConnected())
				{
					var respo = await Service.LocalCache.SynchronizeChatConversationEvents(currentConversation.ConversationId);
					NeedDataRefresh = false;

					if (respo)
					{
						LocalDataRefresh(true);
					}
					CheckForPendingSurvey();
				}
			}
			catch (Exception ex)
			{
				LogManager.ShowDebug("{1} EXCEPTION ------- {0} ", ex.Message, GetType().Name);
			}
		}

		void ShowStatusIndicator(string message)
		{
			lblStatus.IsVisible = true;
			lblStatus.Text = message;
		}

		void HideStatusIndicator()
		{
			lblStatus.IsVisible = false;
		}

		/// <summary>
		/// Replaces the input bar with an empty label bar so nothing can be typed, and swaps the
		/// list for the error message with the tappable dial number.
		/// </summary>
		void ShowChatUnavailable()
		{
			ShowTextBottomView("");
			stackErrorMessage.IsVisible = true;
			lvMessages.IsVisible = false;
		}

		void HideErrorMessage()
		{
			stackErrorMessage.IsVisible = false;
			lvMessages.IsVisible = true;
		}

		#region Draw Screen

		/// <summary>
		/// The message area is an AbsoluteLayout stacking the error message, the list and the
		/// typing label in the same space; the bottom bar sits under it in the root StackLayout,
		/// which ShowTextBottomView later edits.
		/// </summary>
		protected override void DrawScreen()
		{

			lblErrorMessage = new Label
			{
				FontFamily = "Gotham-Book",
				FontSize = 12,
				HorizontalOptions = LayoutOptions.Center,
				LineBreakMode = LineBreakMode.WordWrap,
				TextColor = Palette._010,
				Text = Phrases.Message_ChatUnavailable
			};

			var phoneNumberLabel = new Label()
			{

				FontFamily = "Gotham-Medium",
				FontSize = 24,
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.Center,
				TextColor = Palette._005,
				IsVisible = true,
				Text = Service.LocalCache.CurrentLocation.DialNumber,
			};
			phoneNumberLabel.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => { Service.DialAssistanceCenter(); })
			});

			stackErrorMessage = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Center,
				Padding = new Thickness(15, 20, 15, 0),
				Orientation = StackOrientation.Vertical,
				IsVisible = false,
				Children =
				{
					lblErrorMessage,
					phoneNumberLabel
				}
			};
			lblStatus = new Label();
			lblStatus.FontFamily = "Gotham-BookItalic";
			lblStatus.Style = Device.Styles.SubtitleStyle;
			lblStatus.FontAttributes = FontAttributes.Italic;
			lblStatus.HorizontalOptions = LayoutOptions.FillAndExpand;
			lblStatus.HorizontalTextAlignment = TextAlignment.Center;
			lblStatus.VerticalOptions = LayoutOptions.End;
			lblStatus.IsVisible = false;
			lblStatus.BackgroundColor = Palette._012;
			lblStatus.TextColor = Palette._010;
			// Proportional bounds on all four values make the typing label span the whole overlay
			// area.
			AbsoluteLayout.SetLayoutBounds(lblStatus, new Rectangle(1, 1, 1, 1));
			AbsoluteLayout.SetLayoutFlags(lblStatus, AbsoluteLayoutFlags.All);

			#region Camera Button

			Image imgCamera = new Image()
			{
				Source = "ic_camera.png",
				WidthRequest = 35,
				HeightRequest = 35,
				VerticalOptions = LayoutOptions.Center
			};

			// The camera button only starts the attachment flow; PickFileAndSendAsync does its own
			// checks for a session and network.
			imgCamera.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => { PickFileAndSendAsync().ConfigureAwait(false); })
			});
			#endregion
			#region Send Message Button
			imgSend = new Image()
			{
				Source = "ic_send.png",
				WidthRequest = 35,
				HeightRequest = 35,
				VerticalOptions = LayoutOptions.Center
			};

			imgSend.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { Message_OnEnter_Event(); }) });
			// The send icon and the progress spinner share the same bounds, so ShowMessageProgress
			// swaps between them in one place.
			AbsoluteLayout.SetLayoutBounds(imgSend, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(imgSend, AbsoluteLayoutFlags.All);
			messageProgress = new ActivityIndicator()
			{
				WidthRequest = 30,
				HeightRequest = 30,
				IsRunning = true,
				IsVisible = false,
				Color = Palette._004,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			AbsoluteLayout.SetLayoutBounds(messageProgress, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(messageProgress, AbsoluteLayoutFlags.All);
			#endregion

			entryInputText = new Entry()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Keyboard = Keyboard.Chat,
				Placeholder = Phrases.Placeholder_ChatMessage,
				HeightRequest = Sizes.SmallRowHeight
			};
			// Pressing return and tapping the send icon share Message_OnEnter_Event, whose
			// parameters default to null for the tap command.
			entryInputText.Completed += Message_OnEnter_Event;
			entryInputText.Behaviors.Add(new EntryLengthValidatorBehavior()
			{
				MaxLength = Constants.CHAT_ENTRY_SIZE_LIMIT
			});

			// RetainElement keeps the cells that the MessageCellSelector template produced for
			// each item.
			lvMessages = new ListView(ListViewCachingStrategy.RetainElement)
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				ItemsSource = Events
			};
			messageCellSelector = new MessageCellSelector();
			lvMessages.ItemTemplate = messageCellSelector;
			lvMessages.HasUnevenRows = true;
			lvMessages.SeparatorVisibility = SeparatorVisibility.None;
			AbsoluteLayout.SetLayoutBounds(lvMessages, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(lvMessages, AbsoluteLayoutFlags.All);

			// Tapping a text message opens its first hyperlink; tapping an event opens the Uri in
			// its CustomEventMetaData, such as the tel: links that AddWaitMessage and
			// AddChatUnavailableMessage attach.
			lvMessages.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem != null)
				{
					if (e.SelectedItem is ChatMessage)
					{
						var message = e.SelectedItem as ChatMessage;
						if (SELLATIA.MobileSDK.RegexUtilities.IsContainsHyperlink(message.Text))
						{
							var links = SELLATIA.MobileSDK.RegexUtilities.GetHyperLinks(message.Text);
							try
							{
								Device.OpenUri(new Uri(links[0]));
							}
							catch (Exception ex)
							{
								LogManager.ShowDebug(ex.Message, false);
							}
							Page_Base.ShowDebug("Total URLs {0}", links.Count);
						}
					}
					else if (e.SelectedItem is ChatEvent)
					{
						var item = (e.SelectedItem as ChatEvent).GetEventDetailAsObject<CustomEventMetaData>();
						if (item != null && item.Uri != null)
						{
							Device.OpenUri(item.Uri);
						}
					}
				}
				// Clearing the selection lets the same row be tapped again; the resulting null
				// selection is ignored by the check above.
				lvMessages.SelectedItem = null;
			};
			// A closed conversation gets a read-only completed bar instead of the camera, entry
			// and send controls.
			if (currentConversation != null && currentConversation.IsClosed)
			{
				bottomView = new ContentView()
				{
					BackgroundColor = Palette._012,
					HeightRequest = 40,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Content = new Label()
					{
						VerticalOptions = LayoutOptions.Center,
						HorizontalOptions = LayoutOptions.Center,
						Text = Phrases.Message_ChatCompleted,
						FontFamily = "Gotham-Book"
					}
				};
			}
			else
			{
				bottomView = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Padding = Thicknesses.PagePadding,
					BackgroundColor = Palette._012,
					Children =
					{
						imgCamera,
						entryInputText,
						new AbsoluteLayout()
						{
							Children ={ imgSend, messageProgress }
						}
					}
				};
			}

			var rootStackLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = 0,
				Spacing = 0,
				Children =
					{
						new AbsoluteLayout()
						{
							VerticalOptions = LayoutOptions.FillAndExpand,
							Padding = 0,
							Children = {
								stackErrorMessage,
								lvMessages,
								lblStatus
							}
						},
						bottomView
					}
			};

			Content = rootStackLayout;
		}

		/// <summary>
		/// Swaps the current bottom bar for a label bar. It casts Content to the root StackLayout
		/// built in DrawScreen, so it must run after DrawScreen.
		/// </summary>
		void ShowTextBottomView(string message)
		{
			var frontView = Content as StackLayout;
			if (bottomView != null)
			{
				frontView.Children.Remove(bottomView);
			}
			bottomView = new ContentView()
			{
				BackgroundColor = Palette._012,
				HeightRequest = 40,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Content = new Label()
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					Text = message,
					FontFamily = "Gotham-Book"
				}
			};
			frontView.Children.Add(bottomView);
		}
		#endregion

		#region Message Sending
		async Task<bool> SendMessage(string message)
		{
			// Offline sends stop at the alert and return false, so the caller keeps the typed
			// text.
			if (!Service.NetworkService.IsConnected())
			{
				await DisplayAlert(null, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
				return false;
			}

			ShowMessageProgress();
			// The first message of a new or ended chat opens the live session here; if that fails
			// the spinner is removed and an unavailable row has already been added.
			if (!await InitiateSessionIfRequireAsync())
			{
				ShowMessageProgress(false);
				return false;
			}
			try
			{
				var sendResult = await Service.SELLATIAMobileChatClient.Services.SendChatMessage(message, Service.LocalCache.Settings.IndividualID);
				if (sendResult)
				{
					// Chat commands, such as the file notice from OnFileSent, reach the agent but
					// are not shown or saved locally.
					if (!message.IsChatCommand())
					{
						//Add to local messgae list, so that front end can show it.
						var chatEvent = ChatService.Instance.CreateChatMessageEvent(message, true);
						Events.Add(chatEvent);
						ScrollToEnd(true);
						ChatService.Instance.SaveSessionInfo();

						//Save in DB
						ChatService.Instance.AddChatEvent(chatEvent);
					}
				}
				ShowMessageProgress(false);
				return sendResult;
			}
            catch(InValidChatSessionException)
            {
                // A rejected chat session is ended and the same text is sent again. With
                // isConnected now false, the retry sets up a new session; the entry is cleared
                // here because this path returns false to the caller.
                EndCurrentConversation();
                await SendMessage(message);
                entryInputText.Text = string.Empty;
            }
			catch (InValidSessionException ex)
			{
				LogManager.ShowDebug(ex.Message, false);
				// Same retry through a fresh session as above, but the entry text is kept.
				EndCurrentConversation();
				await SendMessage(message);
			}
			catch (AuthenticationException ex)
			{
				LogManager.ShowDebug(ex.Message, false);
				await DisplayAlert(null, Phrases.Phrase_ChatAuthError, Phrases.Phrase_OK);
			}
			catch (SELLATIA.MobileSDK.SELLATIAMobileException ex)
			{
				LogManager.ShowDebug(ex.Message, false);
				await DisplayAlert(null, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK);
			}
			ShowMessageProgress(false);
			return false;
		}

		/// <summary>
		/// Sets up a session only when not connected and not resuming an incomplete conversation;
		/// otherwise it returns true at once. A null conversation becomes a new empty Conversation
		/// that ChatEstablished later fills in.
		/// </summary>
		async Task<bool> InitiateSessionIfRequireAsync()
		{
			if (!isConnected && !ChatService.Instance.IsIncompleteConversation)
			{
				Page_Base.ShowDebug("Reason for connecting..: isConnected {0}   ChatService.Instance.IsIncompleteConversation {1}",isConnected, ChatService.Instance.IsIncompleteConversation);
				Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Chat, "Connecting to Agent", ChatService.Instance.IsIncompleteConversation ? "New Case" : "Existing Case");
				AddSystemMessage(Phrases.Phrase_ContactingAgent);
				if (currentConversation == null)
				{
					currentConversation = new Conversation();
				}
				if (!await ChatService.Instance.SetupConversation(currentConversation, consentInfo))
				{
					HideStatusIndicator();
					AddChatUnavailableMessage(Phrases.Message_ChatUnavailable_SystemMessage);
					return false;
				}

				isConnected = true;
				// Live events from the new session are handled with liveEvent set, so they can end
				// the chat or fill in the conversation ids.
				ChatService.Instance.SubscribeForChatEvents(this, (ChatService, events) =>
				{
					HandleEvents(events, true);
				});

			}
			return true;
		}

		void ShowMessageProgress(bool showProgress = true)
		{
			messageProgress.IsVisible = showProgress;
			imgSend.IsVisible = !showProgress;
		}

		/// <summary>
		/// Empty text shows a short error toast (2000 ms) and sends nothing.
		/// </summary>
		void Message_OnEnter_Event(object sender = null, EventArgs args = null)
		{
			if (string.IsNullOrEmpty(entryInputText.Text))
			{
				UserDialogs.Instance.ShowError(Phrases.Phrase_EnterMessageToSend, 2000);
				return;
			}
			// The send runs without being awaited here; FireAndForgetSafeAsync takes its task.
			TaskErrorHandler.FireAndForgetSafeAsync(SendMessageAsync());
		}

        async Task SendMessageAsync()
        {
            // The entry is cleared only after a successful send, so failed text stays for another
            // try.
            if (await SendMessage(entryInputText.Text))
            {
                entryInputText.Text = string.Empty;
            }
        }

		async Task PickFileAndSendAsync()
		{
			DependencyService.Get<IKeyboardHelper>().HideKeyboard();
			// Attachments need a live session and a conversation that already has its server id
			// from ChatEstablished.
			if (!isConnected || currentConversation == null || currentConversation != null && string.IsNullOrEmpty(currentConversation.ConversationId))
			{
				UserDialogs.Instance.ShowError(Phrases.Phrase_ActiveConversationNotFound, 2000);
				return;
			}

			if (!Service.NetworkService.IsConnected())
			{
				await DisplayAlert(null, Phrases.Phrase_UnableToConnectToServer, Phrases.Phrase_OK);
				return;
			}

			await CrossMedia.Current.Initialize();
			MediaFile file = null;
			// The action sheet offers only what the device supports; capture options also need a
			// camera.
			var actions = new List<string>();
			if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
			{
				actions.Add(Phrases.Phrase_Take_Image);
			}

			if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakeVideoSupported)
			{
				actions.Add(Phrases.Phrase_Take_Video);
			}

			if (CrossMedia.Current.IsPickPhotoSupported)
			{
				actions.Add(Phrases.Phrase_Pick_Image);
			}

			if (CrossMedia.Current.IsPickVideoSupported)
			{
				actions.Add(Phrases.Phrase_Pick_Video);
			}

			// Cancel, or any result that matches none of the four options, falls to the final else
			// and leaves without doing anything.
			var action = await UserDialogs.Instance.ActionSheetAsync(null, Phrases.Phrase_Cancel, null, null, actions.ToArray());
			

			if (action.Equals(Phrases.Phrase_Take_Image))
			{
				if (await CheckPermission(Permission.Camera))
				{
					fileTypeForAnalytics = "Take Picture";
					file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions() { });
				}
			}
			else if (action.Equals(Phrases.Phrase_Take_Video))
			{
				if (await CheckPermission(Permission.Camera))
				{
					file = await CrossMedia.Current.TakeVideoAsync(new StoreVideoOptions() { });
					fileTypeForAnalytics = "Record Video";
				}
			}
			else if (action.Equals(Phrases.Phrase_Pick_Video))
			{
				if (await CheckPermission(Permission.Photos))
				{
					file = await CrossMedia.Current.PickVideoAsync();
					fileTypeForAnalytics = "Video";
				}
			}
			else if (action.Equals(Phrases.Phrase_Pick_Image))
			{
				if (await CheckPermission(Permission.Photos))
				{
					fileTypeForAnalytics = "Image";
					file = await CrossMedia.Current.PickPhotoAsync();
				}
			}
			else
			{
				return;
			}

			// file stays null when the user backs out of the picker or permission was refused.
			if (file == null)
				return;
			fileName = System.IO.Path.GetFileName(file.Path);
			System.IO.Stream stream = file.GetStream();
			// Bytes are divided by 1048576 to give megabytes; for example, 30,000,000 bytes gives
			// about 28.6 MB, which is over the 25 MB limit and is rejected.
			var fileSize = Convert.ToDouble(stream.Length) / Convert.ToDouble(1048576);
			Page_Base.ShowDebug("FileSize : {0} MB", fileSize);
			if (fileSize > 25)
			{
				await UserDialogs.Instance.AlertAsync(string.Format(Phrases.Message_AttachmentSizeLimit, 25), null, null);
				return;
			}

			if (await DisplayAlert(Phrases.Phrase_SendFile, string.Format(Phrases.Phrase_SelectedFile, fileName), Phrases.Phrase_Send, Phrases.Phrase_Cancel))
			{
				try
				{
					UserDialogs.Instance.ShowLoading(Phrases.Phrase_Sending);
					// Android and iOS hand the file path to the platform upload service, which
					// reports the result through the two callbacks; other platforms upload the
					// opened stream through the chat client and call OnFileSent directly.
					if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
					{
						var uploader = DependencyService.Get<IFileUploadService>();
						string accessToken = await Service.GetAccessTokenFunction();
						uploader.UploadFileToServerAsync(accessToken, Service.LocalCache.Settings.IndividualID, currentConversation.ConversationId, fileName, file.Path, OnFileSent, OnFileSendingFail);
					}
					else
					{
						await Service.SELLATIAMobileChatClient.Services.UploadFile(Service.LocalCache.Settings.IndividualID, currentConversation.ConversationId, fileName, stream);
						OnFileSent();
					}
				}
				catch (Exception ex)
				{
					LogManager.ShowDebug(ex.Message + "\n" + ex.StackTrace, false);
					LogManager.LogException(ex, "Error Sending File - " + fileTypeForAnalytics + " : " + ex.Message);
					OnFileSendingFail();
				}
				finally
				{
					file.Dispose();
				}
			}
		}

		/// <summary>
		/// Runs on the main thread because the upload service may call it from elsewhere. It shows
		/// the transfer locally and then sends the same text as a chat command, so the agent is
		/// told but no second row is added.
		/// </summary>
		private string OnFileSent()
		{
			this.ShowDebug("OnFileSent");
			Device.BeginInvokeOnMainThread(async () =>
			{
				AddSystemMessage(string.Format(Phrases.Message_FileTransferred, fileName));
				ScrollToEnd(true);
				await SendMessage((string.Format(Phrases.Message_FileTransferred, fileName)).ChatCommand());
				Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Chat, "Sent File", fileTypeForAnalytics);
				UserDialogs.Instance.HideLoading();
			});
			return "";
		}

		/// <summary>
		/// Removes the loading overlay shown before the upload and tells the user the attachment
		/// failed.
		/// </summary>
		private string OnFileSendingFail()
		{
			this.ShowDebug("OnFileSendingFail");
			Device.BeginInvokeOnMainThread(async () =>
			{
				UserDialogs.Instance.HideLoading();
				await DisplayAlert(null, Phrases.Message_ErrorAttachmentUpload, Phrases.Phrase_OK);
			});
			return "";
		}
		#endregion
        #region Chat Event Messages
        /// <summary>
        /// Adds a queue status row whose metadata carries a tel: link; tapping the row opens it
        /// through the list's ItemSelected handler.
        /// </summary>
        void AddWaitMessage(string message)
        {
            Events.Add(ChatService.Instance.CreateSystemMessageEvent(message, new CustomEventMetaData()
            {
                UriText = string.Format(Phrases.Phrase_ImmediteAssistanceMessage, "+1 555 010 0100"),
                Uri = new Uri(string.Format("tel:{0}", "+1 555 010 0100"))
            }));
        }

        /// <summary>
        /// Same as AddWaitMessage but with the assistance-number wording, used when a session can't
        /// be set up or the service reports chat unavailable.
        /// </summary>
        void AddChatUnavailableMessage(string message)
        {
            Events.Add(ChatService.Instance.CreateSystemMessageEvent(message, new CustomEventMetaData()
            {
                UriText = string.Format(Phrases.Message_ChatAssistanceNumberMessage_SystemMessage, "+1 555 010 0100"),
                Uri = new Uri(string.Format("tel:{0}", "+1 555 010 0100"))
            }));
        }
        #endregion

        #region Conversation Events Handler
        /// <summary>
        /// Creates a new system event from plain text.
        /// </summary>
        void AddSystemMessage(string messaeg)
		{
			Events.Add(ChatService.Instance.CreateSystemMessageEvent(messaeg));
		}

		/// <summary>
		/// Adds an existing event unchanged, used for server events whose DisplayMessage was just
		/// filled in.
		/// </summary>
		void AddSystemMessage(ChatEvent message)
		{
			Events.Add(message);
		}

		void ScrollToEnd(bool animation = true)
		{
			LogManager.ShowDebug("Total Events {0}: ", Events.Count);
			if (Events.Count > 0)
				lvMessages.ScrollTo(Events[Events.Count - 1], ScrollToPosition.MakeVisible, animation);
		}

        /// <summary>
        /// Processes events on the main thread because they can arrive from the service's
        /// subscription. liveEvent is true only for events arriving through the subscription;
        /// cached or replayed events only add rows and register agents, without ending the chat,
        /// changing ids or starting timers.
        /// </summary>
        void HandleEvents(List<ChatEvent> events, bool liveEvent = false)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var originalCount = Events.Count;
                // Iterates over a copy, so the list passed in can change without breaking this
                // loop.
                foreach (var ev in events.ToList())
                {
                    // Any event other than TypingStarted clears the typing indicator first, so it
                    // can't stay on after the agent replies.
                    if (ev.EventType != ChatEventType.TypingStarted)
                        HideStatusIndicator();

                    switch (ev.EventType)
                    {
                        case ChatEventType.TypingStarted:
                            ShowStatusIndicator(Phrases.Phrase_AgentTyping);
                            break;
                        case ChatEventType.TypingStopped:
                            HideStatusIndicator();
                            break;
                        case ChatEventType.CloseConversation:
                            ev.DisplayMessage = Phrases.Phrase_AgentDisconnected;
                            AddSystemMessage(ev);
                            if (liveEvent)
                            {
                                EndCurrentConversation();
                            }
                            break;
                        case ChatEventType.ChatMessage:
                            // Chat commands are skipped here too, matching SendMessage, so file
                            // notices don't show up twice.
                            if (!ev.GetEventDetailAsObject<ChatMessage>().Text.IsChatCommand())
                            {
                                Events.Add(ev);
                            }
                            break;
                        case ChatEventType.System:
                            // Only System events whose message type is not System become rows.
                            if (ev.GetEventDetailAsObject<ChatMessage>().Type != ChatMessage.MessageType.System)
                            {
                                Events.Add(ev);
                            }
                            break;
                        case ChatEventType.ChatUnavailable:
                            if (liveEvent)
                            {
                                EndCurrentConversation();
                                // If the chat never got a conversation id, the whole page switches
                                // to the unavailable view; an established conversation keeps its
                                // transcript and gets a row with the assistance number instead.
                                if (currentConversation == null || currentConversation != null && string.IsNullOrEmpty(currentConversation.ConversationId))
                                {
                                    currentConversation = null;
                                    ShowChatUnavailable();
                                }
                                else
                                {
                                    AddChatUnavailableMessage(Phrases.Message_ChatUnavailable_SystemMessage);
                                }
                            }
                            break;
                        case ChatEventType.WaitingForAgent:
                            if (liveEvent)
                            {
                                ChatService.Instance.StartAgentWaitingTimer();
                            }
                            break;
                        case ChatEventType.QueueUpdate:
                            if (liveEvent)
                            {
                                int queuePos = ev.GetEventDetailAsObject<ChatQueueUpdate>().QueuePosition;
                                // 8888 is matched exactly and shows the Phrase_Next wording; any
                                // other positive position is shown as a number, and 0 or negative
                                // adds nothing.
                                if (queuePos == 8888)
                                {
                                    AddWaitMessage(string.Format(Phrases.Phrase_WaitMessage, Phrases.Phrase_Next));
                                }
                                else if(queuePos > 0)
                                {
                                    AddWaitMessage(string.Format(Phrases.Phrase_WaitMessage, queuePos));
                                }
                            }
                            break;
                        case ChatEventType.ChatEstablished:
                            var chatEstablishedDetail = ev.GetEventDetailAsObject<ChatEstablished>();
                            if (liveEvent)
                            {
                                // The new conversation only gets its id, agent and case number
                                // here, which later enables attachments and saving to the cache.
                                currentConversation.ConversationId = chatEstablishedDetail.ConversationId;
                                currentConversation.CreatedDate = DateTime.Now;
                                currentConversation.AgentId = chatEstablishedDetail.AgentId;
                                currentConversation.CaseNumber = chatEstablishedDetail.CaseNumber;
                                ChatService.Instance.waitingForAgent = false;
                                Title = currentConversation.MessageTitle;
                                Page_Base.ShowDebug("Connected to agent {0} with conversation ID {1}", chatEstablishedDetail.AgentName, chatEstablishedDetail.ConversationId);
                            }
                            // The agent is registered with the cell selector for replayed events
                            // as well, so old transcripts show agent rows the same way.
                            messageCellSelector.AddPrimaryAgent(chatEstablishedDetail.AgentName);
                            ev.DisplayMessage = string.Format(Phrases.Message_ChatEstablished, chatEstablishedDetail.AgentName);
                            AddSystemMessage(ev);
                            break;
                        case ChatEventType.ChatTimeout:
                            ev.DisplayMessage = Phrases.Message_ChatTimeout;
                            AddSystemMessage(ev);
                            break;
                        case ChatEventType.ChatEnd:
                            var endChatDetail = ev.GetEventDetailAsObject<ChatEnd>();
                            // An empty end reason is shown as "Agent".
                            if (string.IsNullOrEmpty(endChatDetail.Reason))
                            {
                                endChatDetail.Reason = "Agent";
                            }
                            ev.DisplayMessage = string.Format(Phrases.Message_ChatEnded, endChatDetail.Reason);
                            AddSystemMessage(ev);
                            if (liveEvent)
                            {
                                EndCurrentConversation();
                            }
                            break;
                        case ChatEventType.FileTransferRequest:
                            ev.DisplayMessage = Phrases.Message_FileTransferRequest;
                            AddSystemMessage(ev);
                            break;
                        case ChatEventType.ChatTransferred:

                            var detail = ev.GetEventDetailAsObject<ChatTransferred>();
                            // The agent taking over is registered with the cell selector like the
                            // first one.
                            messageCellSelector.AddPrimaryAgent(detail.AgentName);
                            ev.DisplayMessage = string.Format(Phrases.Message_ChatTransfer, detail.AgentName);

                            AddSystemMessage(ev);

                            break;
                        case ChatEventType.FileTransferred:
                            ev.DisplayMessage = string.Format(Phrases.Message_FileTransferred, ev.GetEventDetailAsObject<FileTransfer>().FileName);
                            AddSystemMessage(ev);
                            break;
                        case ChatEventType.CustomEvent:
                            // Custom events without display text are ignored.
                            if (!string.IsNullOrEmpty(ev.DisplayMessage))
                                AddSystemMessage(ev);
                            this.ShowDebug("Chat Event: Custom Event");
                            break;
                        default:
                            break;
                    }
                }
                // Scrolls only when rows were added; live events scroll with animation and
                // replayed ones without.
                if (Events.Count > originalCount)
                {
                    ScrollToEnd(liveEvent);
                }
            });
        }

		/// <summary>
		/// Clearing isConnected makes the next send open a new session through
		/// InitiateSessionIfRequireAsync.
		/// </summary>
		void EndCurrentConversation()
		{
			ChatService.Instance.EndLiveChatConversation();
			isConnected = false;
		}
		#endregion

		#region Surveys

		public void CheckForPendingSurvey()
		{
			//if we have just open one survey through notification, we should not TAG this conversation as process complete, as it may create empty conversation screen when page is re-appear/activate by OS from background.
			if (!string.IsNullOrEmpty(Service.LocalCache.Settings.ProcessConversationId))
			{
				// A survey opened from a notification for another conversation sends the user back
				// to the root page instead of this one.
				if (currentConversation == null || string.IsNullOrEmpty(currentConversation.ConversationId) || !currentConversation.ConversationId.Equals(Service.LocalCache.Settings.ProcessConversationId))
				{
					// this causes zero back page scenario.
					PopToRoot();
					return;
				}
			}

			// The notification marker is cleared only after the check above passes, so a mismatch
			// keeps it set.
			Service.LocalCache.Settings.ProcessConversationId = string.Empty;
			if (!isSurveyProcessed)
			{
				// Looks up a survey for this conversation at most once per page instance.
				var pendingSurvey = Service.LocalCache.GetPendingSurvey(currentConversation.ConversationId);
				if (pendingSurvey != null)
				{
					isSurveyProcessed = true;
					NavigateToPage(new Page_Survey(currentConversation, pendingSurvey.SurveyId));
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns true when the permission is already granted. Android asks the user whenever it
		/// is not granted; iOS asks only while the status is Unknown, and for any other status
		/// shows the matching photos or camera alert and returns false.
		/// </summary>
		async Task<bool> CheckPermission(Permission permission)
		{
			var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
			if (permissionStatus != PermissionStatus.Granted)
			{
				if (Device.RuntimePlatform == Device.Android)
				{
					var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
					// A result without an entry for the requested permission counts as refused on
					// Android.
					if (results.ContainsKey(permission))
					{
						permissionStatus = results[permission];
						if (permissionStatus != PermissionStatus.Granted)
							return false;
					}
					else
					{
						return false;
					}

				}
				else if (Device.RuntimePlatform == Device.iOS)
				{
					/*
					* PermissionStatus.Granted - This status is set when user authorized the permission.
					* PermissionStatus.Restricted - When the user granted restricted permission.
					* PermissionStatus.Denied - This status is set when user denied the permission. Even after that if you call RequestPermissionAsync(Permission.Location), the dialog doesn't appear. Because this is the behavior of iOS. If user denied permission once, thenure will never give any permission.
					* PermissionStatus.Unknown - This is the default status returned when the plugin is initialized.*/
					if (permissionStatus == PermissionStatus.Unknown)
					{
						var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
						if (results.ContainsKey(permission))
						{
							permissionStatus = results[permission];
							if (permissionStatus != PermissionStatus.Granted)
								return false;
						}
					}
					else
					{
						if (permission == Permission.Photos)
						{
							await ShowAlert_NoPhotosLibraryPermission();
						}
						else if (permission == Permission.Camera)
						{
							await ShowAlert_NoCameraPermission();
						}
						return false;
					}
				}
			}
			return true;
		}
	}
}
