/*
 * Shapes for orders: paged list queries for regular and platform orders, a list page with its
 * total and rows, per-order details for both kinds, and a pair of time strings. List rows keep
 * dates as raw text, while the detail classes parse CreateTime into a DateTime.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DaiLi.Enum;

namespace DaiLi.Model
{
    /// <summary>
    /// 查询订单，状态为空时查全部
    /// </summary>
    public class OrderModel
    {
        public string Key { get; set; }
        public int PageIndex { get; set; }
        public OrderQueryType OrderQueryType { get; set; }
        /// <summary>
        /// Because this is nullable, an unset status serializes as JSON null rather than as the
        /// enum's default value.
        /// </summary>
        public OrderStatusSearch? OrderStatus { get; set; }
    }

    /// <summary>
    /// 查询平台订单
    /// </summary>
    public class PlatformOrderModel
    {
        /// <summary>
        /// Not nullable, so a platform query always sends a status, which is the enum's default
        /// when it was never set.
        /// </summary>
        public OrderStatusSearch OrderStatus { get; set; }
        public string Key { get; set; }
        public int PageIndex { get; set; }
    }

    /// <summary>
    /// 订单列表
    /// </summary>
    public class OrderResultModel
    {
        /// <summary>
        /// 总订单数
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// An ObservableCollection lets a bound list refresh as rows are added to it.
        /// </summary>
        public ObservableCollection<OrderResultItem> Items { get; set; }
    }

    /// <summary>
    /// 订单列表的一行
    /// </summary>
    public class OrderResultItem
    {
        public string OrderId { get; set; }
        public string OrderNo { get; set; }
        public string CreateTime { get; set; }
        /// <summary>
        /// 订单金额
        /// </summary>
        public decimal TotalPrice { get; set; }
        /// <summary>
        /// 奖励
        /// </summary>
        public decimal? UserCommissionPrice { get; set; }
        /// <summary>
        /// 订单状态(已完成、未完成、退款)
        /// </summary>
        public string Status { get; set; }
    }

    /// <summary>
    /// 订单详情
    /// </summary>
    public class OrderTwoResultModel
    {
        public string OrderNo { get; set; }
        public DateTime CreateTime { get; set; }
        public List<OrderDetailTwoResultModel> OrderDetail { get; set; }
    }

    public class OrderDetailTwoResultModel
    {
        public string ProductName { get; set; }
        /// <summary>
        /// Count here is the quantity of one product line, not a number of orders.
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// Nullable, because a line may come without a commission amount.
        /// </summary>
        public decimal? UserCommissionPrice { get; set; }
        public decimal Price { get; set; }
    }

    /// <summary>
    /// 平台订单详情
    /// </summary>
    public class PlatformOrderResultModel
    {
        public string OrderNo { get; set; }
        public DateTime CreateTime { get; set; }
        public List<PlatformOrderDetailResultModel> OrderDetail { get; set; }
    }

    public class PlatformOrderDetailResultModel
    {
        public string ProductName { get; set; }
        public int Count { get; set; }
        /// <summary>
        /// Unit names what Count is measured in, and only platform lines have it.
        /// </summary>
        public string Unit { get; set; }
        public decimal? UserCommissionPrice { get; set; }
        public decimal Price { get; set; }
    }

    /// <summary>
    /// 订单关系时间
    /// </summary>
    public class OrderRelationTime
    {
        public string OrderCreateTime { get; set; }
        public string UserRelationTime { get; set; }
    }
}
