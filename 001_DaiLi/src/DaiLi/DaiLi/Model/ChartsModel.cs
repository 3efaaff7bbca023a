/*
 * Ranking query with ranking and time-range enums, and one ranked row holding place, name, phone
 * and a flag for the current agent.
 */
using System;
using DaiLi.Enum;

namespace DaiLi.Model
{
    /// <summary>
    /// 排行榜
    /// </summary>
    public class ChartsModel
    {
        public ChartsType ChartsType { get; set; }
        public TimeSpanType TimeSpanType { get; set; }
    }

    public class ChartsResultModel
    {
        /// <summary>
        /// 名次
        /// </summary>
        public int OrderNo { get; set; }
        public string UserName { get; set; }
        public string Mobile { get; set; }
        public bool IsSelf { get; set; }
    }
}
