// Stands in for the FFImageLoading.Forms package (only the members the app calls): CachedImage is
// a plain Xamarin.Forms Image; its tuning knobs are kept but have no effect.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
	/// <summary>The app only casts a number to it.</summary>
	public enum LoadingPriority { }
}

namespace FFImageLoading.Forms
{
	public class CachedImage : Image
	{
		public TimeSpan? CacheDuration { get; set; }
		public int? LoadingDelay { get; set; }
		public FFImageLoading.Work.LoadingPriority LoadingPriority { get; set; }
		public bool DownsampleToViewSize { get; set; }
		public int RetryCount { get; set; }
		public int RetryDelay { get; set; }
		public bool? BitmapOptimizations { get; set; }
		public ImageSource LoadingPlaceholder { get; set; }
		public ImageSource ErrorPlaceholder { get; set; }
	}
}

namespace FFImageLoading.Transformations
{
	// No transformation is used; this internal type only makes the imported namespace exist.
	interface ITransformation { }
}
