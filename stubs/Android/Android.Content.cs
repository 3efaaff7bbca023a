// Stand-in for Xamarin.Android: Android.Content (Context, Intent, ContentResolver, ClipboardManager) and Android.Content.PM, on the device.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content.PM;
using PhoneDevice;

namespace Android.Content
{
    public abstract class Context
    {
        public const string ClipboardService = "clipboard";

        public virtual void StartActivity(Intent intent) => Phone.Current.StartActivity(this, intent, -1);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public string PackageName => Phone.Current.Manifest.Package;
        public PackageManager PackageManager { get; } = new PackageManager();
        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Java.IO.File FilesDir => Dir(Path.Combine(Phone.Current.Dir, "data", PackageName, "files"));
        public Java.IO.File GetExternalFilesDir(string type) =>
            Dir(Path.Combine(Phone.Current.Dir, "sdcard", "Android", "data", PackageName, "files", type ?? ""));

        /// <summary>
        /// Only the clipboard is known; any other name gives null, while Android returns the
        /// matching system service.
        /// </summary>
        public object GetSystemService(string name) => name == ClipboardService ? new ClipboardManager() : null;

        static Java.IO.File Dir(string path) { Directory.CreateDirectory(path); return new Java.IO.File(path); }
    }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionPick = "android.intent.action.PICK";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        /// <summary>
        /// The context is ignored and only the type is kept, while Android builds the component
        /// from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; }
        public Android.Net.Uri Data { get; set; }
        public Type Component { get; }
        /// <summary>
        /// The flags are dropped, while Android adds them to the intent's flags.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;
        public string Type { get; private set; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, Android.Net.Uri value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => Extra(name) as string;
        internal object Extra(string name) => extras.TryGetValue(name, out var value) ? value : null;
    }

    // Opens what a Uri names: a file:// Uri's file, or a photo of the phone's media store (content://media/...).
    public class ContentResolver
    {
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            var text = uri.ToString();
            if (text.StartsWith("file://")) return File.OpenRead(uri.Path);
            return File.OpenRead(Phone.Current.MediaFile(text) ?? throw new FileNotFoundException("No content provider: " + text));
        }
    }

    // The phone's one clipboard.
    public class ClipboardManager
    {
        public string Text
        {
            get => Phone.Current.Clipboard;
            set => Phone.Current.Copy(value);
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    [Flags]
    public enum PackageInfoFlags { }

    public class PackageInfo
    {
        public string VersionName { get; set; }
    }

    // Knows the one installed app: the manifest shipped beside it.
    public class PackageManager
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var m = Phone.Current.Manifest;
            if (packageName != m.Package) throw new NameNotFoundException(packageName);
            return new PackageInfo { VersionName = m.VersionName };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        // The device's screen: 1080 x 1920 pixels at 480 dpi (density 3), i.e. 360 x 640 dp.
        public Android.Util.DisplayMetrics DisplayMetrics { get; } =
            new Android.Util.DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3f, Xdpi = 480f, Ydpi = 480f };
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }
    }
}
