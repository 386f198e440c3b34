// Stands in for the XLabs.Forms package (only the members the app calls): the extended controls
// are plain Xamarin.Forms Label/Entry subclasses.
using System;
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
	public class ExtendedLabel : Label
	{
		public bool IsUnderline { get; set; }
	}

	public class ExtendedEntry : Entry
	{
		public bool HasBorder { get; set; }
	}

	/// <summary>Label whose tap opens NavigateUri (when it is an absolute URI).</summary>
	public class HyperLinkLabel : Label
	{
		public static readonly BindableProperty NavigateUriProperty =
			BindableProperty.Create(nameof(NavigateUri), typeof(string), typeof(HyperLinkLabel));

		public string NavigateUri
		{
			get => (string)GetValue(NavigateUriProperty);
			set => SetValue(NavigateUriProperty, value);
		}

		public HyperLinkLabel()
		{
			GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() =>
				{
					if (Uri.TryCreate(NavigateUri, UriKind.Absolute, out var uri))
						Device.OpenUri(uri);
				})
			});
		}
	}
}

namespace XLabs.Forms.Behaviors
{
	// No behavior is used; this internal type only makes the imported namespace exist.
	interface IBehavior { }
}
