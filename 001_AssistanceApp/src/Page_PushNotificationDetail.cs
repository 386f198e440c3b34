/*
 * Shows one received push notification (subject, date and body) on a scrolling page, then tells
 * the server it was read. The constructor reads the id, body and date from the payload's query
 * parameters once. Each time the page appears it rebuilds the layout and starts the read
 * confirmation without waiting for it. The confirmation may replace the body label's text with the
 * server's reply, so it depends on DrawScreen having created lblMessage first.
 */
using System;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Model;
using Xamarin.Forms;
using SELLATIA.MobileSDK.Phrases;
using SELLATIA.MobileSDK.Model.PushNotifications;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace AssistanceApp
{
	public class Page_PushNotificationDetail : Page_Base
	{
		#region Properties
		
		public PushNotificationPayload CurrentPushNotification{ get; set; }
		private Label lblMessage;
		/// <summary>
		/// Stays 0 when the "notificationId" parameter is missing or is not a valid long.
		/// </summary>
		long notificationId;
		string body = "";
		string subject = "";
		string category = "";
		string date = "";
		string query = "";
		string pushNotificationType;
		#endregion
		public Page_PushNotificationDetail(PushNotificationPayload pushNotification):base(Phrases.Phrase_Notification)
		{
			CurrentPushNotification = pushNotification;
			ParsePayload();
		}
		/// <summary>
		/// DrawScreen runs before the confirmation starts, so lblMessage exists when ConfirmRead
		/// later writes to it. The confirmation is not awaited, so the page shows at once while the
		/// call is in flight.
		/// </summary>
		protected override void OnAppearing()
		{
			DrawScreen ();

			base.OnAppearing();

			TaskErrorHandler.FireAndForgetSafeAsync(ConfirmRead());
		}

		private void ParsePayload()
		{
			// On a failed parse TryParse writes 0 instead of throwing, so confirmation still runs
			// with id 0.
			long.TryParse(CurrentPushNotification.GetQueryParamValue("notificationId"),out notificationId);
			body = CurrentPushNotification.GetQueryParamValue("body");
			category = CurrentPushNotification.GetQueryParamValue("category");
			subject = CurrentPushNotification.alert;
			date = CurrentPushNotification.GetQueryParamValue("date");
			query = CurrentPushNotification.query;
		}

		protected override void DrawScreen()
		{
			
			lblMessage = new Label(){Text=body, 
				FontFamily = SELLATIA_Font.Gotham_Book, FontSize=14,
				LineBreakMode =LineBreakMode.WordWrap};
			lblMessage.Text = body;

			ScrollView pageScroll = new ScrollView();
			pageScroll.Content = new StackLayout {
				BackgroundColor = Palette._012,
				Padding = new Thickness(15),
				Children = {
					new StackLayout{
						Orientation= StackOrientation.Vertical,
						HorizontalOptions = LayoutOptions.Start,
						Children = {
							new Label(){ Text = CurrentPushNotification.alert,
								FontFamily = SELLATIA_Font.Gotham_Book, FontSize=18,
								LineBreakMode =LineBreakMode.WordWrap},
							new Label(){Text=date, 
								FontFamily = SELLATIA_Font.Gotham_Book, FontSize=12,
								LineBreakMode =LineBreakMode.TailTruncation, 
								HorizontalOptions = LayoutOptions.FillAndExpand }
						}
					},
					Separator(Palette._004, Palette._004, 3),
					new StackLayout {
						Orientation = StackOrientation.Vertical,
						VerticalOptions= LayoutOptions.FillAndExpand,
						Children = {
							lblMessage
						}
					},
					Separator(Palette._004, Palette._004, 3),
					new StackLayout{
						HorizontalOptions = LayoutOptions.End,
						Children = {
							new Label(){Text=Phrases.Phrase_NotificationConfirmation, 
								FontFamily = SELLATIA_Font.Gotham_Book, FontSize=12,
								LineBreakMode =LineBreakMode.WordWrap} 
						}
					}
				}
			};
				
			Content = pageScroll;
		}
		private async Task ConfirmRead()
		{
			try
			{
				// The server is asked for the body only when the payload carried none. For
				// example, an empty "body" parameter makes includeBody true.
				bool includeBody = string.IsNullOrEmpty(body);
				using(UserDialogs.Instance.Loading("")){
					var response = await Service.SELLATIAMobileClient.Session.ConfirmPushNotification(notificationId, CurrentPushNotification.query, includeBody);
					// When the body was already known and the server replies "OK", the text drawn
					// from the payload is kept.
					if(!includeBody && response == "OK")
						return;
					// An empty reply shows the not-found phrase instead of a blank message.
					if(string.IsNullOrEmpty(response))
					{
						body = Phrases.Phrase_NotificationNotFoundMessage;
					}
					else
					{
						body = response;
					}
					lblMessage.Text = body;
				}
			}
			catch(NotFoundException)
			{
				// Only logs the id; the page keeps whatever body text it already had.
				ShowDebug("Error. Everbridge NotificaitonId {0} is invalid",notificationId);
			}
			catch(Exception ex)
			{
				ShowDebug("Error confirming Everbridge notification {0}   \n {1}",notificationId, ex.ToDetailedString()); 
			}
			finally
			{
				// Dismisses the loading dialog on every path, including the early return and both
				// caught exceptions.
				UserDialogs.Instance.HideLoading();
			}
		}
	}
}
