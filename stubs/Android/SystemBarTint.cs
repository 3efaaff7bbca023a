// Stand-in for SystemBarTint (Com.Readystatesoftware.Systembartint): tints the status bar of an activity.
using Android.App;

namespace Com.Readystatesoftware.Systembartint
{
    public class SystemBarTintManager
    {
        public SystemBarTintManager(Activity activity) { }
        public bool StatusBarTintEnabled { get; set; }
        public void SetStatusBarTintResource(int res) { }
    }
}
