using System;

namespace DaiLi.Enum
{
    /// <summary>
    /// 体现状态
    /// </summary>
    public enum WithdrawType
    {
        /// <summary>
        /// 提交
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 成功
        /// </summary>
        Success = 10,
        /// <summary>
        /// 失败
        /// </summary>
        Fail = 20
    }
}
