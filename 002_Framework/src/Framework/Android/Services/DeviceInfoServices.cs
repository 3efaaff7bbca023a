/*
 * Android side of IDeviceInfoServices: it reads the installed versionName, writes to the system
 * clipboard and opens links in another app, all through the global Forms.Context.
 */
using System;
using Android.Content;
using Framework.Services;
using Xamarin.Forms;

namespace Framework.Droid
{
    /// <summary>
    /// 设备与应用信息: 版本号取自 AndroidManifest 的 versionName
    /// </summary>
    public class DeviceInfoServices : IDeviceInfoServices
    {
        public AppVersionInfo CurrentVersion()
        {
            var context = Forms.Context;
            // Asks for the running app's own package, with no extra flags.
            var info = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            return new AppVersionInfo { Version = info.VersionName };
        }

        public bool CopyString(string text)
        {
            try
            {
                // Any exception, including a failed cast, turns into false.
                var clipboard = (ClipboardManager)Forms.Context.GetSystemService(Context.ClipboardService);
                clipboard.Text = text;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void OpenUrl(string url)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            // Lets the start work even when the context is not an Activity.
            intent.AddFlags(ActivityFlags.NewTask);
            Forms.Context.StartActivity(intent);
        }
    }
}
