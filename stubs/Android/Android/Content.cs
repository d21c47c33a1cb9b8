// Stands in for Android.Content (Context, Intent, broadcast receivers), Android.Content.PM (package info) and
// Android.Content.Res (resources, assets) from Mono.Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";

        private static readonly AssetManager SharedAssets = new AssetManager();
        private static readonly Resources SharedResources = new Resources();

        public AssetManager Assets => SharedAssets;

        public Resources Resources => SharedResources;

        public PackageManager PackageManager => PackageManager.Instance;

        public string PackageName => PackageManager.Instance.PackageName;

        public Java.Lang.Object GetSystemService(string name)
        {
            // Only the layout inflater is served here, a new one on each call; every other name
            // gives null, whereas Android returns its system services for the names it knows and
            // null only for unknown ones.
            return name == LayoutInflaterService ? new Android.Views.LayoutInflater(this) : null;
        }

        /// <summary>Hands the intent to each receiver that the manifest registers for its action, on the main thread.</summary>
        public void SendBroadcast(Intent intent)
        {
            // Receivers are found by their attributes, and Enabled and Exported are not checked;
            // Android delivers nothing to a disabled receiver.
            foreach (var type in Android.App.Manifest.Components(typeof(BroadcastReceiver), typeof(BroadcastReceiverAttribute))
                .Where(t => t.GetCustomAttributes(typeof(Android.App.IntentFilterAttribute), false).Cast<Android.App.IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))))
            {
                var receiver = (BroadcastReceiver)Activator.CreateInstance(type);
                Android.OS.Looper.MainLooper.Post(() => receiver.OnReceive(Android.App.Application.Context, intent));
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }

        public bool Exported { get; set; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000
    }

    public class Intent : Java.Lang.Object
    {
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Type Component { get; }

        public string Action { get; }

        public Android.OS.Bundle Extras { get; } = new Android.OS.Bundle();

        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras.Put(name, new Java.Lang.String(value));
            return this;
        }

        internal Intent PutExtra(string name, Java.Lang.Object value)
        {
            Extras.Put(name, value);
            return this;
        }
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        Signatures = 64
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }

        public string VersionName { get; internal set; }

        public int VersionCode { get; internal set; }

        public IList<Signature> Signatures { get; internal set; } = new Signature[0];
    }

    /// <summary>The certificate the package is signed with, as bytes.</summary>
    public class Signature : Java.Lang.Object
    {
        private readonly byte[] _bytes;

        internal Signature(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string ToCharsString() => string.Concat(_bytes.Select(b => b.ToString("x2")));
    }

    /// <summary>
    /// The installed package is the assembly that holds the launched activity: its name is the package name and
    /// its version the app's version.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        private static System.Reflection.Assembly AppAssembly =>
            Android.App.ActivityThread.CurrentActivity?.GetType().Assembly ?? System.Reflection.Assembly.GetEntryAssembly();

        internal string PackageName => AppAssembly?.GetName().Name.ToLowerInvariant();

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Any package name is answered with the app's own info and never throws, whereas
            // Android throws NameNotFoundException for a package that is not installed; the
            // signature is the assembly's public key, or the name's UTF-8 bytes when it has none,
            // not a signing certificate.
            var name = AppAssembly?.GetName();
            var version = name?.Version ?? new Version(1, 0, 0);
            var key = name?.GetPublicKey();
            return new PackageInfo
            {
                Signatures = (flags & PackageInfoFlags.Signatures) != 0
                    ? new[] { new Signature(key != null && key.Length > 0 ? key : System.Text.Encoding.UTF8.GetBytes(packageName ?? "")) }
                    : new Signature[0],
                PackageName = packageName,
                VersionName = $"{version.Major}.{version.Minor}.{Math.Max(0, version.Build)}",
                VersionCode = Math.Max(1, version.Major * 10000 + version.Minor * 100 + Math.Max(0, version.Build))
            };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
    }

    public class AssetManager : Java.Lang.Object
    {
    }
}
