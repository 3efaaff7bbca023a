/*
 * Lets a path constant send its own request, as in APIPath.Login.AsyncPost(...), passing every
 * argument unchanged to HttpRequest.AsyncPost.
 */
using System;
using DaiLi.Utils;

namespace DaiLi.Extensions
{
    public static class HttpRequestExtensions
    {
        /// <summary>
        /// 以接口路径发送请求，同 HttpRequest.AsyncPost
        /// </summary>
        public static void AsyncPost<TReq, TRes>(this string path, TReq model, Action<TRes> onResult, Action<APIException> onException, Action<APIError> onError)
        {
            HttpRequest.AsyncPost(path, model, onResult, onException, onError);
        }
    }
}
