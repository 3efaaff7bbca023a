using System.Threading.Tasks;
using Xamarin.Forms;

namespace Framework.Services
{
    /// <summary>
    /// 拍照 / 从相册选图 (各平台实现)
    /// </summary>
    public interface IMediaPickerService
    {
        /// <summary>
        /// 是否可以从相册选图
        /// </summary>
        bool IsPhotosSupported { get; }

        /// <summary>
        /// 是否有可用的相机
        /// </summary>
        bool IsCameraAvailable { get; }

        /// <summary>
        /// 从相册选图; 取消时返回 null
        /// </summary>
        /// <param name="allowCropping">是否裁剪</param>
        /// <param name="quality">压缩质量 (0-100)</param>
        Task<MediaPickerFile> SelectPhotoAsync(bool allowCropping, int quality);

        /// <summary>
        /// 拍照; 取消时返回 null
        /// </summary>
        /// <param name="camera">前置或后置相机</param>
        /// <param name="allowCropping">是否裁剪</param>
        /// <param name="quality">压缩质量 (0-100)</param>
        Task<MediaPickerFile> TakePhotoAsync(MediaPickerCameraOption camera, bool allowCropping, int quality);
    }

    /// <summary>
    /// 选到的图片
    /// </summary>
    public class MediaPickerFile
    {
        /// <summary>
        /// 图片内容 (Base64)
        /// </summary>
        public string Base64Image { get; set; }

        /// <summary>
        /// 用于 Image 显示的图片源
        /// </summary>
        public ImageSource Source { get; set; }
    }

    /// <summary>
    /// 相机选项
    /// </summary>
    public enum MediaPickerCameraOption
    {
        /// <summary>
        /// 后置相机
        /// </summary>
        Rear,
        /// <summary>
        /// 前置相机
        /// </summary>
        Front
    }
}
