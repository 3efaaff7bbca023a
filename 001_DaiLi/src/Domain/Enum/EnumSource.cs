using System;

namespace DaiLi.Enum
{
    /// <summary>
    /// Numbering 0 to 4 matches ChartsType, except that Reward sits at 2 where ChartsType has
    /// Commission.
    /// </summary>
    public enum ListType
    {
        /// <summary>
        /// 团队
        /// </summary>
        Team = 0,
        /// <summary>
        /// 个人
        /// </summary>
        Person = 1,
        /// <summary>
        /// 奖励
        /// </summary>
        Reward = 2,
        /// <summary>
        /// 区级服务中心
        /// </summary>
        Are_share = 3,
        /// <summary>
        /// vip
        /// </summary>
        Vip_share = 4
    }

    public enum OrderInfoType
    {
        /// <summary>
        /// 累计佣金
        /// </summary>
        TotalCommission = 0,
        /// <summary>
        /// 累计金额
        /// </summary>
        TotalPrice = 1,
        /// <summary>
        /// 总单量
        /// </summary>
        TotalOrderCount = 2
    }

    public enum ChartsType
    {
        /// <summary>
        /// 团队
        /// </summary>
        Team = 0,
        /// <summary>
        /// 个人
        /// </summary>
        Person = 1,
        /// <summary>
        /// 佣金收入
        /// </summary>
        Commission = 2,
        /// <summary>
        /// 区域服务中心
        /// </summary>
        Area = 3,
        /// <summary>
        /// VIP共享中心
        /// </summary>
        VIP = 4
    }

    /// <summary>
    /// Same numbers as TimeSpanType and OrderQueryType, so a cast between them keeps the period.
    /// </summary>
    public enum TransductiveType
    {
        Total = 0,
        Month = 1,
        Week = 2,
        Today = 3
    }

    public enum TimeSpanType
    {
        Total = 0,
        Month = 1,
        Week = 2,
        Today = 3
    }

    public enum IdentityCardImgStatus
    {
        Submit = 0,
        Success = 10,
        Fail = 20,
        /// <summary>
        /// Not is 30, after Fail, so an unset value reads as Submit rather than Not.
        /// </summary>
        Not = 30
    }

    public enum VerificationType
    {
        Submit = 0,
        Success = 10,
        Fail = 20
    }
    
}
