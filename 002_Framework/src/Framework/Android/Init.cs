/*
 * Registers the Android implementation of each Framework service interface with DependencyService.
 * Until InitService runs, DefaultConfig.UserInfo and CurrentAPPInfo find no storage or device
 * service to call.
 */
using DaiLi.Android.Droid;
using DaiLi.Services;
using Framework.Services;
using Xamarin.Forms;

namespace Framework.Droid
{
    /// <summary>
    /// 注册 Android 平台的服务实现 (MainActivity 在 Forms.Init 之后调用)
    /// </summary>
    public static class Init
    {
        public static void InitService()
        {
            DependencyService.Register<IStorageService, StorageService>();
            DependencyService.Register<IDeviceInfoServices, DeviceInfoServices>();
            DependencyService.Register<IProgressHUD, ProgressHUD>();
            DependencyService.Register<IDisplayService, DisplayService>();
            DependencyService.Register<IMediaPickerService, MediaPickerService>();
            DependencyService.Register<ILocalPath, LocalPath>();
            DependencyService.Register<IOpenAppServices, OpenAppServices>();
        }
    }
}
