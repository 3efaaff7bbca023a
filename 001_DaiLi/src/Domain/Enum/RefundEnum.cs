/*
 * RefundType splits full from partial refunds. OrderRefundReason leaves numeric room below Other
 * at 1000.
 */
using System;

namespace DaiLi.Enum
{
    public enum RefundType
    {
        /// <summary>
        /// 退全款
        /// </summary>
        All = 0,
        /// <summary>
        /// 退部分
        /// </summary>
        Partial = 10
    }

    public enum OrderRefundReason
    {
        Size = 10,
        WorkmanShip = 20,
        Material = 30,
        Other = 1000
    }
}
