/*
 * Returns the token through DefaultConfig.UserInfo, so it follows whatever agent JSON is saved,
 * and is null when none is.
 */
using System;
using DaiLi.Config;

namespace DaiLi.Manager
{
    /// <summary>
    /// 本地存储
    /// </summary>
    public static class LocalStoreManager
    {
        /// <summary>
        /// 登录代理的令牌，未登录为空
        /// </summary>
        public static string GetToken()
        {
            return DefaultConfig.UserInfo?.Token;
        }
    }
}
