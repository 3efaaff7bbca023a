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
            intent.AddFlags(ActivityFlags.NewTask);
            Forms.Context.StartActivity(intent);
        }
    }
}
