/*
 * Starts other Android activities: whichever app handles a given URL, or the package installer for
 * a downloaded APK file.
 */
using Android.Content;
using DaiLi.Services;
using Xamarin.Forms;

namespace DaiLi.Android.Droid
{
    public class OpenAppServices : IOpenAppServices
    {
        //按 URL scheme 打开另一个应用
        public void Open(string url)
        {
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(url));
            // Starts the target activity in its own task.
            intent.AddFlags(ActivityFlags.NewTask);
            Forms.Context.StartActivity(intent);
        }

        //启动安装界面安装下载的 APK
        public void InstallApk(string path)
        {
            var intent = new Intent(Intent.ActionView);
            // The package archive MIME type makes Android route the file to its installer.
            intent.SetDataAndType(global::Android.Net.Uri.FromFile(new Java.IO.File(path)), "application/vnd.android.package-archive");
            intent.AddFlags(ActivityFlags.NewTask);
            Forms.Context.StartActivity(intent);
        }
    }
}
