/*
 * A second set of relative paths under the api2 prefix, covering phone codes, withdrawal and
 * identity checks. HttpRequest.AsyncPost always prefixes APIPath.Root, so these paths share that
 * root with the ones in APIPath.
 */
using System;

namespace DaiLi.Utils
{
    /// <summary>
    /// 接口地址(二)，均为相对 APIPath.Root 的路径
    /// </summary>
    public static class APIPathTwo
    {
        /// <summary>
        /// 图片验证码
        /// </summary>
        public const string VCode = "api2/User/VCode";
        /// <summary>
        /// 发送手机验证码
        /// </summary>
        public const string UserMobileSMSSend = "api2/User/UserMobileSMSSend";
        public const string ValidateSmsCode = "api2/User/ValidateSmsCode";

        #region 提现
        /// <summary>
        /// 提现前检查(银行卡、实名、身份证照片、支付密码)
        /// </summary>
        public const string CheckedAgentPay = "api2/Pay/CheckedAgentPay";
        public const string GetAgentPayData = "api2/Pay/GetAgentPayData";
        public const string GetWithdrawList = "api2/Pay/GetWithdrawList";
        public const string AgentSinglePay = "api2/Pay/AgentSinglePay";
        /// <summary>
        /// 提现手续费
        /// </summary>
        public const string PayServiceCharge = "api2/Pay/PayServiceCharge";
        /// <summary>
        /// Path for saving the payment password. CheckedAgentPayModel reports whether one is set.
        /// </summary>
        public const string PayPasswordSave = "api2/Pay/PayPasswordSave";
        #endregion

        #region 认证
        public const string RealNameAuth = "api2/Auth/RealNameAuth";
        public const string RealNameAuthList = "api2/Auth/RealNameAuthList";
        /// <summary>
        /// ID photo paths. IDCardAuthModel holds the three photo references and their review
        /// status.
        /// </summary>
        public const string IdentityCardImgChecked = "api2/Auth/IdentityCardImgChecked";
        public const string IdentityCardImgAdd = "api2/Auth/IdentityCardImgAdd";
        #endregion
    }
}
