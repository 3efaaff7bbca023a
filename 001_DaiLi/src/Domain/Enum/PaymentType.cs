/*
 * Payment enums. PayChannel starts at ten, so zero is no named channel. PayType keeps zero for
 * unpaid. Payment log outcome and payment log kind are separate enums.
 */
using System;

namespace DaiLi.Enum
{
    public enum PayChannel
    {
        EHJ = 10,
        WFT = 20,
        Ali = 30
    }



    public enum PayType
    {
        /// <summary>
        /// 未支付
        /// </summary>
        None = 0,
        /// <summary>
        /// 微信
        /// </summary>
        WeiXin = 10,
        /// <summary>
        /// 支付宝
        /// </summary>
        Alipay = 20
    }

    public enum PayLogsStatus
    {
        Success = 10,
        Failed = 20,
        Other = 30,
        Error = 100
    }

    public enum PayLogsType
    {
        Order = 0,
        UpgradeArea = 10,
        Recharge = 20
    }
}
