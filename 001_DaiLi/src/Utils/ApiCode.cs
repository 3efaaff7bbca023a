/*
 * API result code. Zero is Fail and one is Success, so a default value reads Fail.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using DaiLi.Config;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DaiLi.Utils
{
    public enum ApiCode
    {
        /// <summary>
        /// 接口调用失败
        /// </summary>
        Fail = 0,
        /// <summary>
        /// 接口调用成功
        /// </summary>
        Success = 1
    }
}
