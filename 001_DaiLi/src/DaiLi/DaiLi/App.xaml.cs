/*
 * Sets up the application root: at construction it makes sure a persistent install identifier
 * exists, then picks the first page. A platform-specific guide carousel appears when this app
 * version is opened for the first time. Otherwise it shows MainPage when a stored user record
 * exists, or FirstPage when none does. It then starts watching connectivity, pushing a modal
 * offline page and popping it again, tracked by one field. On start and resume it asks the server
 * for the latest version for this platform and, if that is newer, prompts the user and routes to
 * the iOS link or an Android APK download.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using DaiLi.Utils;
using DaiLi.Model;
using DaiLi.Manager;
using Framework.Services;
using Plugin.Connectivity;
using DaiLi.Config;
using Framework.Extensions;
using Framework.Utils;
using DaiLi.Pages;
using Plugin.DownloadManager.Abstractions;
using Plugin.DownloadManager;
using DaiLi.Extensions;
using DaiLi.Enum;

namespace DaiLi
{
	public partial class App : Application
	{
        /// <summary>
        /// Offline page that is currently pushed; it is set from the moment it is pushed until
        /// connectivity returns, so repeated disconnect events don't push it twice.
        /// </summary>
        private NoNetworkPage no_network;
        public App()
        {
            InitializeComponent();
            // Runs before any page is built, so DefaultConfig.Identify is already set when pages
            // are created.
            this.CheckIdentify();
            // IsFirstOpenAPP also records the running version, so the guide appears once per
            // installed version.
            if (this.IsFirstOpenAPP())
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    this.MainPage = new GuideLoadingPage();
                }
                else
                {
                    this.MainPage = new GuideAndroidLoadingPage();
                }
            }
            else
            {
                // Only checks that a non-empty "UserInfo_App" entry is stored; its content is not
                // validated.
                if (IsHaveToken())
                {
                    var na = new NavigationPage(new MainPage());
                    na.BarTextColor = Color.White;
                    this.MainPage = na;
                }
                else {
                    var na = new NavigationPage(new FirstPage());
                    na.BarTextColor = Color.White;
                    this.MainPage = na;
                }
            }
            // Attaches the connectivity handler once, at construction.
            IsHaveNetWork();
        }

        /// <summary>
        /// OnStart and OnResume both check the version, so an update published while the app was in
        /// the background prompts on return.
        /// </summary>
        protected override void OnStart()
        {
            // Handle when your app starts
            CheckAppVersion();
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            CheckAppVersion();
        }

        void CheckIdentify() {
            // A missing or empty value creates a new GUID and persists it; later launches reuse
            // the stored one.
            var ID = DependencyService.Get<IStorageService>().Get<string>("Identify_APP");
            if (string.IsNullOrEmpty(ID))
            {
                DefaultConfig.Identify = Guid.NewGuid().ToString();
                DependencyService.Get<IStorageService>().Save<string>("Identify_APP", DefaultConfig.Identify);
            }
            else {
                DefaultConfig.Identify = ID;
            }
        }

        bool IsHaveToken() {
            
            var token = DependencyService.Get<IStorageService>().Get<string>("UserInfo_App");
            if (string.IsNullOrEmpty(token)){

                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否第一次打开应用
        /// </summary>
        /// <returns></returns>
        bool IsFirstOpenAPP() {
            // Example: stored "1.0.0" and running "1.1.0" saves "1.1.0" and returns true, and the
            // next launch finds them equal and returns false. Any exception yields false, so
            // startup falls back to the normal pages.
            try {
                var versionString = DependencyService.Get<IDeviceInfoServices>().CurrentVersion().Version;
                if (DependencyService.Get<IStorageService>().Contains("FirstOpenAPP_App")) {
                    var lastVer = DependencyService.Get<IStorageService>().Get<string>("FirstOpenAPP_App");
                    if (lastVer != versionString)
                    {
                        DependencyService.Get<IStorageService>().Save<string>("FirstOpenAPP_App", versionString);
                        return true;
                    }
                    return false;
                }
                DependencyService.Get<IStorageService>().Save<string>("FirstOpenAPP_App", versionString);
                return true;
            }
            catch (Exception)
            {

                return false;
            }

        }

        /// <summary>
        /// Reads the token through LocalStoreManager, unlike IsHaveToken, which reads the
        /// "UserInfo_App" storage key; true only for a non-empty token.
        /// </summary>
        public bool CheckLogin()
        {
            var token = LocalStoreManager.GetToken();
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }
            return true;
        }

        //更新

        public static void CheckAppVersion()
        {
            try
            {
                // The request body carries only this platform's app type; Sign must be computed
                // after Data is set because it hashes Data's JSON.
                var model = new ModelBase<object>();
                if (Device.RuntimePlatform == Device.iOS)
                {
                    model.Data = new { AppType = (int)UpdateEnum.AgentIOSApp };
                }
                else//安卓
                {
                    model.Data = new { AppType = (int)UpdateEnum.AgentAndroidApp };
                }
                model.Sign = model.MakeSign();
                // Only a result with Code 0 and non-null Data reaches CheckVersion; the two other
                // callbacks are empty and exceptions are caught, so failures are silent.
                HttpRequest.AsyncPost<ModelBase<object>, APIResultModel<SysUpdate>>(APIPath.AppInterface, model, (result) =>
                {
                    if (result != null)
                    {
                        if (result.Code == 0 && result.Data != null)//请求成功
                        {
                            CheckVersion(result.Data);
                        }
                    }
                }, (obj) =>
                {
                }, (obj) =>
                {
                });
            }
            catch (Exception)
            {
            }
        }

        static bool isExcute = false;
        static void CheckVersion(SysUpdate model)
        {
            // Stores the server version string in DefaultConfig, then compares the installed and
            // server versions on the main thread; prompts appear only when the installed version
            // is lower.
            var version = model.Version;
            var currVersion = DependencyService.Get<IDeviceInfoServices>().CurrentVersion().Version.ToVersion();
            var getVersion = model.Version.ToVersion();
            if (!string.IsNullOrEmpty(model.Version))
            {
                DefaultConfig.ServicesAppVersion = model.Version;
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (currVersion < getVersion)
                {
                    //判断是否是强制更新
                    var appVersion = "NeedUpateVersion";
                    var localVersion = DependencyService.Get<IStorageService>().Get<string>(appVersion);
                    // "NeedUpateVersion" holds the last server version the user was asked about.
                    // If it matches, only a forced update prompts again. A new server version
                    // always prompts, with a cancel button only when the update is not forced.
                    // Example: installed 1.0, server 1.2 optional, stored 1.1 asks with cancel and
                    // stores 1.2; the next launch stays silent.
                    if (version == localVersion)
                    {
                        if (model.ForceUpdate == true)
                        {
                            // The alert has only "前往", so the continuation calls GoToUpdate
                            // whatever the result; GoToUpdate posts to the main thread itself, so
                            // the continuation's thread does not matter.
                            await Current.MainPage.DisplayAlert("提示", "有新版本发布了，为不影响使用，请前往更新！", "前往").ContinueWith(arg =>
                            {
                                GoToUpdate(model);//有更新
                            });
                            Debug.WriteLine("ForceUpdate");
                        }
                    }else  if (version != localVersion)//最新版本不一样
                    {
                        if (model.ForceUpdate == true)
                        {
                            await Current.MainPage.DisplayAlert("提示", "有新版本发布了，为不影响使用，请前往更新！", "前往").ContinueWith(arg =>
                            {
                                GoToUpdate(model);//有更新
                            });
                        }
                        else
                        {
                            if (version != localVersion)//重新询问
                            {
                                await Current.MainPage.DisplayAlert("提示", "有新版本发布了，是否前往更新？", "前往", "取消").ContinueWith(arg =>
                                {
                                    // arg.Result is true when "前往" was tapped, false for "取消".
                                    if (arg.Result)
                                        GoToUpdate(model);//有更新
                                });
                            }
                        }

                    }
                    // Saved after any prompt so the same optional version is not asked again.
                    DependencyService.Get<IStorageService>().Save<string>(appVersion, model.Version);
                }
                isExcute = false;
            });
        }

        public static void GoToUpdate(SysUpdate model)
        {
            // On iOS this hands IosDownUrl to the device service. On Android it downloads
            // AndroidDownUrl as "daili.apk" and shows each progress value in the HUD as "下载进度 N%"
            // on the main thread. Other platforms do nothing.
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        DependencyService.Get<IDeviceInfoServices>().OpenUrl(model.IosDownUrl);
                        break;
                    case Device.Android:
                        var fileName = "daili.apk";
                        AppUpdateManager.DownLoadAndroidAPK(model.AndroidDownUrl, fileName, (obj) =>
                        {
                            Debug.WriteLine("下载进度 = " + obj);
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IProgressHUD>().show("下载进度 " + obj + "%", obj);
                            });
                        });
                        break;
                }
            });
        }


        void IsHaveNetWork()
        {
            CrossConnectivity.Current.ConnectivityChanged += (sender, e) =>
           {
               Debug.WriteLine("是否连接 = " + e.IsConnected);

               if (!e.IsConnected)
               {
                    // The offline page is already showing, so further disconnect events are
                    // ignored.
                    if (no_network != null)
                        return;
                    // Assigned before the push is queued, so an event arriving meanwhile already
                    // sees it.
                    no_network = new NoNetworkPage();
                   Device.BeginInvokeOnMainThread(() =>
                   {
                       MainPage.Navigation.PushModalAsync(no_network);
                   });

                    Debug.WriteLine("unConnected");
               }
               else {
                   Debug.WriteLine("connected");
                   // Pops only a page this handler pushed, then clears the field so the next
                   // disconnect can push a fresh one.
                   if (no_network != null)
                   {
                       Device.BeginInvokeOnMainThread(() =>
                       {
                           MainPage.Navigation.PopModalAsync();
                       });
                       no_network = null;
                   }
               }
           };
        }
	}
}
