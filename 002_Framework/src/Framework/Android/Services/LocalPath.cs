/*
 * Implements ILocalPath on Android: it checks whether a file exists at a path, and maps a URL to a
 * file in the app's external Downloads directory.
 */
using System;
using System.IO;
using System.Linq;
using Android.Net;
using DaiLi.Android.Droid;
using DaiLi.Services;
using Java.IO;
using Xamarin.Forms;

namespace DaiLi.Android.Droid
{
    public class LocalPath : ILocalPath
    {
        public bool IsExist(string path)
        {
            Java.IO.File f = new Java.IO.File(path);
            return f.Exists();
        }

        //获取本地存储地址
        public string LocalStorePath(string url)
        {
            // The file name is the last segment of the URL path; for /a/b.apk that is b.apk, and a
            // path ending in '/' gives an empty name.
            string name = global::Android.Net.Uri.Parse(url).Path.Split('/').Last();
            return Path.Combine(Forms.Context.GetExternalFilesDir(global::Android.OS.Environment.DirectoryDownloads).AbsolutePath, name);
        }
    }
}
