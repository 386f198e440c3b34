/*
 * Defines three list cells whose layouts are built in code. TravelItineraryCell shows one
 * itinerary segment as an icon beside a column of labels. Each label is bound by property name to
 * the row's item. TravelItineraryHeaderCell shows the item's Key as a bold, centred caption in a
 * 26-unit strip. CompanyResourceCell binds its title the same way, but sets its icon in code each
 * time the cell receives a new item that is a CustomMenu.
 */
using System.Runtime;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;
using XLabs.Forms.Controls;

using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Model;
using SELLATIA.MobileSDK.Phrases;
using SELLATIA.MobileSDK.Model.BusinessResponse;
using SELLATIA.MobileSDK.Extensions;

namespace AssistanceApp
{
	/// <summary>
	/// The labels and image are public but can only be set here, so outside code can restyle them
	/// but cannot replace them.
	/// </summary>
	public class TravelItineraryCell : ViewCell
	{
		public Label lblSegmentHeader { get; private set;}
		public Label lblDates{ get; private set;}
		public Label lblSupplier{ get; private set;}
		public Image imageSegmentType{ get; private set;}
		public Label lblStartDate{ get; private set;}
		public Label lblEndDate{ get; private set;}
		public Label lblStartFacility{ get; private set;}
		public Label lblEndFacility{ get; private set;}
		public Label lblReservationCode { get; private set;}

		public TravelItineraryCell () 
		{
			StyleId = "none";
			// A fixed 36 by 36 icon, with a 10-unit right margin, keeps the text column starting
			// at the same x position in every row.
			imageSegmentType = new Image { HeightRequest = 36, WidthRequest = 36,
				VerticalOptions = LayoutOptions.Start, Margin = new Thickness(0,0,10,0) };
			// Bindings are resolved by name against the item at run time, so renaming a property
			// on the item class needs the same change here.
			imageSegmentType.SetBinding (Image.SourceProperty, new Binding ("SegmentTypeImageSource"));
			lblSegmentHeader = new Label{ FontFamily = SELLATIA_Font.Gotham_Book, 
				FontSize = 14, TextColor = Palette._006, LineBreakMode = LineBreakMode.WordWrap,
				 FontAttributes=FontAttributes.Bold};
			lblSegmentHeader.SetBinding (Label.TextProperty, new Binding ("DisplayTitle"));
			lblSupplier = new Label{ FontFamily = SELLATIA_Font.Gotham_Book, 
				FontSize = 14, TextColor = Palette._006, LineBreakMode = LineBreakMode.WordWrap};
			lblSupplier.SetBinding (Label.TextProperty, new Binding ("SupplierDisplay"));
			lblStartDate = new Label{ FontFamily = SELLATIA_Font.Gotham_Book, 
				FontSize = 12, TextColor = Palette._007 };
			lblStartDate.SetBinding (Label.TextProperty, new Binding ("StartDateDisplay"));
			lblStartFacility = new Label{ FontFamily = SELLATIA_Font.Gotham_Book, 
				FontSize = 14, TextColor = Palette._006, LineBreakMode = LineBreakMode.WordWrap };
			lblStartFacility.SetBinding (Label.TextProperty, new Binding ("StartFacility"));
			lblEndDate = new Label{ FontFamily = SELLATIA_Font.Gotham_Book, 
				FontSize = 12, TextColor = Palette._007 };
			lblEndDate.SetBinding (Label.TextProperty, new Binding ("EndDateDisplay"));
			lblEndFacility = new Label{ FontFamily = SELLATIA_Font.Gotham_Book, 
				FontSize = 14, TextColor = Palette._006, LineBreakMode = LineBreakMode.WordWrap };
			lblEndFacility.SetBinding (Label.TextProperty, new Binding ("EndFacility"));
			lblReservationCode = new Label {FontFamily = SELLATIA_Font.Gotham_Book, 
				FontSize = 12, TextColor = Palette._009, LineBreakMode = LineBreakMode.WordWrap ,
				FontAttributes =  FontAttributes.Italic};
			lblReservationCode.SetBinding (Label.TextProperty, new Binding("ReservationCode"));
			// Padding is 15 left, 5 top, 10 right and 5 bottom. Spacing is 0, so the icon's own
			// margin is the only gap before the text.
			var mainView = new StackLayout {
				Spacing = 0,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Start,
				Padding = new Thickness (15, 5, 10, 5),
				Children = {
					imageSegmentType,
					new StackLayout{
						Orientation = StackOrientation.Vertical,
						HorizontalOptions = LayoutOptions.StartAndExpand,
						Children = { 
							lblSegmentHeader,
							lblStartFacility,
							lblStartDate,
							lblEndFacility.Text!="" ? lblEndFacility : null,
							lblEndDate,
							lblSupplier,
							lblReservationCode
						}
					}
				}
			};
			View = mainView;
		}
		
	}
	
	/// <summary>
	/// Group header row for the itinerary list, showing the item's Key.
	/// </summary>
	public class TravelItineraryHeaderCell : ViewCell
	{
		public TravelItineraryHeaderCell()
		{
			Label topLabel;

			topLabel = new Label { FontFamily = SELLATIA_Font.Gotham_Book, 
				FontAttributes=FontAttributes.Bold,
				FontSize = 14, TextColor = Palette._006, VerticalOptions = LayoutOptions.Center };
			topLabel.SetBinding (Label.TextProperty, "Key");

			// The cell Height and the layout's HeightRequest are both 26, so the row and its
			// content use the same height.
			Height = 26;

			View = new StackLayout
			{
				HeightRequest = 26,
				BackgroundColor = Palette._012,
				Padding = 1,
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = {
					new StackLayout { 
						// CenterAndExpand centres the caption horizontally inside the full-width
						// strip.
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						VerticalOptions = LayoutOptions.Center,
						Children = { 
							topLabel
						}
					}
				}
			};
		}
	}

	/// <summary>
	/// Menu row for a company resource: a 38 by 38 icon followed by a title on one line.
	/// </summary>
	public class CompanyResourceCell : ViewCell
	{
		public Label resourceTitle{ get; private set;}
		public Image resourceImage{ get; private set;}
		public StackLayout cellLayout{ get; private set;}

		public CompanyResourceCell()
		{
			StyleId = "disclosure";
			resourceImage= new Image { HeightRequest = 38, WidthRequest = 38	};

			resourceTitle = new Label {
				VerticalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(5,0,0,0),
				LineBreakMode = LineBreakMode.TailTruncation
			};

			resourceTitle.SetBinding (Label.TextProperty, new Binding ("MenuTitle"));

			cellLayout = new StackLayout{ 
				Spacing = 0,
				Padding = new Thickness(0, 0, 10, 0),
				HorizontalOptions= LayoutOptions.FillAndExpand,
				Orientation	= StackOrientation.Horizontal, 
				Children = {
					resourceImage,
					resourceTitle
				}
			};
			
			View = cellLayout;

		}
		
		/// <summary>
		/// The icon is assigned in code rather than bound. Each time the cell gets a new item, it
		/// copies MenuIcon if the item is a CustomMenu. For null or any other type, Source is left
		/// unchanged.
		/// </summary>
		protected override void OnBindingContextChanged ()
		{
			// The base call runs first, so the bound title is refreshed along with the icon.
			base.OnBindingContextChanged ();
			
			var menu = BindingContext as CustomMenu;		
			if (menu != null)
				resourceImage.Source = menu.MenuIcon;
		}
	}
}
