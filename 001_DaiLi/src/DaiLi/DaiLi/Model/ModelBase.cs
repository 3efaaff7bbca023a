using System;
using DaiLi.Manager;

namespace DaiLi.Model
{
    /// <summary>
    /// 请求数据基类
    /// </summary>
    public class ModelBase<T>
    {
        /// <summary>
        /// 时间戳
        /// </summary>
        public long Ticket { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// 登录代理的令牌，默认取本地保存的
        /// </summary>
        public string Token { get; set; } = LocalStoreManager.GetToken();
        /// <summary>
        /// 签名
        /// </summary>
        public string Sign { get; set; }
        /// <summary>
        /// 请求数据
        /// </summary>
        public T Data { get; set; }
    }
}
