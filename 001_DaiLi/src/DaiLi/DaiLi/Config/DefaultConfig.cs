/*
 * Keeps app-wide static settings: fallback screen size, device flags, version data, a theme color
 * and the logged-in agent. UserInfo and CurrentAPPInfo get IStorageService and IDeviceInfoServices
 * through DependencyService. On Android, Init.InitService registers both, so it must run before
 * either property is read.
 */
using System;
using DaiLi.Model;
using Framework.Services;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DaiLi.Config
{
    /// <summary>
    /// 全局配置
    /// </summary>
    public static class DefaultConfig
    {
        /// <summary>
        /// 屏幕宽度(没有布局，按常见手机尺寸)
        /// </summary>
        public static double ScreenWidth { get; set; } = 360;
        /// <summary>
        /// 屏幕高度
        /// </summary>
        public static double ScreenHeight { get; set; } = 640;
        /// <summary>
        /// 是否是 iPhone X
        /// </summary>
        public static bool IsIphoneXDevice { get; set; }
        /// <summary>
        /// 设备标识(首次打开时生成并保存)
        /// </summary>
        public static string Identify { get; set; }
        public static bool IsMain { get; set; }
        /// <summary>
        /// 服务器上的最新版本号
        /// </summary>
        public static string ServicesAppVersion { get; set; }
        /// <summary>
        /// 当前安装的应用版本
        /// </summary>
        public static AppVersionInfo CurrentAPPInfo
        {
            get { return DependencyService.Get<IDeviceInfoServices>().CurrentVersion(); }
        }
        /// <summary>
        /// 主题色
        /// </summary>
        public static Color DorberelColor = Color.FromHex("#ad9266");

        const string UserInfoKey = "UserInfo_App";
        static UserInfoModel userInfo;
        static string userInfoJson;
        /// <summary>
        /// 登录的代理，登录、注册时以 JSON 保存在 "UserInfo_App"；
        /// 本地保存的有变化(重启、注册、退出)时从本地重新读取
        /// </summary>
        public static UserInfoModel UserInfo
        {
            get
            {
                // The stored JSON is read again on every get, so a rewritten key shows up here. It
                // is deserialized only when it differs from the cached text, and empty or missing
                // JSON gives null.
                var json = DependencyService.Get<IStorageService>()?.Get<string>(UserInfoKey);
                if (json != userInfoJson)
                {
                    userInfoJson = json;
                    userInfo = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<UserInfoModel>(json);
                }
                return userInfo;
            }
            set
            {
                // The setter does not write to storage. Copying the current stored text into
                // userInfoJson stops the next get from replacing the assigned value until that
                // text changes.
                userInfo = value;
                userInfoJson = DependencyService.Get<IStorageService>()?.Get<string>(UserInfoKey);
            }
        }
    }
}
