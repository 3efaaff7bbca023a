using Xamarin.Forms;
using DaiLi.Config;
using System;

namespace DaiLi.Enum
{
    /// <summary>
    /// Values 0 to 3 run from the widest period to the narrowest, the same numbers
    /// UserInfoQueryType, TransductiveType and TimeSpanType use for the same periods.
    /// </summary>
    public enum OrderQueryType
    {
        /// <summary>
        /// 全部
        /// </summary>
        Total = 0,
        /// <summary>
        /// 本月
        /// </summary>
        Month = 1,
        /// <summary>
        /// 本周
        /// </summary>
        Week = 2,
        /// <summary>
        /// 今天
        /// </summary>
        Today = 3
    }

    public enum UserInfoQueryType
    {
        /// <summary>
        /// 全部
        /// </summary>
        Total = 0,
        /// <summary>
        /// 本月
        /// </summary>
        Month = 1,
        /// <summary>
        /// 本周
        /// </summary>
        Week = 2,
        /// <summary>
        /// 今天
        /// </summary>
        Today = 3,
        /// <summary>
        /// All is 100, outside the period range 0 to 3, so more periods can be added below it
        /// without a clash.
        /// </summary>
        All = 100
    }

    /// <summary>
    /// Sources step by ten, leaving gaps for new sources; changing existing numbers would change
    /// what stored values mean.
    /// </summary>
    public enum UserCommissionType
    {
        /// <summary>
        /// 自己，来自于子女的佣金
        /// </summary>
        Father = 0,
        /// <summary>
        /// 来自于孙子的佣金
        /// </summary>
        Grandfather = 10,

        /// <summary>
        /// 来自于自己的区域佣金，代理包月奖励
        /// </summary>
        Area = 20,
        /// <summary>
        /// 来自于自己的服务中心佣金，代理包月奖励
        /// </summary>
        Director = 30,
        /// <summary>
        /// 来自于区级中心的推荐区级服务中心返利，代理推荐包月奖励
        /// </summary>
        RecommendArea = 40,
        /// <summary>
        /// 来自于服务中心的推荐区级服务中心返利，代理推荐包月奖励
        /// </summary>
        RecommendDirector = 50,
        /// <summary>
        /// 团队分红
        /// </summary>
        BonusDirector = 60
    }

    /// <summary>
    /// NoAccount is zero, so an unset status reads as NoAccount rather than Invalid.
    /// </summary>
    public enum UserCommissionStatus
    {
        /// <summary>
        /// 尚未处理的，暂时归属于账户待激活的用户佣金
        /// </summary>
        NoAccount = 0,
        /// <summary>
        /// 处理过的，已经具备账户，可以去归属账户
        /// </summary>
        HasAccount = 10,
        /// <summary>
        /// 无效
        /// </summary>
        Invalid = 100
    }

    /// <summary>
    /// Numbers rise with rank from Normal to BonusDirector; All at 100 sits above every real level.
    /// </summary>
    public enum UserLevel
    {
        /// <summary>
        /// 普通代理
        /// </summary>
        Normal = 0,
        /// <summary>
        /// VIP
        /// </summary>
        Vip = 5,
        /// <summary>
        /// 区域服务中心
        /// </summary>
        Area = 10,
        /// <summary>
        /// 服务中心
        /// </summary>
        Director = 20,
        /// <summary>
        /// 团队分红
        /// </summary>
        BonusDirector = 30,

        All = 100
    }
}
