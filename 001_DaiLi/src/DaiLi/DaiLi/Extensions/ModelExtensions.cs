/*
 * Signs request models. MakeSign MD5-hashes Ticket, Version, Token, Data as JSON and the shared
 * Key, concatenated in that order. CheckSign recomputes that hash and compares it with Sign, so
 * both must build the string in the same order.
 */
using System;
using DaiLi.Model;
using Framework.Extensions;
using Framework.Utils;

namespace DaiLi.Extensions
{
    public static class SignHelper
    {
        public static string Key = "YOUR_SIGN_KEY";

        public static string MakeSign<T>(this ModelBase<T> data)
        {
            return MD5.GetMd5String(String.Format("{0}{1}{2}{3}{4}", data.Ticket, data.Version, data.Token, data.Data.ToJson(), Key));
        }

        /// <summary>
        /// 校验签名
        /// </summary>
        /// <returns><c>true</c>, if sign was checked, <c>false</c> otherwise.</returns>
        /// <param name="data">Data.</param>
        public static bool CheckSign(this ModelBase<object> data)
        {
            return data.Sign.Equals(MD5.GetMd5String(String.Format("{0}{1}{2}{3}{4}", data.Ticket, data.Version, data.Token, data.Data.ToJson(), Key)));
        }
    }
}
