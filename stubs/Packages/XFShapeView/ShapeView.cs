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
		public static readonly BindableProperty ShapeTypeProperty = Create(nameof(ShapeType), typeof(ShapeType), ShapeType.Box);
		public static readonly BindableProperty ColorProperty = Create(nameof(Color), typeof(Color), Color.Default);
		public static readonly BindableProperty BorderWidthProperty = Create(nameof(BorderWidth), typeof(float), 0f);
		public static readonly BindableProperty CornerRadiusProperty = Create(nameof(CornerRadius), typeof(float), 0f);
		public static readonly BindableProperty PointsProperty = Create(nameof(Points), typeof(IList<Point>), null);

		static BindableProperty Create(string name, System.Type type, object defaultValue) =>
			BindableProperty.Create(name, type, typeof(ShapeView), defaultValue, propertyChanged: (b, o, n) => ((ShapeView)b).Redraw());

		readonly ContentView background = new ContentView { InputTransparent = true };

		public ShapeType ShapeType { get => (ShapeType)GetValue(ShapeTypeProperty); set => SetValue(ShapeTypeProperty, value); }
		public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
		public float BorderWidth { get => (float)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
		public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
		public IList<Point> Points { get => (IList<Point>)GetValue(PointsProperty); set => SetValue(PointsProperty, value); }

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
