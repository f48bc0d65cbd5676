// Stand-in for Xam.Plugin.Media: the camera and the gallery hand back the photo file the host named.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
	public enum PhotoSize
	{
		Small,
		Medium,
		Large,
		Full
	}

	public class StoreCameraMediaOptions
	{
		public string Directory { get; set; }
		public string Name { get; set; }
		public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
		public int CompressionQuality { get; set; } = 100;
	}

	public class PickMediaOptions
	{
		public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
		public int CompressionQuality { get; set; } = 100;
	}

	public class MediaFile
	{
		public MediaFile(string path)
		{
			Path = path;
		}

		public string Path { get; }

		public Stream GetStream() => File.OpenRead(Path);
	}

	public interface IMedia
	{
		bool IsCameraAvailable { get; }
		bool IsTakePhotoSupported { get; }
		bool IsPickPhotoSupported { get; }
		Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
		Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
	}
}

namespace Plugin.Media
{
	public static class CrossMedia
	{
		public static IMedia Current { get; } = new HostPhoto();

		// Host hook: the photo the camera or the gallery returns; null means the user cancelled.
		public static string PhotoFile { get; set; }

		class HostPhoto : IMedia
		{
			public bool IsCameraAvailable => true;
			public bool IsTakePhotoSupported => true;
			public bool IsPickPhotoSupported => true;

			public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Photo();

			public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Photo();

			/// <summary>
			/// Options are ignored: no resize or compression, and no saving under Directory or
			/// Name, all of which the real plugin applies.
			/// </summary>
			static Task<MediaFile> Photo()
			{
				var file = PhotoFile;
				return Task.FromResult(string.IsNullOrEmpty(file) ? null : new MediaFile(file));
			}
		}
	}
}
