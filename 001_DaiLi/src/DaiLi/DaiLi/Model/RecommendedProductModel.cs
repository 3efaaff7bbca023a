/*
 * Paged request for recommended products with an integer type, and one product row with image,
 * name, VIP price and selling price.
 */
using System;

namespace DaiLi.Model
{
    /// <summary>
    /// 推荐商品
    /// </summary>
    public class RecommendedProductModel
    {
        public int PageIndex { get; set; }
        public int Type { get; set; }
    }

    public class RecommendedProductResultModel
    {
        public string ThumbImage { get; set; }
        public string Name { get; set; }
        public decimal VipPrice { get; set; }
        public decimal SellPrice { get; set; }
    }
}
