// Stands in for PanCardView.Controls (only the members the app calls): the indicator dots follow
// the CardsView they are added to, one item view per card, the selected one styled differently.
using System.ComponentModel;
using Xamarin.Forms;

namespace PanCardView.Controls
{
	public class IndicatorItemView : Frame
	{
	}

	/// <summary>Implemented by a scroll view that takes the vertical pan of a card inside it.</summary>
	public interface IOrdinateHandlerParentView
	{
		void HandleOrdinateValue(double y, bool isFirst);
	}

	public class IndicatorsControl : StackLayout
	{
		CardsView cardsView;

		public Style SelectedIndicatorStyle { get; set; }
		public Style UnselectedIndicatorStyle { get; set; }
		public DataTemplate ItemTemplate { get; set; }

		protected override void OnParentSet()
		{
			base.OnParentSet();
			if (cardsView != null)
				cardsView.PropertyChanged -= OnCardsViewChanged;
			cardsView = Parent as CardsView;
			if (cardsView != null)
				cardsView.PropertyChanged += OnCardsViewChanged;
			Rebuild();
		}

		void OnCardsViewChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == CardsView.SelectedIndexProperty.PropertyName || e.PropertyName == CardsView.ItemsSourceProperty.PropertyName)
				Rebuild();
		}

		void Rebuild()
		{
			var count = cardsView?.ItemsCount ?? 0;
			while (Children.Count > count)
				Children.RemoveAt(Children.Count - 1);
			while (Children.Count < count)
				Children.Add((View)ItemTemplate.CreateContent());
			for (var i = 0; i < count; i++)
				Children[i].Style = i == cardsView.SelectedIndex ? SelectedIndicatorStyle : UnselectedIndicatorStyle;
		}
	}
}

namespace PanCardView.Controls.Styles
{
	public static class DefaultIndicatorItemStyles
	{
		/// <summary>The dot's look: nothing is drawn here, so it sets nothing.</summary>
		public static Style DefaultSelectedIndicatorItemStyle { get; } = new Style(typeof(Frame));
	}
}
