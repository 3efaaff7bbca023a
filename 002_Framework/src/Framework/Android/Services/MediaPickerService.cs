using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Framework.Services;
using Xamarin.Forms;

namespace Framework.Droid
{
    /// <summary>
    /// 拍照 / 从相册选图: 由 MediaPickerActivity 打开相机或相册
    /// </summary>
    public class MediaPickerService : IMediaPickerService
    {
        public bool IsPhotosSupported
        {
            get { return true; }
        }

        public bool IsCameraAvailable
        {
            get { return true; }
        }

        public Task<MediaPickerFile> SelectPhotoAsync(bool allowCropping, int quality)
        {
            return MediaPickerActivity.Pick(Intent.ActionPick);
        }

        public Task<MediaPickerFile> TakePhotoAsync(MediaPickerCameraOption camera, bool allowCropping, int quality)
        {
            return MediaPickerActivity.Pick(MediaStore.ActionImageCapture);
        }
    }

    /// <summary>
    /// 打开相机或相册, 拿到图片后关闭
    /// </summary>
    [Activity]
    public class MediaPickerActivity : Activity
    {
        static TaskCompletionSource<MediaPickerFile> pending;

        internal static Task<MediaPickerFile> Pick(string action)
        {
            pending = new TaskCompletionSource<MediaPickerFile>();
            var intent = new Intent(Forms.Context, typeof(MediaPickerActivity));
            intent.PutExtra("action", action);
            Forms.Context.StartActivity(intent);
            return pending.Task;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var intent = new Intent(Intent.GetStringExtra("action"));
            if (intent.Action == Intent.ActionPick)
                intent.SetType("image/*");
            StartActivityForResult(intent, 1);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            MediaPickerFile file = null;
            if (resultCode == Result.Ok && data?.Data != null)
            {
                var path = data.Data.Path;
                file = new MediaPickerFile { Base64Image = Convert.ToBase64String(File.ReadAllBytes(path)), Source = ImageSource.FromFile(path) };
            }
            pending.TrySetResult(file);
            Finish();
        }
    }
}
