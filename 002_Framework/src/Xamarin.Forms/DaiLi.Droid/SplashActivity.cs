/*
 * Launcher activity with no layout of its own: it only starts MainActivity, and as NoHistory it
 * leaves nothing for Back to return to.
 */
using Android.App;
using Android.OS;

namespace DaiLi.Droid
{
    //启动页: 打开 MainActivity (NoHistory, 打开后即关闭)
    [Activity(Label = "DaiLi.Droid", Icon = "@drawable/icon", Theme = "@style/MyTheme", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            StartActivity(typeof(MainActivity));
        }
    }
}
