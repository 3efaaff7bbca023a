using Xamarin.Forms;

namespace Framework.Controls
{
    /// <summary>
    /// 自定义按钮: 在 Button 的基础上加一个整数标记 TagT (键盘按键、底部栏序号等)
    /// Text、Image、BorderRadius、BorderWidth、BorderColor 等沿用 Button 的属性
    /// </summary>
    public class CustomButton : Button
    {
        /// <summary>
        /// 按钮标记
        /// </summary>
        public int TagT { get; set; }
    }
}
