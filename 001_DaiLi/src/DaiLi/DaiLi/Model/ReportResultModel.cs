/*
 * Reply rows for the home reports: invite counts and commission or order figures keyed by
 * TransductiveType, a withdrawal total, a withdrawal row, and order figures keyed by
 * OrderInfoType.
 */
using System;
using DaiLi.Enum;

namespace DaiLi.Model
{
    /// <summary>
    /// 邀请人数报表
    /// </summary>
    public class TransductiveResultModel
    {
        public TransductiveType TransductiveType { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// 佣金收入、订单报表
    /// </summary>
    public class CommissionResultModel
    {
        /// <summary>
        /// Reuses TransductiveType from the invite report, and Count is decimal so commission money
        /// fits.
        /// </summary>
        public TransductiveType CommissionType { get; set; }
        public decimal Count { get; set; }
    }

    /// <summary>
    /// 提现报表
    /// </summary>
    public class WithdrawReportReponse
    {
        public decimal Total { get; set; }
    }

    /// <summary>
    /// 首页提现记录
    /// </summary>
    public class WithdrawItemReponseModel
    {
        public decimal Price { get; set; }
        public string Status { get; set; }
        public string CreateTime { get; set; }
    }

    /// <summary>
    /// 订单统计
    /// </summary>
    public class OrderMainResultModel
    {
        public OrderInfoType OrderInfoType { get; set; }
        public decimal Count { get; set; }
    }
}
