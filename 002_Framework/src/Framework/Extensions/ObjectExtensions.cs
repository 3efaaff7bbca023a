using Newtonsoft.Json;

namespace Framework.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// 对象转 JSON 字符串 (Newtonsoft.Json 默认设置)
        /// </summary>
        public static string ToJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
