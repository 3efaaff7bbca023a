using Xamarin.Forms;

namespace DaiLi.Control
{
    /// <summary>
    /// 圆形头像
    /// </summary>
    public class ImageCircle : Image
    {
        /// <summary>
        /// 边框颜色
        /// </summary>
        public Color BorderColor { get; set; } = Color.Transparent;

        /// <summary>
        /// 圆角
        /// </summary>
        public int CornerRadius { get; set; }

        public ImageCircle()
        {
        }
    }
}
