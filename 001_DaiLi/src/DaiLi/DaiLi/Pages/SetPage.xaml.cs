/*
 * Builds the settings page: a top bar with a back button, a logout button, a notice switch image,
 * a clear-data row, an update row hidden on iOS and a version label. Logging out posts a signed
 * request, deletes the stored user info and replaces the whole main page with a new navigation
 * stack rooted at FirstPage. Update checking fetches version data and compares it with the
 * installed version. When the server version is newer, it hands off to the static GoToUpdate,
 * which opens a browser link on iOS or downloads an APK with progress on Android.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DaiLi.Config;
using DaiLi.Extensions;
using DaiLi.Manager;
using DaiLi.Model;
using DaiLi.Utils;
using Framework.Controls;
using Framework.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DaiLi.Pages
{
    public partial class SetPage : ContentPage
    {
        Control.DefaultNavigatioinBar topBar = new Control.DefaultNavigatioinBar(40);
        /// <summary>
        /// Holds the current state of the notice switch image. It starts true, flips on each tap
        /// and is kept only in this field.
        /// </summary>
        bool IsTaped = true;
        public SetPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            InitViews();
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("设置");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            this.rootGrid.Children.Add(topBar, 0, 0);

            topBar.LeftButtonClick += (object sender, EventArgs e) =>
            {
                Navigation.PopAsync();
            };

            //退出登录
            CustomButton loginOut = new CustomButton();
            loginOut.Text = "退出登录";
            loginOut.TextColor = Color.White;
            loginOut.WidthRequest = 120;
            loginOut.HeightRequest = 40;
            loginOut.BackgroundColor = Color.Black;
            btnStack.Children.Add(loginOut);
            loginOut.Clicked += (object sender, EventArgs e) =>
            {
                // The request payload is just the string "logout", and it is signed only after
                // Data is set.
                ModelBase<string> param = new ModelBase<string>()
                {
                    Data = "logout",
                };
                param.Sign = param.MakeSign();
                DialogManager.Show();
                HttpRequest.AsyncPost<ModelBase<string>, APIResult<object>>(APIPath.LoginOut, param, result =>
                 {
                     if (result.Code == 0)
                     {
                         DialogManager.Dismiss();
                         // Clears the stored "UserInfo_App" entry before the page swap below.
                         Xamarin.Forms.DependencyService.Get<IStorageService>().Remove("UserInfo_App");
                         Device.BeginInvokeOnMainThread(() =>
                         {
                             //登出
                             NavigationPage np = new NavigationPage(new FirstPage());
                             np.BarTextColor = Color.White;
                             // Assigning a new NavigationPage to MainPage drops the whole old
                             // stack, so back navigation cannot return to the pages that were open
                             // before logout.
                             App.Current.MainPage = np;
                         });
                     }
                     else
                     {
                         // On a nonzero code the server message is shown and the stored user info
                         // is kept.
                         DialogManager.Show(result.Message);
                     }
                 }, (obj) =>
                 {
                     DialogManager.Show(obj.Message);
                 }, (obj) =>
                 {
                     DialogManager.Show(obj.Message);

                 });
            };

            var notice_tap = new TapGestureRecognizer();
            img_notice.GestureRecognizers.Add(notice_tap);
            notice_tap.Tapped += (object sender, EventArgs e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // On the first tap IsTaped is true, so the image becomes set_unswitch and the
                    // flag becomes false. The next tap restores set_switch.
                    if (IsTaped)
                    {
                        img_notice.Source = "set_unswitch";
                    }
                    else
                    {
                        img_notice.Source = "set_switch";
                    }
                    IsTaped = !IsTaped;
                });
            };

            var crealr_tap = new TapGestureRecognizer();
            clear_data.GestureRecognizers.Add(crealr_tap);
            crealr_tap.Tapped += (object sender, EventArgs e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("提示", "清理数据成功", "确定");
                });
            };

            //隐藏
            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the update row is hidden, so its tap handler below never fires there.
                update_app.IsVisible = false;
            }


            var APPupdate_tap = new TapGestureRecognizer();
            update_app.GestureRecognizers.Add(APPupdate_tap);
            APPupdate_tap.Tapped += (object sender, EventArgs e) =>
            {
                // Calls App.CheckAppVersion, not this page's private CheckAppVersion.
                App.CheckAppVersion();
            };

            // Without a server version the label just shows the current version. Otherwise both
            // strings are converted with ToVersion: for example, a server version of 1.2.0 against
            // an installed 1.1.5 is greater, so the new-version note is appended. The comparison
            // uses the device-reported version, while the label text uses CurrentAPPInfo.Version.
            if (!string.IsNullOrEmpty(DefaultConfig.ServicesAppVersion))
            {
                var getVersion = DefaultConfig.ServicesAppVersion.ToVersion();
                var currVersion = Xamarin.Forms.DependencyService.Get<IDeviceInfoServices>().CurrentVersion().Version.ToVersion();
                if (getVersion > currVersion)
                {
                    version.Text = "版本号:" + DefaultConfig.CurrentAPPInfo.Version + "(有新版本)";
                }
                else
                {
                    version.Text = "版本号:" + DefaultConfig.CurrentAPPInfo.Version;
                }
            }
            else
            {
                version.Text = "版本号:" + DefaultConfig.CurrentAPPInfo.Version;
            }
        }


        /// <summary>
        /// Returns true for any non-empty stored IsNotice_App value and false when the value is
        /// missing or empty.
        /// </summary>
        private bool Local_IsNotice()
        {
            IStorageService storage = Xamarin.Forms.DependencyService.Get<IStorageService>();
            string isNotice = storage.Get<string>("IsNotice_App");
            if (string.IsNullOrEmpty(isNotice))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 检测新版本
        /// </summary>
        private void CheckAppVersion()
        {
            // Failures are silent: a nonzero code, null data, both error callbacks and any
            // exception thrown while starting the request all do nothing.
            try
            {
                var cb = new ModelBase<string>();
                cb.Data = "checkVersion";
                cb.Sign = cb.MakeSign();
                HttpRequest.AsyncPost<ModelBase<string>, APIResultModel<SysUpdate>>(APIPath.AppInterface, cb, (result) =>
                {
                    if (result == null)
                        return;
                    if (result.Code == 0 && result.Data != null)
                    {
                        CheckVersion(result.Data);
                    }
                    else
                    {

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
        /// <summary>
        /// 检测版本
        /// </summary>
        /// <param name="model"></param>
        private void CheckVersion(SysUpdate model)
        {
            // Both versions are read on the calling thread, and only the alerts run on the main
            // thread.
            var currVersion = Xamarin.Forms.DependencyService.Get<IDeviceInfoServices>().CurrentVersion().Version.ToVersion();
            var getVersion = model.Version.ToVersion();

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (currVersion < getVersion)
                {
                    // arg.Result is true when the user picks the confirm button. The continuation
                    // may run off the UI thread, but GoToUpdate dispatches its work to the main
                    // thread itself.
                    await Application.Current.MainPage.DisplayAlert("提示", "有新版本发布了，是否前往更新？", "前往", "取消").ContinueWith((arg) =>
                    {
                        if (arg.Result)
                        {
                            SetPage.GoToUpdate(model);
                        }
                    });
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("提示", "已经是最新版本！", "确认");
                }
            });
        }
        /// <summary>
        /// Static, so it can be called without a page instance. It chooses the update route by
        /// platform and does nothing on any other platform.
        /// </summary>
        public static void GoToUpdate(SysUpdate model)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        {
                            //iOS 直接跳转系统浏览器下载IPA文件
                            Xamarin.Forms.DependencyService.Get<IDeviceInfoServices>().OpenUrl(model.IosDownUrl);
                        }
                        break;
                    case Device.Android:
                        {
                            //Android 应用内自升级(直接下载APK，下载完成后直接启动安装界面)
                            string apkName = "daili.apk";

                            // The progress value obj is shown both in the HUD text followed by a
                            // percent sign and as the HUD's progress argument. Each update is
                            // marshalled to the main thread.
                            AppUpdateManager.DownLoadAndroidAPK(model.AndroidDownUrl, apkName, (obj) =>
                            {
                                Debug.WriteLine($"下载进度 = {obj}");

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Xamarin.Forms.DependencyService.Get<IProgressHUD>().show("下载进度 " + obj + "%", obj);
                                });
                            });
                        }
                        break;
                    default:
                        break;
                }
            });
        }
    }
}
