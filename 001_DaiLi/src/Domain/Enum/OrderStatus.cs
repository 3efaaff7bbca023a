using System;

namespace DaiLi.Enum
{
    /// <summary>
    /// All is zero, so an unset filter reads as all orders; the other filters step by ten.
    /// </summary>
    public enum OrderStatusSearch
    {
        /// <summary>
        /// 全部订单
        /// </summary>
        All = 0,
        /// <summary>
        /// 已完成订单
        /// </summary>
        Finish = 10,
        /// <summary>
        /// 未完成订单
        /// </summary>
        UnFinish = 20,
        /// <summary>
        /// 退货订单
        /// </summary>
        Refuse = 30
    }

    /// <summary>
    /// Limited is 5, between Normal and Shared, which are ten apart.
    /// </summary>
    public enum OrderSource
    {
        /// <summary>
        /// 普通订单来源
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 限时购买订单来源
        /// </summary>
        Limited = 5,
        /// <summary>
        /// 分享订单来源
        /// </summary>
        Shared = 10,
        /// <summary>
        /// 直播订单来源
        /// </summary>
        Live = 20
    }
}
