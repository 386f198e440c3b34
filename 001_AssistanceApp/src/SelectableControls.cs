/*
 * Label and Image subclasses that each add a settable IsSelected flag.
 */
using Xamarin.Forms;

namespace AssistanceApp
{
	public class SelectableLabel : Label
	{
		public bool IsSelected { get; set; }
	}

	public class SelectableImage : Image
	{
		public bool IsSelected { get; set; }
	}
}
