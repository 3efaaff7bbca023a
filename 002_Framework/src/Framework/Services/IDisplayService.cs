namespace Framework.Services
{
    /// <summary>
    /// 屏幕尺寸 (各平台实现)
    /// </summary>
    public interface IDisplayService
    {
        /// <summary>
        /// 屏幕宽度 (英寸)
        /// </summary>
        double ScreenWidthInches();

        /// <summary>
        /// 屏幕高度 (英寸)
        /// </summary>
        double ScreenHeightInches();

        /// <summary>
        /// 英寸换算成 WidthRequest 的单位
        /// </summary>
        double WidthRequestInInches(double inches);

        /// <summary>
        /// 英寸换算成 HeightRequest 的单位
        /// </summary>
        double HeightRequestInInches(double inches);
    }
}
