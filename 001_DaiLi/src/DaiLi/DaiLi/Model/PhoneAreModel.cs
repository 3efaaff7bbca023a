using System;

namespace DaiLi.Model
{
    /// <summary>
    /// 国家/地区区号
    /// </summary>
    public class PhoneAreModel
    {
        public string Code { get; set; }
        /// <summary>
        /// 名称(UrlEncode)
        /// </summary>
        public string Name { get; set; }
    }
}
