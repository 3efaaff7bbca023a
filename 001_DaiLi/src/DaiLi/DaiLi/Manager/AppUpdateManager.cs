/*
 * Downloads an Android package through the cross-platform download manager and reports
 * whole-percent progress to the caller. On completion it closes the dialog, shows a notice and
 * hands the file to the platform installer; on failure it closes the dialog and shows an error.
 * The target path comes from the ILocalPath service and is put on the manager's shared instance,
 * where it stays for any later download until reassigned.
 */
using System;
using System.Diagnostics;
using DaiLi.Services;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Xamarin.Forms;

namespace DaiLi.Manager
{
    /// <summary>
    /// 应用更新
    /// </summary>
    public static class AppUpdateManager
    {
        /// <summary>
        /// 下载安卓安装包
        /// </summary>
        /// <param name="url">下载地址</param>
        /// <param name="fileName">安装包名称</param>
        /// <param name="progress">下载进度(百分比)</param>
        public static void DownLoadAndroidAPK(string url, string fileName, Action<int> progress)
        {
            // The path is derived from the url; fileName is only used in the debug log.
            var path = DependencyService.Get<ILocalPath>().LocalStorePath(url);
            CrossDownloadManager.Current.PathNameForDownloadedFile = file => path;
            var downloadFile = CrossDownloadManager.Current.CreateDownloadFile(url);
            // Starts at -1 so the first report, even 0%, always goes through.
            var lastPercent = -1;
            downloadFile.PropertyChanged += (sender, e) =>
            {
                // An expected size of 0 or less means the size is not known yet; skipping it
                // avoids dividing by zero.
                if (e.PropertyName == nameof(IDownloadFile.TotalBytesWritten) && downloadFile.TotalBytesExpected > 0)
                {
                    // Multiplies before dividing and truncates: 512 of 2048 bytes gives 51200 /
                    // 2048 = 25.
                    var percent = (int)(downloadFile.TotalBytesWritten * 100 / downloadFile.TotalBytesExpected);
                    if (percent != lastPercent)
                    {
                        lastPercent = percent;
                        progress?.Invoke(percent);
                    }
                }
                else if (e.PropertyName == nameof(IDownloadFile.Status))
                {
                    Debug.WriteLine(fileName + " 下载状态 = " + downloadFile.Status + " " + path);
                    if (downloadFile.Status == DownloadFileStatus.COMPLETED)
                    {
                        DialogManager.Dismiss();
                        DialogManager.Show("下载完成", true);
                        DependencyService.Get<IOpenAppServices>().InstallApk(path);
                    }
                    else if (downloadFile.Status == DownloadFileStatus.FAILED)
                    {
                        DialogManager.Dismiss();
                        DialogManager.Show("下载失败", false);
                    }
                }
            };
            // The handler is attached before Start, so no early status change is missed.
            CrossDownloadManager.Current.Start(downloadFile);
        }
    }
}
