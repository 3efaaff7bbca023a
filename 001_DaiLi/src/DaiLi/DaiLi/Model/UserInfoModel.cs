/*
 * Profile of the logged-in agent, saved as JSON and read back through DefaultConfig.UserInfo. Its
 * Token is what LocalStoreManager.GetToken returns.
 */
using System;
using DaiLi.Enum;

namespace DaiLi.Model
{
    /// <summary>
    /// 登录代理的信息
    /// </summary>
    public class UserInfoModel
    {
        public string UserName { get; set; }
        /// <summary>
        /// 头像地址
        /// </summary>
        public string HeadImage { get; set; }
        public string PhoneNum { get; set; }
        public string PhoneAreCode { get; set; }
        /// <summary>
        /// 是否已实名认证
        /// </summary>
        public bool IsAuthenticate { get; set; }
        public UserLevel UserLevel { get; set; }
        public bool CanBigProduct { get; set; }
        /// <summary>
        /// 登录令牌
        /// </summary>
        public string Token { get; set; }
    }
}
