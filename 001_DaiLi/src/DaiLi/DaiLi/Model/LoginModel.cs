/*
 * Login request fields, and the login and register reply whose Data is the UserInfoModel carrying
 * the token that LocalStoreManager later reads.
 */
using System;

namespace DaiLi.Model
{
    /// <summary>
    /// 登录
    /// </summary>
    public class LoginModel
    {
        public string mobile { get; set; }
        public string password { get; set; }
        public string validateCode { get; set; }
    }

    public class LoginAPIMode : ModelBase<LoginModel>
    {
    }

    /// <summary>
    /// 登录、注册返回
    /// </summary>
    public class LoginAPIResultModel
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public UserInfoModel Data { get; set; }
    }
}
