using System;

namespace DaiLi.Enum
{
    /// <summary>
    /// Values are not evenly spaced: SysSuccess and SysFailed are 19 and 29, and the delivery audit
    /// steps are 90 to 92. A new member must keep the existing numbers.
    /// </summary>
    public enum ReturnOrderStatus
    {
        /// <summary>
        /// 预留的初始状态
        /// </summary>
        None = 0,
        /// <summary>
        /// 申请成功
        /// </summary>
        Apply = 10,
        /// <summary>
        /// 向E3下订单成功
        /// </summary>
        SysSuccess = 19,
        /// <summary>
        /// 向E3下订单失败
        /// </summary>
        SysFailed = 29,
        /// <summary>
        /// E3Doing at 40 falls between the Sys results and E3Success.
        /// </summary>
        E3Doing = 40,
        /// <summary>
        /// 向E3下订单成功
        /// </summary>
        E3Success = 50,
        /// <summary>
        /// 向E3下订单失败
        /// </summary>
        E3Failed = 60,
        /// <summary>
        /// 入库成功
        /// </summary>
        StockInSuccess = 70,
        /// <summary>
        /// 入库失败
        /// </summary>
        StockInFailed = 80,
        /// <summary>
        /// 提交了物流信息，物流已经审核中
        /// </summary>
        DeliveryAuditing = 90,
        /// <summary>
        /// 物流信息审核成功，待发货
        /// </summary>
        DeliveryAuditSuccess = 91,
        /// <summary>
        /// 物流信息审核失败
        /// </summary>
        DeliveryAuditFailed = 92,
        /// <summary>
        /// 退货成功，开始退款
        /// </summary>
        Refunding = 100,
        /// <summary>
        /// 退货成功
        /// </summary>
        Success = 110,
        /// <summary>
        /// 退款失败
        /// </summary>
        RefundFailed = 120
    }

    public enum DeliveryCompany
    {
        ShunFeng = 10,
        ShenTong = 20,
        YuanTong = 30
    }
}
