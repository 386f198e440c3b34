// Stands in for the XFShapeView package (only the members the app calls): a ContentView drawn
// over a Xamarin.Forms shape, a rounded rectangle (Box) or a polygon through Points (Path).
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace XFShapeView
{
	public enum ShapeType { Box, Path }

	public class ShapeView : ContentView
	{
		readonly ContentView background = new ContentView { InputTransparent = true };
		ShapeType shapeType;
		Color color = Color.Default;
		float borderWidth, cornerRadius;
		IList<Point> points;

		public ShapeType ShapeType { get => shapeType; set { shapeType = value; Redraw(); } }
		public Color Color { get => color; set { color = value; Redraw(); } }
		public float BorderWidth { get => borderWidth; set { borderWidth = value; Redraw(); } }
		public float CornerRadius { get => cornerRadius; set { cornerRadius = value; Redraw(); } }
		public IList<Point> Points { get => points; set { points = value; Redraw(); } }

		public ShapeView()
		{
			ControlTemplate = new ControlTemplate(() => new Grid { Children = { background, new ContentPresenter() } });
			Redraw();
		}

		void Redraw()
		{
			var fill = new SolidColorBrush(Color);
			if (ShapeType == ShapeType.Box)
			{
				background.Content = new Xamarin.Forms.Shapes.Rectangle { Fill = fill, RadiusX = CornerRadius, RadiusY = CornerRadius, StrokeThickness = BorderWidth };
				return;
			}
			var polygon = new Polygon { Fill = fill, StrokeThickness = BorderWidth };
			foreach (var point in Points ?? new Point[0])
				polygon.Points.Add(point);
			background.Content = polygon;
		}
	}
}
