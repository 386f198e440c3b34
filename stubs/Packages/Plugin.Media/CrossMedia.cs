// Stands in for Plugin.Media: a phone with a camera and a gallery, whose next taken or picked file is the one
// the start names (none = the user cancelled). Only the members the app calls.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
	public class StoreCameraMediaOptions
	{
	}

	public class StoreVideoOptions
	{
	}

	public class MediaFile : IDisposable
	{
		public MediaFile(string path)
		{
			Path = path;
		}

		public string Path { get; }

		public Stream GetStream() => File.OpenRead(Path);

		/// <summary>Nothing is held open: each GetStream is the caller's to close.</summary>
		public void Dispose()
		{
		}
	}
}

namespace Plugin.Media
{
	public static class CrossMedia
	{
		public static PhoneMedia Current { get; } = new PhoneMedia();
	}

	public class PhoneMedia
	{
		public string NextFile { get; set; }

		public Task<bool> Initialize() => Task.FromResult(true);
		public bool IsCameraAvailable => true;
		public bool IsTakePhotoSupported => true;
		public bool IsTakeVideoSupported => true;
		public bool IsPickPhotoSupported => true;
		public bool IsPickVideoSupported => true;
		public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Next();
		public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options) => Next();
		public Task<MediaFile> PickPhotoAsync() => Next();
		public Task<MediaFile> PickVideoAsync() => Next();

		Task<MediaFile> Next()
		{
			var path = NextFile;
			NextFile = null;
			return Task.FromResult(path == null ? null : new MediaFile(path));
		}
	}
}
