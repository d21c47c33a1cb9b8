// Stands in for Plugin.Media (Xam.Plugin.Media): there is no camera or gallery, so a picked or taken photo is the
// image file named by the setting SYRIRIA_PHOTO, or else the blank placeholder.png shipped beside this assembly.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Medium
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public bool? AllowCropping { get; set; }

        public bool RotateImage { get; set; } = true;
    }

    public sealed class MediaFile : IDisposable
    {
        readonly Func<Stream> _streamGetter;
        bool _isDisposed;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            _streamGetter = streamGetter;
        }

        public string Path { get; }

        /// <summary>
        /// Opens a new stream on the file each time; the caller disposes it.
        /// </summary>
        public Stream GetStream()
        {
            if (_isDisposed)
                throw new ObjectDisposedException(nameof(MediaFile));
            return _streamGetter();
        }

        public void Dispose()
        {
            _isDisposed = true;
        }
    }

    public interface IMedia
    {
        bool IsTakePhotoSupported { get; }

        bool IsPickPhotoSupported { get; }

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        static readonly Lazy<IMedia> _implementation = new Lazy<IMedia>(() => new MediaImplementation());

        public static IMedia Current => _implementation.Value;
    }

    public class MediaImplementation : IMedia
    {
        /// <summary>
        /// This is fixed at true here, while the plugin reports whether the device can take a
        /// photo.
        /// </summary>
        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            return Task.FromResult(PhotoFile());
        }

        /// <summary>
        /// The options are ignored and the result is never null here; the plugin resizes and
        /// rotates by the options and gives null when the user cancels.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult(PhotoFile());
        }

        static MediaFile PhotoFile()
        {
            var path = Environment.GetEnvironmentVariable("SYRIRIA_PHOTO");
            if (string.IsNullOrEmpty(path))
            {
                var folder = Path.GetDirectoryName(typeof(MediaImplementation).Assembly.Location);
                if (string.IsNullOrEmpty(folder))
                    folder = AppContext.BaseDirectory;
                path = Path.Combine(folder, "placeholder.png");
            }
            path = Path.GetFullPath(path);

            return new MediaFile(path, () => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read));
        }
    }
}
