/*
 * Caps an Editor's text length by listening to TextChanged while attached and restoring the
 * previous text whenever the new text is longer than MaxLength.
 */
using Xamarin.Forms;

namespace AssistanceApp
{
	public class EditorLengthBehavior : Behavior<Editor>
	{
		public int MaxLength { get; set; }

		protected override void OnAttachedTo(Editor bindable)
		{
			base.OnAttachedTo(bindable);
			bindable.TextChanged += OnEntryTextChanged;
		}

		protected override void OnDetachingFrom(Editor bindable)
		{
			base.OnDetachingFrom(bindable);
			bindable.TextChanged -= OnEntryTextChanged;
		}

		void OnEntryTextChanged(object sender, TextChangedEventArgs e)
		{
			Editor entry = (Editor)sender;

			if (entry.Text != null && entry.Text.Length > MaxLength)
			{
				// Remove the event handler temporarily to prevent a looping event
				entry.TextChanged -= OnEntryTextChanged;
				// Reverting to OldTextValue rejects the whole edit, not just the overflow: pasting
				// 10 characters into 250 with MaxLength 255 gives 260, so all ten are dropped.
				entry.Text = e.OldTextValue;
				entry.TextChanged += OnEntryTextChanged;
			}
		}
	}
}
