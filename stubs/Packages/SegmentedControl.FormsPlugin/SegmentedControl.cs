// Stands in for the SegmentedControl.FormsPlugin package (only the members the app calls): a row of
// Buttons, one per option; a click selects its segment and ValueChanged follows every change.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SegmentedControl.FormsPlugin.Abstractions
{
	public class SegmentedControlOption
	{
		public string Text { get; set; }
	}

	public class SegmentedControl : ContentView
	{
		readonly Grid row = new Grid { ColumnSpacing = 0 };
		readonly ObservableCollection<SegmentedControlOption> children = new ObservableCollection<SegmentedControlOption>();
		Color tintColor = Color.Default;
		int selectedSegment;

		public event EventHandler ValueChanged;

		public SegmentedControl()
		{
			Content = row;
			children.CollectionChanged += (s, e) => Rebuild();
		}

		public IList<SegmentedControlOption> Children => children;

		/// <summary>A change repaints the segments and raises ValueChanged.</summary>
		public int SelectedSegment
		{
			get => selectedSegment;
			set
			{
				if (value == selectedSegment)
					return;
				selectedSegment = value;
				Paint();
				ValueChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public Color TintColor
		{
			get => tintColor;
			set { tintColor = value; Paint(); }
		}

		void Rebuild()
		{
			row.Children.Clear();
			row.ColumnDefinitions.Clear();
			for (var i = 0; i < children.Count; i++)
			{
				var index = i;
				var button = new Button { Text = children[i].Text, BorderWidth = 1, CornerRadius = 0 };
				button.Clicked += (s, e) => SelectedSegment = index;
				row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				row.Children.Add(button, i, 0);
			}
			Paint();
		}

		/// <summary>The selected segment is filled with the tint colour, the others outlined.</summary>
		void Paint()
		{
			for (var i = 0; i < row.Children.Count; i++)
			{
				var button = (Button)row.Children[i];
				var selected = i == selectedSegment;
				button.BorderColor = tintColor;
				button.BackgroundColor = selected ? tintColor : Color.Transparent;
				button.TextColor = selected ? Color.White : tintColor;
			}
		}
	}
}
