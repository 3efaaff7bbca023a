/*
 * Hosts the Xamarin.Forms app in an AppCompat activity. It sets up Forms and services, tints the
 * status bar on newer Android versions, and loads App. It also handles the back key. On the main
 * screen the first press only shows a toast and arms a one-second window, and a second press
 * within it finishes the activity. The static isExit flag and a Handler that clears it share that
 * window state.
 */
using System;
using Android.Widget;
using Android.OS;
using Android.App;
using Android.Annotation;
using Android.Content.PM;
using Android.Views;
using Framework.Droid;
using Com.Readystatesoftware.Systembartint;
using DaiLi;
using Xamarin.Forms;
using Android.Provider;
using Java.IO;
using Android.Net;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using DaiLi.Config;

namespace DaiLi.Droid
{
    [Activity(Label = "DaiLi.Droid", Icon = "@drawable/icon", Theme = "@style/MyTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        //启动工具类
        protected override void OnCreate(Bundle bundle)
        {
            // These layout resources are assigned before base.OnCreate so the base activity can
            // use them.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(bundle);

            // Forms.Init has to run before App is created in LoadApplication.
            Forms.Init(this, bundle);
            Init.InitService();

            // Only API levels above 19 get the translucent, tinted status bar.
            if ((int)global::Android.OS.Build.VERSION.SdkInt > 19)
            {
               //透明状态栏
                setTranslucentStatus(this, true);
                SystemBarTintManager tintManager = new SystemBarTintManager(this);
                tintManager.StatusBarTintEnabled = true;
                tintManager.SetStatusBarTintResource(Resource.Color.theme_color);
            }

            LoadApplication(new App());
        }
        [TargetApi(Value = 19)]
        static void setTranslucentStatus(Activity activity, bool on)
        {
            global::Android.Views.Window win = activity.Window;
            WindowManagerLayoutParams winParams = win.Attributes;
            int bits = (int)WindowManagerFlags.TranslucentStatus;
            if (on)
            {
                winParams.Flags |= (WindowManagerFlags)bits;
            }
            else
            {
                // ~bits clears only the translucent-status bit and keeps all other window flags.
                // Reassigning win.Attributes applies the change.
                winParams.Flags &= (WindowManagerFlags)(~bits);
            }
            win.Attributes = winParams;
        }

        #region 点击返回键

        /// <summary>
        /// When the delayed message arrives, the handler resets isExit, which closes the
        /// double-press window.
        /// </summary>
        Handler mHandler = new Handler(obj => { isExit = false; });
        public static bool isExit = false;

        //点击返回键
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                // Because base.OnKeyDown is skipped here, the first back press does not close the
                // activity.
                if (!exit())
                {
                    return false;
                }
                return base.OnKeyDown(keyCode, e);
            }
            return base.OnKeyDown(keyCode, e);
        }

        //退出程序
        public bool exit()
        {
            if (!isExit)
            {
                // The double-press rule applies only when DefaultConfig.IsMain is set. On other
                // screens, back falls through to the base handler.
                if (DefaultConfig.IsMain)
                {
                    isExit = true;
                    Toast.MakeText(this, "再按一次退出程序", ToastLength.Short).Show();
                    // For example, a first press at 0 ms arms the flag. A press at 600 ms finds it
                    // set and calls Finish. A press at 1200 ms finds it already cleared and starts
                    // over.
                    mHandler.SendMessageDelayed(new Message(), 1000);
                    return false;
                }
                return
                    true;
            }
            else
            {
                isExit = false;
                Finish();
                return
                    true;
            }

        } 
        #endregion

    }
}
