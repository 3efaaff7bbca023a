namespace Framework.Services
{
    /// <summary>
    /// 设备与应用信息 (各平台实现)
    /// </summary>
    public interface IDeviceInfoServices
    {
        /// <summary>
        /// 当前安装的应用版本
        /// </summary>
        AppVersionInfo CurrentVersion();

        /// <summary>
        /// 复制文字到剪贴板, 成功返回 true
        /// </summary>
        bool CopyString(string text);

        /// <summary>
        /// 用系统浏览器打开链接
        /// </summary>
        void OpenUrl(string url);
    }

    /// <summary>
    /// 应用版本信息
    /// </summary>
    public class AppVersionInfo
    {
        /// <summary>
        /// 版本号, 如 "1.0.3"
        /// </summary>
        public string Version { get; set; }
    }
}
