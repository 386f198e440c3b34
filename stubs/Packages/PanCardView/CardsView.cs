// Stands in for the PanCardView package (only the members the app calls). CardsView is a plain
// AbsoluteLayout that shows the view made from ItemTemplate for the item at SelectedIndex (no pan
// gestures or animations); children added by the app (indicators) stay above it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace PanCardView
{
	public class CardsView : AbsoluteLayout
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource",
			typeof(IEnumerable), typeof(CardsView), propertyChanged: (b, o, n) => ((CardsView)b).OnItemsChanged());

		public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CardsView), -1,
			BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CardsView)b).ShowSelected());

		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CardsView),
			null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CardsView)b).OnSelectedItemChanged(n));

		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView),
			propertyChanged: (b, o, n) => ((CardsView)b).ShowSelected(true));

		View currentView;

		public int SelectedIndex
		{
			get => (int)GetValue(SelectedIndexProperty);
			set => SetValue(SelectedIndexProperty, value);
		}

		public object SelectedItem
		{
			get => GetValue(SelectedItemProperty);
			set => SetValue(SelectedItemProperty, value);
		}

		public DataTemplate ItemTemplate
		{
			get => (DataTemplate)GetValue(ItemTemplateProperty);
			set => SetValue(ItemTemplateProperty, value);
		}

		/// <summary>Swipe settings: kept as values only (no pan gestures here).</summary>
		public bool IsCyclical { get; set; }
		public bool IsPanInteractionEnabled { get; set; } = true;
		public double SwipeThresholdDistance { get; set; }
		public double VerticalSwipeThresholdDistance { get; set; }

		public int ItemsCount => Items.Count;

		IList<object> Items => (GetValue(ItemsSourceProperty) as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();

		void OnItemsChanged()
		{
			var count = ItemsCount;
			if (SelectedIndex < 0 || SelectedIndex >= count)
				SelectedIndex = count > 0 ? 0 : -1;
			ShowSelected(true);
		}

		/// <summary>Selects the item's index; null or an unknown item selects nothing (-1).</summary>
		void OnSelectedItemChanged(object item)
		{
			var items = Items;
			var index = SelectedIndex;
			if (index < 0 || index >= items.Count || !Equals(items[index], item))
				SelectedIndex = items.IndexOf(item);
		}

		/// <summary>Puts the card for the selected item (if any) under the other children.</summary>
		void ShowSelected(bool rebuild = false)
		{
			var items = Items;
			var index = SelectedIndex;
			var item = index >= 0 && index < items.Count ? items[index] : null;
			SelectedItem = item;
			if (!rebuild && currentView != null && currentView.BindingContext == item)
				return;
			if (currentView != null)
				Children.Remove(currentView);
			currentView = null;
			if (item == null || ItemTemplate == null)
				return;
			var content = ItemTemplate.CreateContent();
			currentView = content as View ?? (content as ViewCell)?.View;
			if (currentView == null)
				return;
			currentView.BindingContext = item;
			Children.Insert(0, currentView);
		}
	}

	public class CarouselView : CardsView
	{
	}

	public class CoverFlowView : CarouselView
	{
		public double PositionShiftValue { get; set; }
	}
}

// These internal types only make the namespaces the app imports exist.
namespace PanCardView.EventArgs
{
	interface INamespaceAnchor { }
}

namespace PanCardView.Extensions
{
	interface INamespaceAnchor { }
}

namespace PanCardView.Processors
{
	interface INamespaceAnchor { }
}
