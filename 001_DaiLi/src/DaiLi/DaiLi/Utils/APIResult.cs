using System;

namespace DaiLi.Utils
{
    /// <summary>
    /// 接口返回数据，同 APIResultModel
    /// </summary>
    public class APIResult<T> : DaiLi.Model.APIResultModel<T>
    {
    }

    /// <summary>
    /// 请求异常(网络不通、返回无法解析)
    /// </summary>
    public class APIException
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// 服务器返回错误
    /// </summary>
    public class APIError
    {
        public string Message { get; set; }
    }
}
