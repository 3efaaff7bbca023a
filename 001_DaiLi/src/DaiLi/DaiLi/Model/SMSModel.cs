/*
 * SMS code request with country code, picture check code, mobile number and an SMSType, plus a
 * ModelBase wrapper type.
 */
using System;
using DaiLi.Enum;

namespace DaiLi.Model
{
    /// <summary>
    /// 发送短信验证码
    /// </summary>
    public class SMSModel
    {
        public string countryCode { get; set; }
        public string validateCode { get; set; }
        public string mobile { get; set; }
        public SMSType type { get; set; }
    }

    public class SMSCodeModel : ModelBase<SMSModel>
    {
    }
}
