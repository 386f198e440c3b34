// Stands in for the XFShapeView package (only the members the app calls): a plain ContentView; the
// shape is not drawn (no renderer here).
using System.Collections.Generic;
using Xamarin.Forms;

namespace XFShapeView
{
	public enum ShapeType { Box, Path }

	public class ShapeView : ContentView
	{
		public ShapeType ShapeType { get; set; }
		public Color Color { get; set; }
		public float BorderWidth { get; set; }
		public float CornerRadius { get; set; }
		public IList<Point> Points { get; set; }
	}
}
