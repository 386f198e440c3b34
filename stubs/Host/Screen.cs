// Phone stand-in: the text screen. Prints the page on top with its controls numbered, and acts on
// them as a finger would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace AssistanceApp.Host
{
	public sealed class Screen
	{
		readonly Renderer renderer;
		readonly List<object> items = new List<object>();
		/// <summary>The web views on the screen, numbered apart from the items ([w1], [w2], ...).</summary>
		readonly List<WebView> webs = new List<WebView>();
		readonly WebViews webViews = new WebViews();
		readonly StringBuilder text = new StringBuilder();
		/// <summary>Lines for things a renderer would show over the page (loading indicators, toasts).</summary>
		public Func<IEnumerable<string>> Banners = () => Enumerable.Empty<string>();

		public Screen(Renderer renderer) => this.renderer = renderer;

		/// <summary>Draws the page on top and numbers what can be read or touched. Runs on the UI thread.</summary>
		public string Render()
		{
			items.Clear();
			webs.Clear();
			text.Clear();
			var shown = renderer.ShownPages();
			var top = shown.LastOrDefault(p => !(p is IPageContainer<Page>) && !(p is FlyoutPage)) ?? shown.LastOrDefault();
			if (top == null)
				return "(no page)";
			Line(0, "=== " + (string.IsNullOrEmpty(top.Title) ? top.GetType().Name : top.Title + "  (" + top.GetType().Name + ")"));
			foreach (var banner in Banners())
				Line(0, "(" + banner + ")");
			if (top.IsBusy)
				Line(0, "(busy)");
			// A popup covers the bars of the pages beneath it.
			var bars = renderer.IsOverlay(top) ? new List<Page> { top } : shown;
			foreach (var page in bars)
			{
				if (page is FlyoutPage flyout)
					Item(0, flyout, "menu " + (flyout.IsPresented ? "(open)" : "(closed)"));
				if (page is TabbedPage tabs)
					foreach (var tab in tabs.Children)
						Item(0, tab, "tab " + (tab.Title ?? tab.GetType().Name) + (tab == tabs.CurrentPage ? " *" : ""));
			}
			// Inside a flyout page the menu is drawn when open, else the detail; the innermost page otherwise.
			var flyoutPage = shown.OfType<FlyoutPage>().LastOrDefault();
			var drawn = flyoutPage != null && flyoutPage.IsPresented && bars == shown ? Innermost(flyoutPage.Flyout) : top;
			Walk(drawn, 1);
			foreach (var page in bars)
				foreach (var tool in page.ToolbarItems)
					Item(0, tool, "toolbar " + tool.Text);
			foreach (var dialog in renderer.Dialogs)
			{
				Line(0, "--- dialog: " + dialog.Title + (string.IsNullOrEmpty(dialog.Message) ? "" : " | " + dialog.Message));
				Line(1, "answer: " + string.Join(" / ", dialog.Choices.Select((c, i) => (i + 1) + " " + c)));
			}
			return text.ToString().TrimEnd();
		}

		static Page Innermost(Page page) => page is IPageContainer<Page> c && c.CurrentPage != null ? Innermost(c.CurrentPage) : page;

		void Line(int depth, string line) => text.Append(new string(' ', depth * 2)).AppendLine(line);

		void Item(int depth, object target, string line)
		{
			items.Add(target);
			Line(depth, "[" + items.Count + "] " + line);
		}

		static string Quote(string s) => "\"" + Regex.Replace(s ?? "", @"\s+", " ").Trim() + "\"";

		static string LabelText(Label label) => label.FormattedText != null && label.FormattedText.Spans.Count > 0
			? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

		static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

		/// <summary>Prints a view and what it holds; a tappable view with nothing numbered inside gets its own number.</summary>
		void Walk(Element element, int depth)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				return;
			int before = items.Count;
			switch (element)
			{
				case Label label:
					if (!string.IsNullOrWhiteSpace(LabelText(label)))
						Item(depth, label, Quote(LabelText(label)) + (InTappable(label) ? " (tap)" : ""));
					return;
				case InputView input:
					Item(depth, input, input.GetType().Name + " " + Quote(input is Entry entry && entry.IsPassword ? new string('*', (input.Text ?? "").Length) : input.Text) + " (" + input.Placeholder + ")");
					return;
				case IButtonController _:
					Item(depth, element, "button " + (element is Button button ? Quote(button.Text) : "(" + ((ImageButton)element).Source + ")"));
					return;
				case Switch toggle:
					Item(depth, toggle, "switch " + (toggle.IsToggled ? "on" : "off") + (toggle.IsEnabled ? "" : " (disabled)"));
					return;
				case Picker picker:
					var names = picker.Items;
					Item(depth, picker, "picker " + Quote(picker.Title) + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < names.Count ? names[picker.SelectedIndex] : "(none)")
						+ "  [" + string.Join(", ", names.Take(8).Select((n, i) => i + " " + n)) + (names.Count > 8 ? ", ... " + names.Count + " in all" : "") + "]");
					return;
				case WebView web:
					webs.Add(web);
					var page = webViews.Text(web, out var links);
					Line(depth, "[w" + webs.Count + "] web: " + (page.Length > 400 ? page.Substring(0, 400) + "..." : page)
						+ (links.Count > 0 ? "  (links: " + string.Join(", ", links.Select((l, i) => i + " " + l)) + ")" : ""));
					return;
				case ActivityIndicator spinner:
					if (spinner.IsRunning)
						Line(depth, "(loading)");
					return;
				case ListView list:
					Rows(depth, list, Cells(list).Select(c => c.cell).ToList());
					return;
				case TableView table:
					Rows(depth, table, table.Root.SelectMany(section => section).ToList());
					return;
				case PanCardView.CardsView cards:
					Item(depth, cards, "cards: " + (cards.SelectedIndex + 1) + " of " + cards.ItemsCount + " (row " + (items.Count + 1) + " I swipes to card I)");
					break;
			}
			foreach (var child in ((IElementController)element).LogicalChildren.ToList())
				Walk(child, depth);
			if (element is View view && Tappable(view) && items.Count == before)
				Item(depth, view, "tap " + view.GetType().Name + (view is Image image ? " (" + image.Source + ")" : ""));
		}

		static bool InTappable(Element e)
		{
			for (; e != null && !(e is Page); e = e.Parent)
				if (e is View v && Tappable(v))
					return true;
			return false;
		}

		/// <summary>Prints a list: one line per row with the row's texts, then the row's own controls.</summary>
		void Rows(int depth, Element owner, List<Cell> rows)
		{
			Item(depth, owner, owner.GetType().Name + " (" + rows.Count + " rows; row " + (items.Count + 1) + " I)");
			for (int i = 0; i < rows.Count; i++)
			{
				var view = (rows[i] as ViewCell)?.View;
				var texts = new List<string>();
				Texts(view, texts);
				if (rows[i] is TextCell tc)
					texts.AddRange(new[] { tc.Text, tc.Detail }.Where(t => !string.IsNullOrWhiteSpace(t)));
				Line(depth + 1, i + ": " + string.Join(" | ", texts));
				if (view != null)
					Controls(view, depth + 2, owner is TableView);
			}
		}

		static void Texts(Element e, List<string> texts)
		{
			if (e == null || e is VisualElement v && !v.IsVisible)
				return;
			if (e is Label l && !string.IsNullOrWhiteSpace(LabelText(l)))
				texts.Add(Regex.Replace(LabelText(l), @"\s+", " ").Trim());
			foreach (var child in ((IElementController)e).LogicalChildren)
				Texts(child, texts);
		}

		/// <summary>The controls inside a row, numbered.</summary>
		void Controls(Element e, int depth, bool inTable)
		{
			if (e is VisualElement v && !v.IsVisible)
				return;
			if (e is IButtonController || e is Switch || e is InputView || e is Picker || inTable && (e is ListView || e is View view && Tappable(view)))
				Walk(e, depth);
			else
				foreach (var child in ((IElementController)e).LogicalChildren)
					Controls(child, depth, inTable);
		}

		object Target(string number)
		{
			if (!int.TryParse(number, out var n) || n < 1 || n > items.Count)
				throw new ArgumentException("no item " + number + " on the screen");
			return items[n - 1];
		}

		/// <summary>Runs one command against the last drawn screen. Runs on the UI thread.</summary>
		public void Do(string verb, string[] args)
		{
			switch (verb)
			{
				case "tap":
					Tap(Target(args[0]));
					return;
				case "search":
					if (!(Target(args[0]) is SearchBar bar))
						throw new ArgumentException("item " + args[0] + " is not a search bar");
					((ISearchBarController)bar).OnSearchButtonPressed();
					return;
				case "type":
					var field = Target(args[0]);
					var typed = string.Join(" ", args.Skip(1));
					if (!(field is InputView input))
						throw new ArgumentException("item " + args[0] + " takes no text");
					((IVisualElementController)input).SetValueFromRenderer(VisualElement.IsFocusedProperty, true);
					// The text is set in one step, so TextChanged fires once with the whole
					// string; a device keyboard changes Text a character at a time and fires
					// TextChanged for each keystroke.
					input.Text = typed;
					((IVisualElementController)input).SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
					return;
				case "pick":
					if (!(Target(args[0]) is Picker picker))
						throw new ArgumentException("item " + args[0] + " is not a picker");
					var choice = string.Join(" ", args.Skip(1));
					var index = int.TryParse(choice, out var i) ? i : picker.Items.ToList().FindIndex(x => string.Equals(x, choice, StringComparison.OrdinalIgnoreCase));
					if (index < 0 || index >= picker.Items.Count)
						throw new ArgumentException("no choice " + choice);
					picker.SelectedIndex = index;
					return;
				case "toggle":
					if (!(Target(args[0]) is Switch toggle))
						throw new ArgumentException("item " + args[0] + " is not a switch");
					Toggle(toggle);
					return;
				case "row":
					Row(Target(args[0]), int.Parse(args[1]));
					return;
				case "link":
					if (!int.TryParse(args[0].TrimStart('w'), out var w) || w < 1 || w > webs.Count)
						throw new ArgumentException("no web view " + args[0] + " on the screen");
					webViews.Follow(webs[w - 1], int.Parse(args[1]));
					return;
				case "back":
					Back();
					return;
				case "up":
					Up();
					return;
				case "answer":
					var dialog = renderer.Dialogs.LastOrDefault() ?? throw new ArgumentException("no dialog open");
					if (!dialog.Answer(string.Join(" ", args)))
						throw new ArgumentException("answer one of: " + string.Join(" / ", dialog.Choices));
					return;
			}
			throw new ArgumentException("unknown command " + verb);
		}

		void Tap(object target)
		{
			switch (target)
			{
				// Tapping sends only Clicked here; on a device the touch also raises Pressed and
				// Released before Clicked, so handlers on those two events never run in this
				// screen.
				case IButtonController button: button.SendClicked(); return;
				case Xamarin.Forms.MenuItem menu: ((IMenuItemController)menu).Activate(); return;
				case Switch s: Toggle(s); return;
				case FlyoutPage flyout: flyout.IsPresented = !flyout.IsPresented; return;
				case Page tab when tab.Parent is TabbedPage tabs: tabs.CurrentPage = tab; return;
				case Cell cell: Row(cell.Parent, cell.Parent is ListView l ? Cells(l).FindIndex(c => c.cell == cell) : ((TableView)cell.Parent).Root.SelectMany(x => x).ToList().IndexOf(cell)); return;
			}
			for (var e = target as Element; e != null && !(e is Page); e = e.Parent)
			{
				if (e is View view && Tappable(view))
				{
					foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
						tap.SendTapped(view);
					return;
				}
				if (e is Cell cell)
				{
					Tap(cell);
					return;
				}
			}
			throw new ArgumentException("nothing to tap there");
		}

		static void Toggle(Switch toggle)
		{
			// A disabled switch makes the command fail with a message here; on a device, touching
			// a disabled switch does nothing and reports no error.
			if (!toggle.IsEnabled)
				throw new ArgumentException("the switch is disabled");
			toggle.IsToggled = !toggle.IsToggled;
		}

		static void Row(object owner, int index)
		{
			switch (owner)
			{
				case ListView list:
					var cells = Cells(list);
					if (index < 0 || index >= cells.Count)
						break;
					if (list.IsGroupingEnabled)
						list.NotifyRowTapped(cells[index].group, cells[index].index, cells[index].cell);
					else
						list.NotifyRowTapped(index, cells[index].cell);
					return;
				case TableView table:
					var rows = table.Root.SelectMany(section => section).ToList();
					if (index >= 0 && index < rows.Count) { ((ITableViewController)table).Model.RowSelected(rows[index]); return; }
					break;
				case PanCardView.CardsView cards when index >= 0 && index < cards.ItemsCount:
					cards.SelectedIndex = index;
					return;
				default:
					throw new ArgumentException("not a list");
			}
			throw new ArgumentException("no row " + index);
		}

		/// <summary>A list's rows as its renderer makes them: cells from the list's own templated items, by group.</summary>
		static List<(Cell cell, int group, int index)> Cells(ListView list)
		{
			var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
			if (!list.IsGroupingEnabled)
				return templated.Select((c, i) => (c, 0, i)).ToList();
			return Enumerable.Range(0, templated.Count).SelectMany(g => templated.GetGroup(g).Select((c, i) => (c, g, i))).ToList();
		}

		/// <summary>The phone's back button: closes the menu, else goes to the page on top, else pops the modal stack.</summary>
		void Back()
		{
			var main = Application.Current.MainPage;
			var modals = main.Navigation.ModalStack;
			var top = modals.Count > 0 ? modals[modals.Count - 1] : main;
			if (top is FlyoutPage flyout && flyout.IsPresented)
				flyout.IsPresented = false;
			else if (!top.SendBackButtonPressed() && modals.Count > 0)
				_ = main.Navigation.PopModalAsync();
		}

		/// <summary>The navigation bar's back arrow.</summary>
		void Up()
		{
			var shown = renderer.ShownPages();
			var nav = renderer.IsOverlay(shown.Last()) ? null : shown.OfType<NavigationPage>().LastOrDefault();
			if (nav == null || nav.StackDepth < 2 || !NavigationPage.GetHasNavigationBar(nav.CurrentPage) || !NavigationPage.GetHasBackButton(nav.CurrentPage))
				throw new ArgumentException("no back arrow on the screen");
			_ = nav.PopAsync();
		}
	}
}
