/*
 * Version check reply: the latest version, a forced update flag, and one download address each for
 * iOS and Android.
 */
using System;

namespace DaiLi.Model
{
    /// <summary>
    /// 版本更新信息
    /// </summary>
    public class SysUpdate
    {
        public string Version { get; set; }
        /// <summary>
        /// 是否强制更新
        /// </summary>
        public bool ForceUpdate { get; set; }
        public string IosDownUrl { get; set; }
        public string AndroidDownUrl { get; set; }
    }
}
