// Stand-ins for Plugin.Media, Plugin.Share, Plugin.DeviceInfo, Acr.XamForms.SignaturePad and AndroidHUD: the device parts the host plays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Plugin.DeviceInfo.Abstractions;
using Plugin.Media.Abstractions;
using Plugin.Share.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Medium, Full }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public class MediaFile : IDisposable
    {
        private bool _disposed;

        public string Path { get; }

        public MediaFile(string path)
        {
            Path = path;
        }

        public Stream GetStream()
        {
            if (_disposed)
                throw new ObjectDisposedException(null);
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }

    public interface IMedia
    {
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    // The camera: the picture it takes is the file the host is given; with none, the user cancels.
    public class Camera : IMedia
    {
        public string PhotoPath { get; set; }

        /// <summary>
        /// The options are ignored, so the picture is the host's file as it stands, whereas
        /// Plugin.Media shrinks the picture when PhotoSize is Medium.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult(File.Exists(PhotoPath) ? new MediaFile(PhotoPath) : null);
        }
    }

    public static class CrossMedia
    {
        public static IMedia Current { get; set; } = new Camera();
    }
}

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
    }

    public interface IShare
    {
        Task<bool> Share(ShareMessage message);
    }
}

namespace Plugin.Share
{
    // The share sheet: prints what would be shared and keeps it.
    public class ShareSheet : IShare
    {
        public List<ShareMessage> Shared { get; } = new List<ShareMessage>();

        public Task<bool> Share(ShareMessage message)
        {
            Shared.Add(message);
            FormsStandIn.FormsHost.Print("share: " + message.Title + Environment.NewLine + message.Text);
            return Task.FromResult(true);
        }
    }

    public static class CrossShare
    {
        public static IShare Current { get; set; } = new ShareSheet();
    }
}

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string AppVersion { get; }
        string AppBuild { get; }
    }
}

namespace Plugin.DeviceInfo
{
    // The installed app's version: what the host is given, else the app assembly's version.
    public class DeviceInfo : IDeviceInfo
    {
        private string _appVersion;
        private string _appBuild;

        private static Version Assembly
        {
            get { return (Xamarin.Forms.Application.Current?.GetType() ?? typeof(DeviceInfo)).Assembly.GetName().Version; }
        }

        public string AppVersion
        {
            get { return _appVersion ?? Assembly.ToString(3); }
            set { _appVersion = value; }
        }

        public string AppBuild
        {
            get { return _appBuild ?? Assembly.Revision.ToString(); }
            set { _appBuild = value; }
        }
    }

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; set; } = new DeviceInfo();
    }
}

namespace Acr.XamForms.SignaturePad
{
    public class SignaturePadView : Xamarin.Forms.View
    {
    }
}

namespace AndroidHUD
{
    // The loading overlay; the host's screen shows its message.
    public class AndHUD
    {
        public static AndHUD Shared { get; } = new AndHUD();

        public string Status { get; private set; }

        /// <summary>
        /// The context argument is ignored here, and only the message is kept; a null message
        /// becomes an empty one so that the host's screen still shows the HUD line.
        /// </summary>
        public void Show(object context, string status = null)
        {
            Status = status ?? "";
        }

        public void Dismiss(object context = null)
        {
            Status = null;
        }
    }
}
