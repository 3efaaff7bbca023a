/*
 * Mobile, password and SMS code body shared by registration and password recovery.
 */
using System;

namespace DaiLi.Model
{
    /// <summary>
    /// 注册、找回密码
    /// </summary>
    public class RegisterModel
    {
        public string password { get; set; }
        public string mobile { get; set; }
        public string code { get; set; }
    }

    public class RegisterAPIModel : ModelBase<RegisterModel>
    {
    }
}
