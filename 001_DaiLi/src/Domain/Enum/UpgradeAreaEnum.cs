using System;

namespace DaiLi.Enum
{
    /// <summary>
    /// The numbers are explicit, so changing one changes which member an existing numeric value
    /// maps to.
    /// </summary>
    public enum UpgradeAreaOrderStatus
    {
        /// <summary>
        /// 预留的初始值，尚未处理
        /// </summary>
        None = 0,
        /// <summary>
        /// 同步成功
        /// </summary>
        Sync = 10,
        /// <summary>
        /// 通知失败
        /// </summary>
        Async = 20,
        /// <summary>
        /// 支付出错
        /// </summary>
        PayError = 100
    }
}
