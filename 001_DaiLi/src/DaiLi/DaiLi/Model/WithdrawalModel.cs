/*
 * Models around withdrawing commission: balances for the home page, the readiness check before
 * paying out, history rows grouped by month, the fee quote, the payout request, the payment
 * password form, and the phone code request.
 */
using System;
using DaiLi.Enum;

namespace DaiLi.Model
{
    /// <summary>
    /// 提现首页数据
    /// </summary>
    public class WithdrawalDataModel
    {
        /// <summary>
        /// 可提现
        /// </summary>
        public decimal CanWithdraw { get; set; }
        /// <summary>
        /// 不可提现
        /// </summary>
        public decimal NotCanWithdraw { get; set; }
        public decimal TotalOrderCost { get; set; }
        public decimal TotalWithdraw { get; set; }
        public decimal Total { get; set; }
    }

    /// <summary>
    /// 提现前的检查
    /// </summary>
    public class CheckedAgentPayModel
    {
        /// <summary>
        /// Bank card and ID photo readiness come as status enums, while real-name and payment
        /// password readiness are plain flags.
        /// </summary>
        public AgentBankCardStatus IsAgentBankCard { get; set; }
        public CardImgType IsAuthPhoto { get; set; }
        public bool IsAuthenticate { get; set; }
        public bool IsSetPayPassword { get; set; }
    }

    /// <summary>
    /// 提现记录
    /// </summary>
    public class WithdrawLogModel
    {
        /// <summary>
        /// 月份(分组标题)
        /// </summary>
        public string Month { get; set; }
        public string CreateTime { get; set; }
        public string StatusTime { get; set; }
        public string BankName { get; set; }
        public string BankNo { get; set; }
        /// <summary>
        /// 状态文字
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Status holds the text to show, and StatusEnum gives a WithdrawType to branch on.
        /// </summary>
        public WithdrawType StatusEnum { get; set; }
        public decimal Price { get; set; }
        public decimal ServiceCharge { get; set; }
    }

    /// <summary>
    /// 提现手续费
    /// </summary>
    public class PayServiceChargeModel
    {
        public string BankName { get; set; }
        public string BankNo { get; set; }
        /// <summary>
        /// The quote shown before paying out: the fee and the amount available.
        /// </summary>
        public decimal PayServiceCharge { get; set; }
        public decimal CanWithdraw { get; set; }
    }

    /// <summary>
    /// 提现
    /// </summary>
    public class AgentSinglePayModel
    {
        public string PayPassword { get; set; }
        /// <summary>
        /// Cost is a string, so the amount is sent as text rather than as a number.
        /// </summary>
        public string Cost { get; set; }
    }

    /// <summary>
    /// 设置支付密码
    /// </summary>
    public class PayPasswordModel
    {
        public string Password { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// 发送手机验证码
    /// </summary>
    public class UserMobileSMSModel
    {
        /// <summary>
        /// With the default serializer settings, these lowercase names pass into the JSON as
        /// written.
        /// </summary>
        public string validateCode { get; set; }
        public string identify { get; set; }
    }
}
