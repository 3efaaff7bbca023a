/*
 * Relative endpoint paths grouped by area: system, user, service center, home reports, team,
 * orders and bank cards. HttpRequest.AsyncPost joins APIPath.Root and a path by plain string
 * concatenation, so Root keeps its trailing slash and no path starts with one. Root is a static
 * field, not a constant, so it can be reassigned at run time and every later request reads the new
 * value.
 */
using System;

namespace DaiLi.Utils
{
    /// <summary>
    /// 接口地址(一)，均为相对 Root 的路径
    /// </summary>
    public static class APIPath
    {
        /// <summary>
        /// 接口根地址
        /// </summary>
        public static string Root = "http://127.0.0.1:5080/";

        #region 系统
        /// <summary>
        /// 版本更新
        /// </summary>
        public const string AppInterface = "api/App/AppInterface";
        /// <summary>
        /// 国家/地区区号
        /// </summary>
        public const string GetCountry = "api/App/GetCountry";
        /// <summary>
        /// 意见反馈
        /// </summary>
        public const string FeedbackType = "api/App/FeedbackType";
        /// <summary>
        /// 推荐商品
        /// </summary>
        public const string RecommendedProduct = "api/App/RecommendedProduct";
        #endregion

        #region 用户
        /// <summary>
        /// 图片验证码
        /// </summary>
        public const string VCCode = "api/User/VCCode";
        /// <summary>
        /// Login, logout and registration paths. The reply documented for login and registration is
        /// LoginAPIResultModel, whose Data holds the token.
        /// </summary>
        public const string Login = "api/User/Login";
        public const string LoginOut = "api/User/LoginOut";
        public const string Register = "api/User/Register";
        /// <summary>
        /// 发送短信验证码
        /// </summary>
        public const string SendSMSCode = "api/User/SendSMSCode";
        /// <summary>
        /// RegisterModel's summary names password recovery alongside registration, so both can send
        /// its mobile, password and SMS code fields.
        /// </summary>
        public const string FindPassword = "api/User/FindPassword";
        public const string ChangePassword = "api/User/ChangePassword";
        #endregion

        #region 服务中心申请
        /// <summary>
        /// Three service center paths: a check, and separate submissions with and without a login,
        /// in line with DirectorUpgradeModel and its no-login subclass.
        /// </summary>
        public const string DirectorUpgradeCheck = "api/Director/DirectorUpgradeCheck";
        public const string DirectorUpgrade = "api/Director/DirectorUpgrade";
        public const string DirectorUpgradeNoUser = "api/Director/DirectorUpgradeNoUser";
        #endregion

        #region 首页报表
        /// <summary>
        /// 邀请人数
        /// </summary>
        public const string TransductiveReport = "api/Report/TransductiveReport";
        /// <summary>
        /// 佣金收入
        /// </summary>
        public const string UserCommissionReport = "api/Report/UserCommissionReport";
        public const string OrderReport = "api/Report/OrderReport";
        public const string WithdrawReport = "api/Report/WithdrawReport";
        /// <summary>
        /// 提现记录
        /// </summary>
        public const string WithdrawList = "api/Report/WithdrawList";
        #endregion

        #region 团队
        /// <summary>
        /// 家族(全部下级)
        /// </summary>
        public const string Family = "api/Team/Family";
        /// <summary>
        /// 我家(直属下级)
        /// </summary>
        public const string UserInfo = "api/Team/UserInfo";
        /// <summary>
        /// 排行榜
        /// </summary>
        public const string UserInfoCharts = "api/Team/UserInfoCharts";
        #endregion

        #region 订单
        /// <summary>
        /// Regular and platform orders each get their own list and detail paths, as the models keep
        /// separate query and detail classes for the two.
        /// </summary>
        public const string OrderInfoReport = "api/Order/OrderInfoReport";
        public const string Order = "api/Order/Order";
        public const string OrderDetail = "api/Order/OrderDetail";
        public const string PlatformOrder = "api/Order/PlatformOrder";
        public const string PlatformOrderDetail = "api/Order/PlatformOrderDetail";
        public const string GetOrderRelationList = "api/Order/GetOrderRelationList";
        #endregion

        #region 银行卡
        /// <summary>
        /// 保存银行卡
        /// </summary>
        public const string AgentBankCard = "api/Bank/AgentBankCard";
        /// <summary>
        /// AgentBankCardInfo sits beside the save path AgentBankCard, and the two names differ only
        /// by the Info suffix, so check which one a call uses.
        /// </summary>
        public const string AgentBankCardInfo = "api/Bank/AgentBankCardInfo";
        /// <summary>
        /// 银行列表
        /// </summary>
        public const string BankCardName = "api/Bank/BankCardName";
        /// <summary>
        /// 省市列表
        /// </summary>
        public const string BankCardCity = "api/Bank/BankCardCity";
        #endregion
    }
}
