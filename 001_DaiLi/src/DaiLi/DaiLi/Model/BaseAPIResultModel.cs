/*
 * Non-generic twin of APIResultModel<T>, with the same three members but Data typed as string.
 */
using System;

namespace DaiLi.Model
{
    /// <summary>
    /// 接口返回数据(Data 为字符串，如验证码图片的 base64)
    /// </summary>
    public class BaseAPIResultModel
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public string Data { get; set; }
    }
}
