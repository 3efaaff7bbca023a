// Stand-in for Xamarin.Android: Android.Annotation, Android.Net.Uri, Android.Provider.MediaStore and Java.IO.File.
using System;
using System.IO;

namespace Android.Annotation
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TargetApiAttribute : Attribute
    {
        public int Value { get; set; }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly System.Uri uri;
        readonly string text;
        Uri(string text) { this.text = text; System.Uri.TryCreate(text, UriKind.Absolute, out uri); }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public string Path => uri == null ? text : System.Uri.UnescapeDataString(uri.AbsolutePath);
        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Java.IO
{
    public class File
    {
        /// <summary>
        /// GetFullPath removes . and .. segments here, unlike Java's getAbsolutePath, which only
        /// prefixes the working directory.
        /// </summary>
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);
    }
}
