/*
 * Generic reply envelope holding a status Code, a Message and typed Data parsed from JSON.
 */
using System;

namespace DaiLi.Model
{
    /// <summary>
    /// 接口返回数据，Code == 0 为成功
    /// </summary>
    public class APIResultModel<T>
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }
}
