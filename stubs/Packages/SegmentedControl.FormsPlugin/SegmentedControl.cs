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
		readonly Grid row = new Grid();
		readonly ObservableCollection<SegmentedControlOption> children = new ObservableCollection<SegmentedControlOption>();
		int selectedSegment;

		public event EventHandler ValueChanged;

		public SegmentedControl()
		{
			Content = row;
			children.CollectionChanged += (s, e) => Rebuild();
		}

		public IList<SegmentedControlOption> Children => children;

		public int SelectedSegment
		{
			get => selectedSegment;
			set
			{
				if (value == selectedSegment)
					return;
				selectedSegment = value;
				ValueChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public Color TintColor { get; set; }

		void Rebuild()
		{
			row.Children.Clear();
			for (var i = 0; i < children.Count; i++)
			{
				var index = i;
				var button = new Button { Text = children[i].Text };
				button.Clicked += (s, e) => SelectedSegment = index;
				row.Children.Add(button, i, 0);
			}
		}
	}
}
