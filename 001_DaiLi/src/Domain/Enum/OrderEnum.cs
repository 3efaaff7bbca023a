using System;

namespace DaiLi.Enum
{
    /// <summary>
    /// Numeric order does not follow the order flow: Confirm is 15, between HasPay and NoReceive,
    /// so statuses cannot be compared by size.
    /// </summary>
    public enum OrderStatus
    {
        /// <summary>
        /// 待支付
        /// </summary>
        NoPay = 0,
        /// <summary>
        /// 待确认
        /// </summary>
        Confirm = 15,
        /// <summary>
        /// 已支付
        /// </summary>
        HasPay = 10,
        /// <summary>
        /// 待收货
        /// </summary>
        NoReceive = 20,
        /// <summary>
        /// 已收货
        /// </summary>
        HasReceive = 30,
        /// <summary>
        /// 已取消
        /// </summary>
        HasCancel = 100,
        /// <summary>
        /// 确认支付失败
        /// </summary>
        PayError = 200,
        /// <summary>
        /// 订单超时
        /// </summary>
        TimeOut = 300
    }

    public enum OrderLogsType
    {
        Normarl = 0,
        Refund = 10
    }
}
