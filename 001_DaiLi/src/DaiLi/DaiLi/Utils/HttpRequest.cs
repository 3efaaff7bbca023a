/*
 * Sends JSON POST requests through one shared HttpClient with a 30 second timeout. AsyncPost runs
 * on a background task and reports through its callbacks: onResult with the parsed body, onError
 * for a non-success HTTP status, and onException for transport, timeout or parse failures. Post
 * instead blocks until a full URL answers.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace DaiLi.Utils
{
    /// <summary>
    /// 网络请求
    /// </summary>
    public class HttpRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// 后台发送 POST 请求(JSON)到 APIPath.Root + path
        /// </summary>
        /// <param name="path">接口路径</param>
        /// <param name="model">请求数据</param>
        /// <param name="onResult">返回数据</param>
        /// <param name="onException">请求异常</param>
        /// <param name="onError">服务器错误</param>
        public static void AsyncPost<TReq, TRes>(string path, TReq model, Action<TRes> onResult, Action<APIException> onException, Action<APIError> onError)
        {
            // Callbacks run on a thread-pool thread, so code that updates views must switch to the
            // main thread itself.
            Task.Run(async () =>
            {
                TRes result;
                try
                {
                    var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
                    var response = await client.PostAsync(APIPath.Root + path, content);
                    var json = await response.Content.ReadAsStringAsync();
                    // The body is read before this check so that a failed status can be logged.
                    // Only the status code reaches onError.
                    if (!response.IsSuccessStatusCode)
                    {
                        Debug.WriteLine(path + " " + (int)response.StatusCode + " " + json);
                        onError?.Invoke(new APIError { Message = "服务器错误(" + (int)response.StatusCode + ")" });
                        return;
                    }
                    // Parsing stays inside the try, so malformed JSON goes to onException. A body
                    // with a nonzero Code still reaches onResult.
                    result = JsonConvert.DeserializeObject<TRes>(json);
                }
                catch (Exception e)
                {
                    Debug.WriteLine(path + " " + e);
                    onException?.Invoke(new APIException { Message = "网络异常，请稍后再试" });
                    return;
                }
                // This sits outside the try, so an exception thrown by onResult is not turned into
                // the network message.
                onResult?.Invoke(result);
            });
        }

        /// <summary>
        /// 发送 POST 请求(JSON)并等待返回
        /// </summary>
        /// <param name="url">完整地址</param>
        /// <param name="body">请求数据</param>
        public TRes Post<TReq, TRes>(string url, TReq body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            // Blocks the calling thread. A non-success status throws from EnsureSuccessStatusCode
            // instead of returning a value.
            var response = client.PostAsync(url, content).GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            var json = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            return JsonConvert.DeserializeObject<TRes>(json);
        }
    }
}
