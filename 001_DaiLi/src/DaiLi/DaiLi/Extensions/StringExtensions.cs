/*
 * Lenient conversions that never throw: a failed parse gives 0, or version 0.0 for ToVersion.
 */
using System;

namespace DaiLi
{
    /// <summary>
    /// 字符串转换
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// 转为整数，不能转换时为 0
        /// </summary>
        public static int ToInt(this object value)
        {
            int result;
            // A null value reaches TryParse as null and fails, and "12.5" also fails as an
            // integer, so both give 0.
            int.TryParse(value?.ToString(), out result);
            return result;
        }

        /// <summary>
        /// 转为金额，不能转换时为 0
        /// </summary>
        public static decimal ToDecimal(this string value)
        {
            decimal result;
            decimal.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// 转为版本号(按段比较)，不能转换时为 0.0
        /// </summary>
        public static Version ToVersion(this string value)
        {
            Version result;
            // Needs at least major.minor, so "3" gives 0.0; parts compare as numbers, so "1.10" is
            // above "1.9".
            return Version.TryParse(value, out result) ? result : new Version(0, 0);
        }
    }
}
