/*
 * MediaPickerService hands each request to MediaPickerActivity.Pick, which stores a pending
 * TaskCompletionSource, starts the activity and returns that task. The activity launches the
 * gallery or the camera, reads the chosen image into a MediaPickerFile in OnActivityResult,
 * completes the task and finishes itself; a cancelled pick completes it with null. Both
 * availability flags are fixed at true.
 */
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
        /// <summary>
        /// Only one request can be outstanding, because each Pick overwrites this field.
        /// </summary>
        static TaskCompletionSource<MediaPickerFile> pending;

        internal static Task<MediaPickerFile> Pick(string action)
        {
            // Set before the activity starts, so it is in place when the result arrives.
            pending = new TaskCompletionSource<MediaPickerFile>();
            var intent = new Intent(Forms.Context, typeof(MediaPickerActivity));
            intent.PutExtra("action", action);
            Forms.Context.StartActivity(intent);
            return pending.Task;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The action passed through the extra becomes the outgoing intent: gallery pick or
            // image capture.
            var intent = new Intent(Intent.GetStringExtra("action"));
            if (intent.Action == Intent.ActionPick)
                intent.SetType("image/*");
            else //不给输出位置时相机只返回缩略图: 让它把照片写到 photo.jpg
                intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(new Java.IO.File(PhotoPath)));
            if (bundle == null) //重建时 (旋转/进程恢复) 相机或相册已打开
                StartActivityForResult(intent, 1);
        }

        string PhotoPath => Path.Combine(GetExternalFilesDir(null).AbsolutePath, "photo.jpg");

        /// <summary>
        /// The request code is not checked; only one request is ever started from here.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            MediaPickerFile file = null;
            // An OK result with a Uri is the gallery case; OK without one is the camera case;
            // anything else leaves file null.
            if (resultCode == Result.Ok && data?.Data != null)
            {
                //相册返回 content:// 地址, 不是文件路径, 要经 ContentResolver 读
                var copy = new MemoryStream();
                using (var stream = ContentResolver.OpenInputStream(data.Data))
                    stream.CopyTo(copy);
                // The bytes are kept so the image source can open a fresh stream each time it is
                // read.
                var bytes = copy.ToArray();
                file = new MediaPickerFile { Base64Image = Convert.ToBase64String(bytes), Source = ImageSource.FromStream(() => new MemoryStream(bytes)) };
            }
            else if (resultCode == Result.Ok) //相机不返回地址, 照片在 photo.jpg
                file = new MediaPickerFile { Base64Image = Convert.ToBase64String(File.ReadAllBytes(PhotoPath)), Source = ImageSource.FromFile(PhotoPath) };
            // TrySetResult does not throw if the task is already complete.
            pending.TrySetResult(file);
            Finish();
        }
    }
}
