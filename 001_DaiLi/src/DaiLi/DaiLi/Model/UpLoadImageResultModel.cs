/*
 * Upload reply that signals success with IsSuccess instead of a numeric Code.
 */
using System;

namespace DaiLi.Model
{
    /// <summary>
    /// 上传图片返回，Data 为图片地址
    /// </summary>
    public class UpLoadImageResultModel
    {
        public bool IsSuccess { get; set; }
        public string Data { get; set; }
        public string Message { get; set; }
    }
}
